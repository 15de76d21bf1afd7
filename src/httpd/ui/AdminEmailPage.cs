/*
 * Renders the secure-email settings form. It reads two proxy-server records from the database by
 * type code and prefills the SMTP host, POP3 host and email address from them, then posts the form
 * to /updatemailconfig. getProxyServer turns any lookup exception into null, and processRequest
 * renders an empty field for each missing value, so a failed lookup still yields a usable blank
 * form.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.httpd;
using dorsalin.util;
namespace dorsalin.httpd.ui
{
	public class AdminEmailPage:BasePage
	{
		public override void processRequest(IMArchiveDB db,String uri,String request,String user,Hashtable param,StringBuilder buf)
		{
			db.getDB().setLocalEncoding(true);
			ConfigurationMap pmap = new ConfigurationMap(param);

			// The lookup goes through getProxyServer, so a failing query gives null here instead
			// of aborting the page.
			DBIProxyServer pop3 = getProxyServer(db,49);
			String pop3host = (pop3==null)? "":pop3.getRemoteHostname();

			DBIProxyServer smtp = getProxyServer(db,50);
			String smtphost = (smtp==null)? "":smtp.getRemoteHostname();
			// The address field is taken from the accounts of the SMTP entry, not the POP3 one,
			// and is empty when that entry is null.
			String email = (smtp==null)? "":smtp.getAccounts();

			buf.Append("<font class=\"subheading\">Secure email configuration</font><br>");
			buf.Append("Specify incoming(POP3 & SMTP) and outgoing(SMTP) email servers to secure email with.");
			buf.Append("<br><br>");
			buf.Append("<form action=\"/updatemailconfig\">");
			buf.Append("<table>");
			// Each value is attribute-encoded before it goes inside value="...", so a stored quote
			// character cannot end the attribute early.
			buf.Append("<tr><td>SMTP Server</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"smtp\" size=\"25\" value=\"" + HttpUtility.HtmlAttributeEncode(TypeConv.toString(smtphost))+ "\"></td></tr>");
			buf.Append("<tr><td>POP3 Server</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"pop3\" size=\"25\" value=\""+ HttpUtility.HtmlAttributeEncode(TypeConv.toString(pop3host ))+ "\"></td></tr>");
			buf.Append("<tr><td>Email address to secure</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"email\" size=\"25\" value=\"" + HttpUtility.HtmlAttributeEncode(TypeConv.toString(email ))+ "\"></td></tr>");
			buf.Append("<tr><td colspan=3><input type=submit value=\"Update\"></td></tr>");
			buf.Append("</table>");
			buf.Append("</form>");

		}

		/// <summary>
		/// Catches every Exception from db.getProxyServer and returns null, which processRequest
		/// treats the same as an absent record.
		/// </summary>
		private DBIProxyServer getProxyServer(IMArchiveDB db,byte type)
		{
			try
			{
				return db.getProxyServer(type);
			}
			catch(Exception)
			{
				return null;
			}
		}
	}
}
