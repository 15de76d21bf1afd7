/*
 * Builds the admin page for IM account groups by appending HTML to the caller's buffer. It writes
 * three parts in order: a listing of the groups with their members and remove links, a form to add
 * a group, and a form to add a member to a group. Groups are fetched once and reused for both the
 * listing and the group drop-down. Members are fetched separately for each group. The
 * participant-picking rows come from a nested "participantselect" call placed inside the member
 * form.
 */
using System;
using System.Text;
using System.Collections;
using dorsalin.db;
using dorsalin.util;
using dorsalin.proxy;
using dorsalin.proxy.archive;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
	public class AdminGroupsPage : BasePage
    {
		public override void processRequest(IMArchiveDB db
			, string uri, string request, string user
			, Hashtable param, StringBuilder buf)
        {
            // Set on the database before the group and member queries below, so those reads run
            // under this setting.
            db.getDB().setLocalEncoding(true);

			// Wraps the request parameters; this page reads only "lastname" from it.
			ConfigurationMap map = new ConfigurationMap(param);
			
			/*
			 * Sort order for groups and members
			 */

			ChainedComparator groupSort = new DBGroupComparator()
				.add("name", true);
			// Members are ordered by protocol and then by userid, so accounts of one protocol sit
			// together in each group's table.
			ChainedComparator memberSort = new DBUserComparator()
				.add("protocol", true)
				.add("userid", true);
				
			// This single sorted array drives both the listing loop and the drop-down options, so
			// both show groups in the same name order.
			DBGroup[] groups = db.getGroups(groupSort);
			
			// When the parameter is absent it defaults to an empty string. An option is
			// preselected only when a group's name equals it exactly.
			String lastName = map.get("lastname", "").getString();
			// Fetched once for the page and used in the inner loop to turn each member's protocol
			// and userid into display text.
			MsgArchive Mab = LookupCapability.cArchive();
            /****
             * Group listing
             */
            buf.Append("<font class=\"heading\">IM account groups</font><br><br>");

            buf.Append("<table border=\"0\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\" bordercolor=\"lightgrey\">");

            // Each group emits a header row, a nested member table and a spacer row. An empty
            // groups array leaves the outer table with no rows.
            for (int idx = 0; idx < groups.Length; idx++)
            {
                DBGroup group = groups[idx];

                // One member query is issued per group.
                DBUser[] members = db.getGroupMembers(group.getID()
					, memberSort);

                buf.Append("<tr>");
                buf.Append("<td><font class=\"subheading\">");
                buf.Append(TypeConv.toString(group.getName()));
                buf.Append("</font></td>");
                buf.Append("<td align=left>");
                // The remove link carries the group's database ID in the query string. htmlbtn
                // wraps it in the image-framed button markup.
                buf.Append(TypeConv.toString(htmlbtn("Remove group"
					, "/rmgroup?id=" + group.getID())));
                buf.Append("</td>");
                buf.Append("</tr>");
                // The member table sits in a single cell spanning both columns of the header row
                // above.
                buf.Append("<tr><td colspan=2>");
                
                /* 
                 * members
                 */
                buf.Append("<table width=\"100%\">");
                buf.Append("<tr bgcolor=\"#eeeeee\"><td><b>Protocol</b></td><td><b>Member Name</b></td><td><b>Action</b></td></tr>");

                // A group with no members still gets the member table's heading row, but no member
                // rows.
                for(int mm = 0; mm < members.Length; mm++)
                {
                    DBUser member = members[mm];
					string protocol = member.getProtocol();
					// The displayed name comes from this lookup rather than from the database row
					// itself.
					string name = Mab.getIDAndFriendlyName(protocol, member.getUserid(), false, true);

                    buf.Append("<tr>");
                    // The icon path is built from the protocol string. For example, protocol "aim"
                    // gives /webui/aim.gif.
                    buf.Append("<td><img src=\"/webui/");
                    buf.Append(TypeConv.toString(protocol));
                    buf.Append(".gif\" border=\"0\"></td>");

                    buf.Append("<td>");
                    // The looked-up name is HTML-encoded before it goes into the cell.
                    buf.Append(System.Net.WebUtility.HtmlEncode(TypeConv.toString(name)));
                    buf.Append("</td>");

                    buf.Append("<td align=left>");
                    // Both IDs are database IDs; mid is member.getID(), not the userid. Group 4
                    // and member 17 give /rmgroupmember?parentid=4&mid=17.
                    buf.Append(TypeConv.toString(htmlbtn("Remove"
						, "/rmgroupmember?parentid=" + group.getID()
						+ "&mid=" + member.getID())));
                    buf.Append("</td>");

                    buf.Append("</tr>");
                }

                buf.Append("</table>");
                buf.Append("</td></tr>");
                buf.Append("<tr><td colspan=2>&nbsp;</td></tr>");
            }

            buf.Append("</table>");

            /****
             * Add group area
             */
            buf.Append("<br><hr><br>");
            // With no method attribute, the form submits as a GET to /addgroup, carrying the
            // single field "name".
            buf.Append("<form action=\"/addgroup\">");
            buf.Append("<table border=\"0\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\">");
            buf.Append("<tr><td colspan=2>");
            buf.Append("<font class=\"subheading\">Add new group</font>");
            buf.Append("</td></tr>");
            buf.Append("<tr>");
            buf.Append("<td>Name</td><td>&nbsp;:&nbsp;</td><td>");
            buf.Append("<input size=30 type=\"text\" name=\"name\" value=\"\">");
            buf.Append("</td>");
            buf.Append("</tr>");
            buf.Append("<tr>");
            buf.Append("<td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Add\">");
            buf.Append("&nbsp;&nbsp;<input type=\"reset\">");
            buf.Append("</td>");
            buf.Append("</tr>");
            buf.Append("</table>");
            buf.Append("</form>");

            /****
             * Add group member area
             */
            buf.Append("<br><hr><br>");
            // Submits the selected group's ID as "group", together with whatever fields the
            // participantselect output adds inside this form.
            buf.Append("<form action=\"/addgroupmember\" name=\"memberform\">");
            buf.Append("<table cellpadding=\"1\" cellspacing=\"1\" ");
            buf.Append("width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">");

            buf.Append("<tr><td colspan=3>");
            buf.Append("<font class=\"subheading\">Add member to group</font>");
            buf.Append("</td></tr>");
            buf.Append("<tr><td>Group&nbsp;</td><td>:</td>");
            buf.Append("<td>");
            buf.Append("<select name=\"group\">");
            for (int idx = 0; idx < groups.Length; idx++)
            {
                string groupName = groups[idx].getName();
                // Marks the group whose name matches lastName, so the drop-down can reopen on that
                // group.
                string selected = (groupName.Equals(lastName))
                    ? " SELECTED"
                    : "";
                buf.Append("<option value=\"");
                // The option value is the group ID and its label is the group name.
                buf.Append(TypeConv.toString(groups[idx].getID()));
                buf.Append("\"");
                buf.Append(TypeConv.toString(selected));
                buf.Append(">");
                buf.Append(TypeConv.toString(groupName));
                buf.Append("</option>");
            }
            buf.Append("</select>");
            buf.Append("</td>");
            buf.Append("</tr>");

            // The output is appended into the still-open table, so this call must come after the
            // group row and before the submit row. It receives the same request parameters.
            call(db, "participantselect", request, user, param, buf);

            buf.Append("<tr>");
            buf.Append("<td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Add member\">");
            buf.Append("&nbsp;&nbsp;<input type=\"reset\">");
            buf.Append("</td>");
            buf.Append("</tr>");
            buf.Append("</table>");
            buf.Append("</form>");
            buf.Append("<br><hr><br>");
        }

		/// <summary>
		/// Returns a standalone four-cell table: a left edge image, the link over a centre fill
		/// image, a right edge image and a spacer. The link and text are inserted exactly as given.
		/// </summary>
		private String htmlbtn(String text, String link)
		{
			StringBuilder buf = new StringBuilder();

			buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			buf.Append("<tr>");
			buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			buf.Append("<a href=" + link + " class=\"button_link\">" + text + "</a>");
			buf.Append("&#160;</td>");
			buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			buf.Append("</tr>");
			buf.Append("</table>");

			return buf.ToString();
		}

		private String removebtn(String text, String link)
		{
			StringBuilder buf = new StringBuilder();

			buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			buf.Append("<tr>");
			buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			buf.Append("<a href=" + link + " class=\"button_link\" onClick=\"return confirmRemove()\">" + text + "</a>");
			buf.Append("&#160;</td>");
			buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			buf.Append("</tr>");
			buf.Append("</table>");

			return buf.ToString();
		}
	}
}
