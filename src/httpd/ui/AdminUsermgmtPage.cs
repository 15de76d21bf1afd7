/*
 * Renders the login-account management fragment: a POST form listing existing login accounts with
 * checkboxes for removal and per-account buttons for permissions and password changes, followed by
 * a POST form that creates an account. The account list comes from the archive capability, but it
 * is replaced by an empty list when the login-accounts feature is disabled. Per-account links are
 * built with htmlbtn.
 */
using System;
using System.Text;
using System.Collections;
using System.Net;
using dorsalin.util;
using dorsalin.db;

using dorsalin.proxy;
using dorsalin.framework;


namespace dorsalin.httpd.ui{
	/// <summary>
	/// Page handler that appends its HTML to the supplied buffer in processRequest.
	/// </summary>
	public class AdminUsermgmtPage : BasePage {
		public override void processRequest(IMArchiveDB db, String uri, String request, String user, 
											Hashtable param, StringBuilder buf) {
			// Switches the database to local encoding before the page is built.
			db.getDB().setLocalEncoding(true);
			ConfigurationMap ncmap = new ConfigurationMap(param);
			// Reads every login account name up front; the table below iterates over this array.
			string[] loginAccts = LookupCapability.cArchive().getLoginAccts();
			// When the login-accounts feature is disabled, the list is swapped for an empty array,
			// so only the header row and the Remove and Add forms are drawn, with no account rows.
			if( !cLoginAcctsConf().isEnabled() ) {
				loginAccts = new string[0];
			}

			buf.Append( "<font class=\"heading\">Manage login accounts</font>" );
			buf.Append( "<br><br>" );
			// Submitting sends the checked recvid values to /adminremoveacct by POST, and only
			// when the page script isValid() returns true.
			buf.Append("<form name=\"messages\" action=\"/adminremoveacct\" method=\"POST\" onSubmit=\"return isValid()\">");
			buf.Append( "<table border=\"1\" cellpadding=\"1\" cellspacing=\"0\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">" );
			buf.Append( "<tr bgcolor=\"#eeeeee\">" );
			buf.Append( "<td><input type=\"checkbox\" name=\"allrecvid\" onClick=\"javascript:markRecvSelected()\"></td>" );
			buf.Append( "<td><b>User</b></td>");
			buf.Append( "</tr>" );
			for(int i = 0; i < loginAccts.Length; i++ ) {
				string acct = loginAccts[i];
				buf.Append( "<tr>" );
				// Every row's checkbox shares the name recvid, so a submit with several boxes
				// checked sends several recvid values, each the HTML-encoded account name.
				buf.Append( "<td valign=top><input type=\"checkbox\" name=\"recvid\" value=\"" + WebUtility.HtmlEncode(TypeConv.toString(acct)) + "\"></td>" );
				buf.Append( "<td>" );
				buf.Append( "<table cellpadding=1 cellspacing=1 border=0>" );
				buf.Append( "<tr><td colspan=2>" + WebUtility.HtmlEncode(TypeConv.toString(acct)) + "</td></tr>" );
				buf.Append( "<tr>" );
				// The account is URL-escaped into a query-only link, so the current path is kept
				// and only the query changes, e.g. ?tpl=admin_useracl&user=bob%40x.com; ?? ""
				// avoids Uri.EscapeDataString throwing on null, and htmlbtn HTML-encodes the
				// result for the href.
				buf.Append( "<td>" + TypeConv.toString(htmlbtn("Permissions", "?tpl=admin_useracl&user="+Uri.EscapeDataString(acct ?? ""))) + "</td>" );
				buf.Append( "<td>" + TypeConv.toString(htmlbtn("Change password", "?tpl=admin_userpwd&user="+Uri.EscapeDataString(acct ?? ""))) + "</td>" );
				buf.Append( "</tr>" );
				buf.Append( "</table>" );
				buf.Append( "</td>" );
				buf.Append( "</tr>" );
			}
			buf.Append( "</table>" );
			buf.Append( "<br>" );
			// Because the button is named action, its value "Remove login accounts" is posted
			// along with the checked ids.
			buf.Append( "&nbsp;&nbsp;<input type=\"submit\" value=\"Remove login accounts\" name=\"action\" onClick=\"removeMsgClicked();\">" );
			buf.Append( "</form>" );
			buf.Append( "<br>" );
			buf.Append( "<hr>" );
			buf.Append( "<br>" );
			// Posts userid, password and verifypwd to /adminaddacct. The two notes below describe
			// rules that this page does not check itself.
			buf.Append( "<form action=\"/adminaddacct\" method=\"POST\">" );
			buf.Append( "<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">" );
			buf.Append( "<tr><td colspan=3><font class=\"subheading\">Add login account</font></td></tr>" );
			buf.Append( "<tr><td>User ID</td><td>&nbsp;:&nbsp;</td><td><input size=30 type=\"text\" name=\"userid\" value=\"\"></td></tr>" );
			buf.Append( "<tr><td>Password</td><td>&nbsp;:&nbsp;</td><td><input size=30 type=\"password\" name=\"password\" value=\"\"></td></tr>" );
			buf.Append( "<tr><td>Confirm password</td><td>&nbsp;:&nbsp;</td><td><input size=30 type=\"password\" name=\"verifypwd\" value=\"\"></td></tr>" );
			buf.Append( "<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Create\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>" );
			buf.Append( "<tr><td colspan=3>&nbsp;</td></tr>" );
			buf.Append( "<tr><td colspan=3><font size=\"-1\"><b>Note: </b>Password is case sensitive. You must specify same password in both <i>password</i> and <i>Confirm password</i> text fields.</font></td></tr>" );
			buf.Append( "<tr><td colspan=3><font size=\"-1\"><b>Note: </b>User ID is case insensitive. User ID can have alphabets, numbers, and characters <i>'@' and '.'</i>.</font></td></tr>" );
			buf.Append( "</table>" );
			buf.Append( "</form>" );
		}
		/// <summary>
		/// Builds the same image-framed button as in the user directory page: the link is
		/// HTML-encoded for the href, and the caption is inserted raw.
		/// </summary>
		private String htmlbtn(String text, String link) {
			StringBuilder buf = new StringBuilder();
			buf.Append( "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			buf.Append( "<tr>");
			buf.Append( "<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			buf.Append( "<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			buf.Append( "<a href=\"" + WebUtility.HtmlEncode(link) + "\" class=\"button_link\">" + text + "</a>");
			buf.Append( "&#160;</td>");
			buf.Append( "<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			buf.Append( "<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			buf.Append( "</tr>");
			buf.Append( "</table>");
			return buf.ToString();
		}
		/// <summary>
		/// Same as htmlbtn, but clicking runs confirmRemove() first, and a false return stops the
		/// navigation.
		/// </summary>
		private String removebtn(String text, String link) {
			StringBuilder buf = new StringBuilder();
			buf.Append( "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			buf.Append( "<tr>");
			buf.Append( "<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			buf.Append( "<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			buf.Append( "<a href=\"" + WebUtility.HtmlEncode(link) + "\" class=\"button_link\" onClick=\"return confirmRemove()\">" + text + "</a>");
			buf.Append( "&#160;</td>");
			buf.Append( "<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			buf.Append( "<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			buf.Append( "</tr>");
			buf.Append( "</table>");
			return buf.ToString();
		}
	}
}
