using System.Collections;
using System.Net;
using System.Text;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.util;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// Form that lets the administrator set a new password for the login account named by "user";
	/// it posts userid, newpwd and verifypwd to /adminresetpwd.
	/// </summary>
	public class AdminUserpwdPage : BasePage
	{
		public override void processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf)
		{
			db.getDB().setLocalEncoding(true);
			ConfigurationMap config = new ConfigurationMap(param);
			string acct = config.get("user", "").getString();

			buf.Append("<form action=\"/adminresetpwd\" method=\"POST\">");
			buf.Append("<input type=\"hidden\" name=\"userid\" value=\"" + WebUtility.HtmlEncode(TypeConv.toString(acct)) + "\">");
			buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_usermgmt\">");
			buf.Append("<table cellpadding=2>");
			buf.Append("<tr><td colspan=3><font class=\"heading\">Change Password for '" + WebUtility.HtmlEncode(TypeConv.toString(acct)) + "'</font></td></tr>");
			buf.Append("<tr><td>New password&nbsp;</td><td>:</td><td><input size=30 type=\"password\" name=\"newpwd\" value=\"\"></td></tr>");
			buf.Append("<tr><td>Confirm new password&nbsp;</td><td>:</td><td><input size=30 type=\"password\" name=\"verifypwd\" value=\"\"></td></tr>");
			buf.Append("<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Update\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>");
			buf.Append("<tr><td colspan=3>&nbsp;</td></tr>");
			buf.Append("<tr><td colspan=3><font size=\"-1\"><b>Note: </b>Password is case sensitive. You must specify same password in both <i>New password</i> and <i>Confirm new password</i> text fields.</font></td></tr>");
			buf.Append("</table>");
			buf.Append("</form>");
		}
	}
}
