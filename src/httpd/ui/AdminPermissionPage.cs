/*
 * Builds the administrator's IM permission page as HTML appended to the caller's StringBuilder.
 * processRequest writes three protocol toggle sections (MSN, AOL and ICQ, Yahoo). Each reads a
 * feature config's enabled flag and passes it through toggleBtn, featureDesc and statusMsgDesc to
 * get a button label, a heading and an explanation. It then writes a form for adding participants
 * to the Always or Never allowed lists, tables of both lists with Remove links, and a group picker
 * with the table of groups linked to the permission config. htmlbtn wraps every action link in an
 * image-framed button and sends the URL and label through htmlEncode. The class has no fields, so
 * each call rebuilds the page from the configs and database as they stand.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using dorsalin.util;
using dorsalin.db;
using dorsalin.httpd;
using dorsalin.framework;
using dorsalin.xml;
using dorsalin.proxy.archive;

namespace dorsalin.httpd.ui
{
    /// <summary>
    /// Page handler for the IM permission screen. All output goes into the buffer passed to
    /// processRequest, and the private helpers below only build and return strings.
    /// </summary>
    public class AdminPermissionPage : BasePage
    {
	    /// <summary>
	    /// Writes the whole page into buf in a fixed order: the MSN, AOL and Yahoo toggles, the
	    /// add-participant form, the Always and Never lists, and the group section. Anchor names
	    /// written along the way ("msnallow", "aimallow", "yimallow", "AlwaysogList",
	    /// "NeverogList") let a URL fragment jump straight to a section. Only the "tpl" request
	    /// parameter is read here; the participant form's content comes from the
	    /// "participantselect" call.
	    /// </summary>
	    public override void processRequest(IMArchiveDB db, String uri, String request, String user, Hashtable param, StringBuilder buf)
        {
			db.getDB().setLocalEncoding(true);
		    // Wraps the raw request parameters. Within this method it is used only to read "tpl".
		    ConfigurationMap  pr = new ConfigurationMap(param);

            // Each registry entry is cast to DBFeatureConfig. If an entry of another type is
            // registered under one of these keys, the cast throws InvalidCastException before
            // anything is appended to buf.
            DBFeatureConfig   log     		= (DBFeatureConfig) ComponentRegistry.get( "log-config" );
            DBFeatureConfig   ft       	  	= (DBFeatureConfig) ComponentRegistry.get( "filetransfer-config" );
			DBFeatureConfig   ftaudit       = cFTAuditConf();
			DBFeatureConfig	  logacct		= cLoginAcctsConf();
			DBFeatureConfig   gm          	= (DBFeatureConfig) ComponentRegistry.get( "game-config" );
            DBFeatureConfig   au            = (DBFeatureConfig) ComponentRegistry.get( "audio-config" );
            DBFeatureConfig   vc            = (DBFeatureConfig) ComponentRegistry.get( "cam-config" );
            DBFeatureConfig   ns            = (DBFeatureConfig) ComponentRegistry.get( "notifsender-config" );
            DBFeatureConfig   nr            = (DBFeatureConfig) ComponentRegistry.get( "notifrecipient-config" );
            DBFeatureConfig   sx            = (DBFeatureConfig) ComponentRegistry.get( "suffixpeer-config" );
            DBFeatureConfig   sc            = (DBFeatureConfig) ComponentRegistry.get( "security-config" );
            DBFeatureConfig   perm          = (DBFeatureConfig) ComponentRegistry.get( "permission-config" );
            DBFeatureConfig   cp          	= (DBFeatureConfig) ComponentRegistry.get( "contentpolicy-config" );
            DBFeatureConfig   cn          	= (DBFeatureConfig) ComponentRegistry.get( "contentnotif-config" );
            DBFeatureConfig   repts     	= (DBFeatureConfig) ComponentRegistry.get( "periodicreport-config" );
            DBFeatureConfig   prsc        	= (DBFeatureConfig) ComponentRegistry.get( "presence-config" );
            DBFeatureConfig   soc         	= (DBFeatureConfig) ComponentRegistry.get( "socialnetwork-config" );
            DBFeatureConfig   ftp         	= (DBFeatureConfig) ComponentRegistry.get( "ftpserver-config" );

			// The template name from the request is copied into the query of each protocol toggle
			// link. htmlbtn encodes the finished URL, so any quotes or angle brackets in it cannot
			// break out of the href attribute.
			String tpl = pr.get( "tpl" ).getString();
            DBFeatureConfig msnallow      = cMSNAllowConf();
            // The current enabled flag drives every piece of this section: the Enabled or Disabled
            // word, the explanation text, the button label and the negated status in the link.
            bool msnAllowed = msnallow.isEnabled();
            String msnAllowedStatus = (msnAllowed ? "Enabled" : "Disabled");

            String msnAllowedfeature = "msnallow";
            // The key "msnallow" is used for three lookups and also as the anchor name and the
            // link's feature parameter. The key must match an entry in toggleBtn, featureDesc and
            // statusMsgDesc, or the page shows "unknown-msnallow" in that spot.
            String msnAllowedFeatureDesc = featureDesc( msnAllowedfeature );
            String msnAllowedStatusMsg = statusMsgDesc( msnAllowedfeature, msnAllowed );
            String msnAllowedbtnName = toggleBtn( msnAllowedfeature, msnAllowed );

			// The layout from here down to the closing table is repeated almost line for line for
			// AOL and Yahoo below. Any change to the markup has to be made in all three blocks to
			// keep the sections looking the same.
			buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
			// The empty anchor carries the feature key as its name, so a link ending in
			// "#msnallow" scrolls to this heading.
			buf.Append("<tr><td colspan=2><a name=\"");
			buf.Append(TypeConv.toString(msnAllowedfeature));
			buf.Append("\"/><font class=\"subheading\">");
			buf.Append(TypeConv.toString(msnAllowedFeatureDesc));
			buf.Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>");
			buf.Append(TypeConv.toString(msnAllowedStatus));
			buf.Append("</b></td></tr>");
			buf.Append("<tr><td colspan=2>");
			// The status message is appended without htmlEncode. statusMsgDesc returns text with
			// <i> tags in it, and encoding would make those tags show as literal text.
			buf.Append(TypeConv.toString(msnAllowedStatusMsg));
			buf.Append("</td></tr>");

			buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
            // The link carries the negation of the current state, so following it asks for the
            // opposite setting. For example, when MSN is allowed the query is
            // "status=False&feature=msnallow&tpl=…", because C# formats a bool as "True" or
            // "False". The whole URL goes through htmlEncode in htmlbtn, so "&" becomes "&amp;" in
            // the href and the browser decodes it back.
            buf.Append(TypeConv.toString(htmlbtn(msnAllowedbtnName, "/conflogstatus?status=" + !msnAllowed + "&feature=" + msnAllowedfeature + "&tpl=" + tpl)));
			buf.Append("</td></tr>");
			buf.Append("</table>");
            buf.Append("<br>");


            // Same layout as the MSN section but keyed by "aimallow", with that feature's own
            // config object supplying the enabled flag.
            DBFeatureConfig aimallow      = cAIMAllowConf();
            bool aimAllowed = aimallow.isEnabled();
            String aimAllowedStatus = (aimAllowed ? "Enabled" : "Disabled");

            String aimAllowedfeature = "aimallow";
            String aimAllowedFeatureDesc = featureDesc( aimAllowedfeature );
            String aimAllowedStatusMsg = statusMsgDesc( aimAllowedfeature, aimAllowed );
            String aimAllowedbtnName = toggleBtn( aimAllowedfeature, aimAllowed );

			buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
			buf.Append("<tr><td colspan=2><a name=\"");
			buf.Append(TypeConv.toString(aimAllowedfeature));
			buf.Append("\"/><font class=\"subheading\">");
			buf.Append(TypeConv.toString(aimAllowedFeatureDesc));
			buf.Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>");
			buf.Append(TypeConv.toString(aimAllowedStatus));
			buf.Append("</b></td></tr>");
			buf.Append("<tr><td colspan=2>");
			buf.Append(TypeConv.toString(aimAllowedStatusMsg));
			buf.Append("</td></tr>");

			buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
            // As with MSN, the link asks for the negation of aimAllowed. When AOL and ICQ are
            // currently disabled, the query reads "status=True&feature=aimallow&tpl=…".
            buf.Append(TypeConv.toString(htmlbtn(aimAllowedbtnName, "/conflogstatus?status=" + !aimAllowed + "&feature=" + aimAllowedfeature + "&tpl=" + tpl)));
			buf.Append("</td></tr>");
			buf.Append("</table>");
            buf.Append("<br>");

            // Third copy of the toggle section, keyed by "yimallow". Its heading, message and
            // button text come from the same three lookup methods.
            DBFeatureConfig yimallow      = cYIMAllowConf();
            bool yimAllowed = yimallow.isEnabled();
            String yimAllowedStatus = (yimAllowed ? "Enabled" : "Disabled");

            String yimAllowedfeature = "yimallow";
            String yimAllowedFeatureDesc = featureDesc( yimAllowedfeature );
            String yimAllowedStatusMsg = statusMsgDesc( yimAllowedfeature, yimAllowed );
            String yimAllowedbtnName = toggleBtn( yimAllowedfeature, yimAllowed );

			buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
			buf.Append("<tr><td colspan=2><a name=\"");
			buf.Append(TypeConv.toString(yimAllowedfeature));
			buf.Append("\"/><font class=\"subheading\">");
			buf.Append(TypeConv.toString(yimAllowedFeatureDesc));
			buf.Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>");
			buf.Append(TypeConv.toString(yimAllowedStatus));
			buf.Append("</b></td></tr>");
			buf.Append("<tr><td colspan=2>");
			buf.Append(TypeConv.toString(yimAllowedStatusMsg));
			buf.Append("</td></tr>");

			buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
            // The Yahoo toggle link, built the same way. It carries "feature=yimallow", and its
            // status is the opposite of yimAllowed.
            buf.Append(TypeConv.toString(htmlbtn(yimAllowedbtnName, "/conflogstatus?status=" + !yimAllowed + "&feature=" + yimAllowedfeature + "&tpl=" + tpl)));
			buf.Append("</td></tr>");
			buf.Append("</table>");
            buf.Append("<br>");
  
            // The form has no method attribute, so the browser submits it as a GET to
            // /confaddloglist. The hidden fields fix feature to "permission" and tpl to
            // "admin_permission", whatever tpl this page was requested with.
            buf.Append("<form action=\"/confaddloglist\" name=\"memberform\">");
            buf.Append("<input type=\"hidden\" name=\"feature\" value=\"permission\">");
			buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_permission\">");
			buf.Append("<font class=\"subheading\">Rules to Control IM Conversations</font>");
			buf.Append("<br>");
			buf.Append("&nbsp;&nbsp;Specify participants for whom IM is enabled or disabled.");
			buf.Append("<table cellpadding=\"1\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">");

            // Hands the same db, request, user, param and buf to the handler named
            // "participantselect". Whatever it appends lands inside this form's open table, just
            // before the Action row, so its fields are submitted together with "always".
            call( db, "participantselect", request, user, param, buf );

			buf.Append("<tr><td>Action&nbsp;</td><td>:</td>");
			buf.Append("<td>");
			// The select is named "always", so the submitted value is the literal string "true" or
			// "false" taken from the option chosen below.
			buf.Append("<select name=\"always\">");
			buf.Append("<option value=\"true\">Always Allow conversations with this participant&nbsp;&nbsp;</option>");
			buf.Append("<option value=\"false\">Never Allow conversations with this participant&nbsp;&nbsp;</option>");
			buf.Append("</select>");
			buf.Append("</td>");
			buf.Append("</tr>");

			buf.Append("<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Submit\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>");
			buf.Append("</table>");
			buf.Append("</form>");

            // The returned array is read by index: element 0 is shown as the Always list and
            // element 1 as the Never list. This matches the order of allowStrArr. An array with
            // fewer than two elements throws IndexOutOfRangeException in the loop below.
            ArrayList[] allowNever = cIMPermissionConf().getAlwaysAndNeverList();

            // Words used both in the section heading and in the anchor name. For example, i = 1
            // writes the anchor "NeverogList" and the heading "... are Never allowed".
            String[] allowStrArr = {"Always","Never"};
            int i, j; 
            // Exactly two passes, one per list. i is used both for allowStrArr and for allowNever,
            // so the two arrays must stay in the same order.
            for( i=0;i<2;i++ )
            {
                buf.Append("<br>");
                buf.Append("<a name=\"");
                buf.Append(TypeConv.toString(allowStrArr[i]));
                buf.Append("ogList\"/>\n");
                buf.Append( "<font class=\"subheading\">Conversations with these participants are &nbsp;\n" );
                buf.Append( TypeConv.toString(allowStrArr[i]) );
                buf.Append( "&nbsp;allowed</font>" );
                buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\">");
                buf.Append( "<tr bgcolor=\"#eeeeee\">" );
                buf.Append( "<td width=\"10%\"><b>IM</b></td><td><b>Participant</b></td><td><b>Action</b></td>" );
                buf.Append( "</tr>" );

                // The archive capability is looked up once per list, not once per row. It is used
                // only to turn each account into a display string.
                MsgArchive msgA = dorsalin.proxy.LookupCapability.cArchive();
                // An empty list still gets its heading and column-header row, but no data rows.
                for( j=0; j < allowNever[i].Count; j++ )
                {
                    // Every element of the list is cast to AccountID. An element of any other type
                    // throws InvalidCastException partway through the table, after some rows have
                    // already been appended.
                    AccountID id = (AccountID) allowNever[i][j];

                    buf.Append( "<tr>" );
			        // The protocol value becomes the icon file name. A protocol rendered as "p"
			        // gives the src "/webui/p.gif". It is encoded because it sits inside a quoted
			        // attribute.
			        buf.Append( "<td><img src=\"/webui/" + htmlEncode(TypeConv.toString(id.getProtocol())) + ".gif\" border=\"0\"></td>" );
                    buf.Append( "<td>" );
                    // Shows the friendly name when the archive has one and otherwise the ID, as
                    // the method name suggests. The text is encoded in either case because it
                    // comes from stored data.
                    buf.Append( htmlEncode(TypeConv.toString(msgA.getIDOrFriendlyName(id))) );
                    buf.Append( "</td>" );
                    buf.Append( "<td>" );
                    // The Remove link names the account by protocol and userid, plus the fixed
                    // feature and template. These are enough for the remove handler to find the
                    // same entry this row shows. htmlbtn encodes the whole URL, so "&" is written
                    // as "&amp;" in the href.
                    buf.Append( TypeConv.toString(htmlbtn("Remove","/confremoveloglist?protocol=" + id.getProtocol() + "&name=" + id.getUserid() + "&feature=permission&tpl=admin_permission")) );
                    buf.Append( "</td>" );
                    buf.Append( "</tr>" );
                }
                buf.Append("</table>");
            }
            // These three values feed both the add form and the Remove links below, so the add and
            // remove requests for groups name the same feature and template.
            String title = "Conversations within these groups are Always allowed";
			String feature = "permission";
            String groupTpl = "admin_permission";
		    // A second fetch of the permission config. Its ID is what links groups to this feature
		    // in getGroupLinks below.
		    DBFeatureConfig imperm = cIMPermissionConf();
        
            buf.Append("<br><br>");
            buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
            buf.Append("<tr><td><font class=\"subheading\">");
            buf.Append(TypeConv.toString(title));
            buf.Append("</td></tr>");

		    buf.Append("<tr><td>");
			// GET form posting the chosen group's ID as "id", along with the hidden feature and
			// tpl values written next.
			buf.Append("<form action=\"/addintragroup\">");
			buf.Append("<input type=\"hidden\" name=\"feature\" value=\"" + TypeConv.toString(feature) + "\">");
			buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"" + TypeConv.toString(groupTpl) + "\">");
			buf.Append("<table><tr>");
			buf.Append("<td>");
			buf.Append("<select name=\"id\">");
			// A single comparator, built on group name, orders both the dropdown of all groups and
			// the table of linked groups. The two lists therefore show groups in the same order.
			ChainedComparator c = new DBGroupComparator().add("name",true);
			// Every group in the database becomes an option. The value is the group ID as text,
			// and the label is the encoded group name. With no groups the select is empty, but the
			// Add button is still written.
			DBGroup[] groups = db.getGroups(c);
			for(int kl=0;kl<groups.Length;kl++) 
			{
				buf.Append("<option value=\"");
				// The ID is written without htmlEncode. The name on the next line is encoded,
				// since names can contain quotes or angle brackets.
				buf.Append(TypeConv.toString(groups[kl].getID()));
				buf.Append("\">");
				buf.Append(htmlEncode(TypeConv.toString(groups[kl].getName())));
				buf.Append("</option>");
			}
			
			buf.Append("</select>");
			buf.Append("</td>");
			buf.Append("<td><input type=\"submit\" value=\"Add group\"></td>");
			buf.Append("</tr>");
			buf.Append("</table>");
			buf.Append("</td></tr></table>");
			buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\">");
			buf.Append("<tr bgcolor=\"#eeeeee\"><td width=\"10%\"><b>Group</b></td><td><b>Action</td></tr>");
			// Only groups linked to the permission config's ID appear in this table. Each row's
			// Remove link sends that group's ID back to /rmintragroup, along with the same feature
			// and template used by the add form.
			DBGroup[] imperm_groups = db.getGroupLinks(imperm.getID() , c);
			for(int kl=0;kl<imperm_groups.Length;kl++)
			{
				buf.Append("<tr><td>");
				buf.Append(htmlEncode(TypeConv.toString(imperm_groups[kl].getName())));
				buf.Append("</td><td>");
                // Query built from the group ID, feature and groupTpl. For example, for a group
                // with ID 7 it reads "/rmintragroup?id=7&feature=permission&tpl=admin_permission",
                // before htmlbtn encodes the ampersands for the attribute.
                buf.Append(TypeConv.toString(htmlbtn("Remove","/rmintragroup?id=" + imperm_groups[kl].getID() + "&feature=" + feature + "&tpl=" + groupTpl)));
				buf.Append("</td></tr>");
			}
			buf.Append("</table>");
            buf.Append("<br>");
        }



        /// <summary>
        /// Escapes the five characters that can end or open an HTML attribute or tag. Everything
        /// else is copied through unchanged, and null becomes an empty string. For example, a&lt;b
        /// &amp; "c" becomes a&amp;lt;b &amp;amp; &amp;quot;c&amp;quot;. The builder starts at the
        /// input length and grows as entities are added.
        /// </summary>
        private static String htmlEncode(String s){
            if( s == null ) {
                return "";
            }
            StringBuilder b = new StringBuilder(s.Length);
            foreach( char ch in s ) {
                switch( ch ) {
                    case '&': b.Append("&amp;"); break;
                    case '<': b.Append("&lt;"); break;
                    case '>': b.Append("&gt;"); break;
                    case '"': b.Append("&quot;"); break;
                    // Single quotes are escaped too, so the result is also safe inside attributes
                    // delimited with apostrophes.
                    case '\'': b.Append("&#39;"); break;
                    default: b.Append(ch); break;
                }
            }
            return b.ToString();
        }

        /// <summary>
        /// Returns a one-row table that draws a button from left, centre-fill and right images,
        /// followed by a spacer cell. Both the link and the visible label pass through htmlEncode,
        /// so callers hand over raw URLs with plain "&amp;" separators.
        /// </summary>
        private String htmlbtn(String text,String link){
            StringBuilder b = new StringBuilder();

            b.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            b.Append("<tr>");
            b.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
            // The non-breaking spaces around the anchor pad the label inside the centre image,
            // keeping the text off the rounded edges.
            b.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			b.Append("<a href=\""+htmlEncode(link)+"\" class=\"button_link\">"+htmlEncode(text)+"</a>");
			b.Append("&#160;</td>");
            b.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            // The fourth cell holds a blank image, leaving a small gap after the button when
            // several are placed side by side.
            b.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
            b.Append("</tr>");
            b.Append("</table>");

            return b.ToString();                        
        }

		/// <summary>
		/// Builds the same markup as htmlbtn but adds an onClick handler. The browser follows the
		/// link only if confirmRemove() does not return false, because an onclick that returns
		/// false cancels navigation.
		/// </summary>
		private String removebtn(String text,String link){
            StringBuilder b = new StringBuilder();

            b.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            b.Append("<tr>");
            b.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
            b.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			b.Append("<a href=\""+htmlEncode(link)+"\" class=\"button_link\" onClick=\"return confirmRemove()\">"+htmlEncode(text)+"</a>");
			b.Append("&#160;</td>");
            b.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            b.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
            b.Append("</tr>");
            b.Append("</table>");

            return b.ToString();                        
        }


        /// <summary>
        /// Returns the label for the button that switches a feature to its opposite state. When the
        /// feature is on, the label names the off action, and the other way round. Keys are
        /// compared with case-sensitive Equals, and a null feature throws NullReferenceException on
        /// the first comparison. Any key not listed returns "unknown-" plus the key. This chain
        /// recognises the same set of keys as featureDesc and statusMsgDesc; a new feature needs an
        /// entry in all three.
        /// </summary>
        private String toggleBtn( String feature, bool enabled ) {
            if( feature.Equals( "log" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "alwayscountmsgs" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }

            }
            else if( feature.Equals("indexer")) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals("txtreplace")) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals("ipacl")) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals("aliashostname")) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals("adminacctacl")) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "permission" ) ) {
                if( !enabled )  {
                    return "Enable IM";
                }
                else {
                    return "Disable IM";
                }
            }
            else if( feature.Equals( "msnallow" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "aimallow" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "yimallow" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "contentpolicy" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }


            else if( feature.Equals( "contentnotif" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }

            else if( feature.Equals( "contentblock" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "filetransfer" ) ) {
                if( !enabled )  {
                    return "Allow File Transfer";
                }
                else {
                    return "Disable File Transfer";
                }
            }
            else if( feature.Equals( "filetransferaudit" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "presence" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "socialnetwork" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if (feature.Equals("proxyd-socks4")) {
                if (!enabled) {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
			else if( feature.Equals( "ftpserver" ) ) {
                if( !enabled )  {
                    return "Protect server access";
                }
                else {
                    return "Protect client access";
                }
			}
            else if( feature.Equals( "cam" ) ) {
                if( !enabled )  {
                    return "Enable Web Cam";
                }
                else {
                    return "Disable Web Cam";
                }
            }
            else if( feature.Equals( "audio" ) ) {
                if( !enabled )  {
                    return "Enable Voice Chat";
                }
                else {
                    return "Disable Voice Chat";
                }
            }
            else if( feature.Equals( "game" ) ) {
                if( !enabled )  {
                    return "Enable Games";
                }
                else {
                    return "Disable Games";
                }
            }
            else if( feature.Equals( "notifsender" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "notifrecipient" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "periodicreport" ) ) {
                if( !enabled )  {
                    return "Enable email report";
                }
                else {
                    return "Disable email report";
                }
            }
			else if( feature.Equals( "loginaccts" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
			else if( feature.Equals( "localiplock" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
			else if( feature.Equals( "proxy" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
			else if( feature.Equals( "upstreamproxy" ) ) {
                if( !enabled )  {
                    return "Proxy Server";
                }
                else {
                    return "Direct Connection";
                }
            }
            else if( feature.Equals( "suffixpeer" ) ) {
                if( !enabled )  {
                    return "Enable";
                }
                else {
                    return "Disable";
                }
            }
            else if( feature.Equals( "security" ) ) {
                if( !enabled )  {
                    return "Always Secure";
                }
                else {
                    return "Secure if recipient IM client accepts secured message";
                }
            }
            else {
                return "unknown-" + feature;
            }
        }

        /// <summary>
        /// Maps a feature key to the heading shown beside its status, using the same exact,
        /// case-sensitive matching as toggleBtn. The result does not depend on whether the feature
        /// is enabled. Unknown keys produce "unknown-" plus the key. The returned headings contain
        /// no markup, and processRequest appends them without encoding.
        /// </summary>
        private String featureDesc( String feature ) {
            if( feature.Equals( "log" ) ) {
                return "Message archive";
            }
            else if( feature.Equals( "adminacctacl" ) ) {
                return "Access permissions for login account";
            }
            else if( feature.Equals( "alwayscountmsgs" ) ) {
                return "Always count exchanged messages";
            }
            else if( feature.Equals("indexer")) {
                return "Index each message and make it searchable";
            }
            else if( feature.Equals("txtreplace")) {
                return "Scan for and replace words in outgoing messages";
            }
            else if( feature.Equals("ipacl")) {
                return "Allow connections only from a controlled list of IP addresses";
            }
            else if( feature.Equals("aliashostname")) {
                return "Reports show internal user's machine name";
            }
            else if( feature.Equals( "permission" ) ) {
                return "IM Conversations";
            }
            else if( feature.Equals( "msnallow" ) ) {
                return "MSN IM Conversations";
            }
            else if( feature.Equals( "aimallow" ) ) {
                return "AOL and ICQ IM Conversations";
            }
            else if( feature.Equals( "yimallow" ) ) {
                return "Yahoo IM Conversations";
            }
            else if( feature.Equals( "presence" ) ) {
                return "Presence status logging";
            }

            else if( feature.Equals( "socialnetwork" ) ) {
                return "Social network or Connections tracking";
            }
            else if (feature.Equals("proxyd-socks4")) {
                return "Accept Socks4 Proxy connections";
            }
            else if( feature.Equals( "ftpserver" ) ) {
                return "Protect";
            }
            else if( feature.Equals( "contentpolicy" ) ) {
                return "User configurable security and message archiving";
            }
            else if( feature.Equals( "contentnotif" ) ) {
                return "Notification based on message content";
            }
            else if( feature.Equals( "contentblock" ) ) {
                return "Inspect and block message with objectionable content";
            }
            else if( feature.Equals( "filetransfer" ) ) {
                return "File Transfer";
            }
            else if( feature.Equals( "filetransferaudit" ) ) {
                return "File Transfer Auditing";
            }
            else if( feature.Equals( "cam" ) ) {
                return "Web Cam";
            }
            else if( feature.Equals( "audio" ) ) {
                return "Voice Chat";
            }
            else if( feature.Equals( "game" ) ) {
                return "Games";
            }
            else if( feature.Equals( "notifsender" ) ) {
                return "Notify logged in users about IM Session capability";
            }
            else if( feature.Equals( "notifrecipient" ) ) {
                return "Notify external contacts about unsecure IM Session";

            }
            else if( feature.Equals( "suffixpeer" ) ) {
                return "Contact name shows security status";
            }
            else if( feature.Equals( "security" ) ) {
                return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
            }
            else if( feature.Equals( "periodicreport" ) ) {
                return "Send email report of Instant messages exchanged";
            }
            else if( feature.Equals( "loginaccts" ) ) {
                return "Additional login accounts";
            }
            else if( feature.Equals( "localiplock" ) ) {
                return "Accept and manage IM from local machine only";
            }
            else if( feature.Equals( "proxy" ) ) {
                return "Inline service to secure and manage messaging";
            }
            else if( feature.Equals( "upstreamproxy" ) ) {
                return "Proxy server or direct internet conenction";
            }

            else {
                return "unknown-" + feature;
            }
        }

        /// <summary>
        /// Returns the explanation sentence for a feature in its current state, so the text
        /// describes what happens now rather than after the toggle. Many entries contain &lt;i&gt;
        /// markup, which is why processRequest appends the result without htmlEncode. Matching,
        /// null handling and the "unknown-" fallback work the same way as in toggleBtn and
        /// featureDesc.
        /// </summary>
        private String statusMsgDesc( String feature , bool enabled  ) {
            if( feature.Equals( "log" ) ) {
                if( !enabled ) {
                    return "IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";
                }
                else {
                    return "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.";
                }
            }
            else if( feature.Equals( "adminacctacl" ) ) {
                if( !enabled ) {
                    return "Login account cannot access any IM conversation, except those in the <i>Always<i> visible list";
                }
                else {
                    return "Login account can access all IM conversations, except those in the <i>Never</i> visible list";
                }
            }
            else if( feature.Equals( "alwayscountmsgs" ) ) {
                if( !enabled ) {
                    return "Count of messages in a conversation increases only if messages are archived.";
                }
                else {
                    return "Count of messages exchanged in a conversation increases even if messages are not archived.";
                }
            }
            else if( feature.Equals("indexer")) {
                if( !enabled ) {
                    return "IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.";
                }
                else {
                    return "Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted";
                }
            }
            else if( feature.Equals("txtreplace")) {
                if( !enabled ) {
                    return "Word replacement rules do not apply for outgoing messages.";
                }
                else {
                    return "Each outgoing IM is scanned for specific words and text is replaced on match.";
                }
            }
            else if( feature.Equals("ipacl")) {
                if( !enabled ) {
                    return "Incoming connections are allowed from all IP addresses.";
                }
                else {
                    return "Incoming connections are only allowed from specific IP addresses.";
                }
            }
            else if( feature.Equals("aliashostname")) {
                if( !enabled ) {
                    return "Reports do not have source machine information.";
                }
                else {
                    return "Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.";
                }
            }
            else if( feature.Equals( "permission" ) ) {
                // The permission, msnallow, aimallow and yimallow texts all describe the same
                // rule: when enabled, everything is allowed except participants on the Never list;
                // when disabled, nothing is allowed except participants on the Always list. These
                // are the lists that processRequest renders.
                if( !enabled ) {
                    return "IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                }
                else {
                    return "All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
                }
            }
            else if( feature.Equals( "msnallow" ) ) {
                // This MSN text is the one processRequest shows under the MSN heading. It is
                // chosen by msnAllowed, so the wording flips from "Not be allowed" to "All ... are
                // allowed" as the flag changes.
                if( !enabled ) {
                    return "MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                }
                else {
                    return "All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
                }
            }
            else if( feature.Equals( "aimallow" ) ) {
                if( !enabled ) {
                    return "AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                }
                else {
                    return "All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
                }
            }
            else if( feature.Equals( "yimallow" ) ) {
                if( !enabled ) {
                    return "Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                }
                else {
                    return "All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
                }
            }
            else if( feature.Equals( "presence" ) ) {
                if( !enabled ) {
                    return "Presence status(Online/Offline/Away/Idle) is not logged.";
                }
                else {
                    return "Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.";
                }
            }
            else if( feature.Equals( "socialnetwork" ) ) {
                if( !enabled ) {
                    return "Knowledge of connections or social network is not tracked. ";
                }
                else {
                    return "Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.";
                }
            }
            else if (feature.Equals("proxyd-socks4")) {
                if (!enabled) {
                    return "Proxy connections are rejected.";
                }
                else {
                    return "IM applications can integrate with networkTwister SOCKS4 Proxy.";
                }
            }
            else if( feature.Equals( "ftpserver" ) ) {
                // For ftpserver, the disabled state is described as auditing client-side access
                // and the enabled state as server-side access. This matches the mode labels
                // returned by toggleBtn.
                if( !enabled ) {
                    return "Access from your ftp client to server is audited and secured.";
                }
                else {
                    return "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.";
                }
			}
            else if( feature.Equals( "contentpolicy") ) {
                if( !enabled ) {
                    return "Users cannot alter the security or message archive policy.";
                }
                else {
                    return "Users can alter security and message archive policy for a conversation by sending 'special' messages.";
                }
			}
            else if( feature.Equals( "contentnotif") ) {
                if( !enabled ) {
                    return "Content based notification is disabled.";
                }
                else {
                    return "Notify if users are exchanging messages with specified keywords.";
                }
			}
            else if( feature.Equals( "contentblock") ) {
                if( !enabled ) {
                    return "Do not block messages based on their content.";
                }
                else {
                    return "Block messages containing objectionable phrase.";
                }
			}
            else if( feature.Equals( "filetransfer" ) ) {
                if( !enabled ) {
                    return "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.";
                }
                else {
                    return "File Transfer is allowed, except if participant is in the <i>Never</i> allow list";
                }
			}
            else if( feature.Equals( "filetransferaudit" ) ) {
                if( !enabled ) {
                    return "File Transfer auditing is disabled";
                }
                else {
                    return "File Transfer Auditing is enabled";
                }
			}
            else if( feature.Equals( "cam" ) ) {
                if( !enabled ) {
                    return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.";
                }
                else {
                    return "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.";
                }
            }
            else if( feature.Equals( "audio" ) ) {
                if( !enabled ) {
                    return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";
                }
                else {
                    return "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.";
                }
            }
            else if( feature.Equals( "game" ) ) {
                if( !enabled ) {
                    return "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.";
                }
                else {
                    return "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.";
                }
            }
            else if( feature.Equals( "notifsender" ) ) {
                if( !enabled ) {
                    return "Users will not be notified if IM Conversations are archived or logged";
                }
                else {
                    return "Users will be notified if IM conversations are either archived or logged";
                }
            }
            else if( feature.Equals( "notifrecipient" ) ) {
                if( !enabled ) {
                    return "Contacts will not be notified if IM conversation is unsecure";
                }
                else {
                    return "Contacts will be notified if IM conversation is unsecure";
                }
            }
            else if( feature.Equals( "periodicreport" ) ) {
                if( !enabled ) {
                    return "Do not send report of Instant messages";
                }
                else {
                    return "Generate email report with Instant messages exchanged";
                }
            }
            else if( feature.Equals( "loginaccts" ) ) {
                // The loginaccts texts mention the admin user in italics; like the other entries,
                // the markup is meant to render, not to be escaped.
                if( !enabled ) {
                    return "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.";
                }
				else {
                    return "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive";
                }
            }
            else if( feature.Equals( "localiplock" ) ) {
                if( !enabled ) {
                    return "IM Sessions from external machines are accepted and managed.";
                }
				else {
                    return "IM sessions from only local machine are accepted and managed";
                }
            }
            else if( feature.Equals( "proxy" ) ) {
                if( !enabled ) {
                    return "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.";
                }
				else {
                    return "All IM communication goes through networkTwister. This allows administrators to apply IM policies";
                }
            }
            else if( feature.Equals( "upstreamproxy" ) ) {
                if( !enabled ) {
                    return "Direct internet connection. No need to go through proxy server.";
                }
				else {
                    return "Outgoing connections go through proxy server.";
                }
            }
            else if( feature.Equals( "suffixpeer" ) ) {
                if( !enabled ) {
                    return "Contact name does not show security status";
                }
                else {
                    return "Contact name has suffix '(security)' if messages are exchanged securely";
                }
            }
            else if( feature.Equals( "security" ) ) {
                if( !enabled ) {
                    return "Messsages are sent securely only if recipient can recieve secure messages";
                }
                else {
                    return "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent";
                }
            }
            else {
                return "unknown-" + feature;
            }
        }
    }
}
