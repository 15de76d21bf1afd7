/*
 * Builds the left navigation menu as a single-column HTML table. The current template name marks
 * the active entry, and enabled-protocol flags plus feature configuration decide which entries
 * appear. While an admin template is shown, a nested, indented submenu is added; it is full only
 * for the login id "admin" and otherwise holds only the password entry. Sign-out and an external
 * help link close the menu. lmenubtn writes the page-switching entries and menubtn/extmenubtn the
 * fixed-URL ones, all through indenttxt.
 */
using System;
using System.Text;
using System.Collections;
using dorsalin.util;
using dorsalin.db;
using dorsalin.log;
using dorsalin.httpd;
using dorsalin.framework;
namespace dorsalin.httpd.ui
{
	public class NavPage : BasePage
	{
		public override void  processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf)
		{
			db.getDB().setLocalEncoding(true);
			ConfigurationMap paramMap = new ConfigurationMap(param);
			string tpl = (string) param["tpl"];
			
			// the help param
			string product = " evleVel ";
			string helpTpl = tpl;
			// With no template, help falls back to the "login" context.
			if (helpTpl == null || helpTpl.Length == 0)
				helpTpl = "login";
			// The template name is escaped and used twice, as the context query value and as the
			// fragment, so help opens at that topic's anchor.
			string helpUri = "http://www.help-site.example/help.shtml?product=" + product.Trim() + "&version=" + ComponentRegistry.getVersion() + "&ctxt=" + Uri.EscapeDataString(helpTpl) + "#" + Uri.EscapeDataString(helpTpl);
			bool smtpEnabled = paramMap.get("smtpenabled").getBoolean();
			bool pop3Enabled = paramMap.get("pop3enabled").getBoolean();
			bool ftpEnabled = paramMap.get("ftpenabled").getBoolean();
			// The email entries appear when either SMTP or POP3 is enabled.
			bool emailEnabled = smtpEnabled || pop3Enabled;
			bool loginByAdmin = paramMap.get("loginok", "false").getBoolean();
			// loginid is read only for a form login, so loginId is null otherwise; every later use
			// is guarded by loginByAdmin.
			string loginId = loginByAdmin?paramMap.get("loginid").getString():null;
			
			buf.Append("<table border=\"0\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\" bgcolor=\"beige\">");
			buf.Append("<tr><td></td></tr>");
			
			if (loginByAdmin)
			{
				buf.Append("<tr><td NOWRAP>&nbsp;<font size=\"-2\"><b>");
				buf.Append(TypeConv.toString("Welcome, " + loginId));
				buf.Append("</b></font>&nbsp;</td></tr>");
				buf.Append("<tr><td><hr></td></tr>");
			}
			
			buf.Append("<tr><td>");
			buf.Append(TypeConv.toString(lmenubtn(0, "Home", "home", tpl)));
			buf.Append("</script></td></tr>");
			buf.Append("<tr><td>");
			buf.Append(TypeConv.toString(lmenubtn(0, "IM conversations", "archive", tpl)));
			buf.Append("</script></td></tr>");
			// The file-transfer entry depends on its configuration's enabled flag and not on a
			// request parameter.
			if (cFTAuditConf().isEnabled())
			{
				buf.Append("<tr><td>");
				buf.Append(TypeConv.toString(lmenubtn(0, "IM file transfers", "imfiletransfer", tpl)));
				buf.Append("</script></td></tr>");
			}
			if (emailEnabled)
			{
				buf.Append("<tr><td>");
				buf.Append(TypeConv.toString(lmenubtn(0, "Email messages", "mailarchive", tpl)));
				buf.Append("</script></td></tr>");
			}
			if (ftpEnabled)
			{
				buf.Append("<tr><td>");
				buf.Append(TypeConv.toString(lmenubtn(0, "FTP file transfers", "filetransfer", tpl)));
				buf.Append("</script></td></tr>");
			}
			buf.Append("<tr><td>");
			buf.Append(TypeConv.toString(lmenubtn(0, "Search", "search", tpl)));
			buf.Append("</script></td></tr>");
			buf.Append("<tr><td>");
			buf.Append(TypeConv.toString(lmenubtn(0, "User information", "userinfo", tpl)));
			buf.Append("</script></td></tr>");
			buf.Append("<tr><td>");
			buf.Append(TypeConv.toString(lmenubtn(0, "Administration", "admin", tpl)));
			buf.Append("</script></td></tr>");
			
			// Any template starting with "admin" opens the submenu, indented one level under
			// Administration.
			if (tpl.StartsWith("admin"))
			{
				// Only the login id "admin" sees the full administration list; other users get
				// just the change-password entry below.
				if (loginByAdmin && loginId.Equals("admin"))
				{
					// This entry is emitted inside an HTML comment, so browsers do not display it.
					buf.Append("<!--");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "IM Protocols", "admin_protocols", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("-->");
					
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "IM account alias", "admin_userdir", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "IM account groups", "admin_groups", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "Configure archive", "admin_logging", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "IM permissions", "admin_permission", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "Security policy", "admin_securitypolicy", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "Content policy", "admin_controlpolicy", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "File transfer", "admin_featurecontrol", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "Capability notification", "admin_capabilitynotif", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "Content notification", "admin_contentnotif", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "Content block", "admin_contentblock", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "Word replacement", "admin_txtreplace", tpl)));
					buf.Append("</script></td></tr>");
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "Periodic report", "admin_periodicreport", tpl)));
					buf.Append("</script></td></tr>");
					if (emailEnabled)
					{
						buf.Append("<tr><td>");
						buf.Append(TypeConv.toString(lmenubtn(1, "Secure email", "admin_email", tpl)));
						buf.Append("</script></td></tr>");
					}
					if (ftpEnabled)
					{
						buf.Append("<tr><td>");
						buf.Append(TypeConv.toString(lmenubtn(1, "Secure ftp", "admin_ftp", tpl)));
						buf.Append("</script></td></tr>");
					}
					if (cLoginAcctsConf().isEnabled())
					{
						buf.Append("<tr><td>");
						buf.Append(TypeConv.toString(lmenubtn(1, "Login accounts", "admin_usermgmt", tpl)));
						buf.Append("</script></td></tr>");
					}
					buf.Append("<tr><td>");
					buf.Append(TypeConv.toString(lmenubtn(1, "Deployment", "admin_deployment", tpl)));
					buf.Append("</script></td></tr>");
				}
				
				buf.Append("<tr><td>");
				buf.Append(TypeConv.toString(lmenubtn(1, "Change password", "admin_changepassword", tpl)));
				buf.Append("</script></td></tr>");
			}
			
			// Sign Out is offered only for form logins and is omitted when the server uses basic
			// authentication.
			if (loginByAdmin && !chttpd().isBasicAuth())
			{
				buf.Append("<tr><td>");
				buf.Append(TypeConv.toString(menubtn(0, "Sign Out", "/logoutcmd")));
				buf.Append("</td></tr>");
			}
			
			// Help
			buf.Append("<tr><td>");
			// Help goes through extmenubtn so the link opens in the "_ext" window and not in the
			// menu frame.
			buf.Append(TypeConv.toString(extmenubtn(0, "Help", helpUri)));
			buf.Append("</td></tr>");
			
			buf.Append("<tr><td>&nbsp;</td></tr>");
			buf.Append("</table>");
		}
		
		/// <summary>
		/// Each indent level prepends four non-breaking spaces; indent 1 gives four and any value
		/// of zero or less returns the text unchanged.
		/// </summary>
		private string indenttxt(int indent, string text)
		{
			if (indent <= 0)
			{
				return text;
			}
			
			StringBuilder buf = new StringBuilder();
			for (int i = 0; i < indent; i ++)
			{
				buf.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
			}
			
			buf.Append(text);
			return buf.ToString();
		}
		
		private string menubtn(int indent, string text, string link)
		{
			return menubtn(indent, text, link, false);
		}
		
		private string extmenubtn(int indent, string text, string link)
		{
			return menubtn(indent, text, link, true);
		}
		
		/// <summary>
		/// Builds a one-cell table holding a link to a fixed URL; external links add target "_ext".
		/// The href value is written without quotes.
		/// </summary>
		private string menubtn(int indent, string text, string link, bool external)
		{
			text = indenttxt(indent, text);
			StringBuilder tmp = new StringBuilder();
			
			tmp.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\">");
			tmp.Append("<tr>");
			tmp.Append("<td align=\"left\" class=\"subheading1\" NOWRAP>&#160;");
			if (external)
			{
				tmp.Append("<a href=" + link + " target=\"_ext\" class=\"button_link\">" + text + "</a>");
			}
			else
			{
				tmp.Append("<a href=" + link + " class=\"button_link\">" + text + "</a>");
			}
			tmp.Append("&#160;<img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			tmp.Append("</tr>");
			tmp.Append("</table>");
			return tmp.ToString();
		}
		
		/// <summary>
		/// Chooses one of three renderings: an empty current template gives plain text without a
		/// link; a match gives bold text without a link; otherwise a "?tpl=" link. Example: on tpl
		/// "search", the Search entry is bold and the other entries are links.
		/// </summary>
		private string lmenubtn(int indent, string text, string link, string currlink)
		{
			text = indenttxt(indent, text);
			StringBuilder tmp = new StringBuilder();
			
			tmp.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\">");
			tmp.Append("<tr>");
			if (currlink.Equals(""))
			{
				tmp.Append("<td align=\"left\" class=\"blacksubheading1\" NOWRAP>&#160;");
				tmp.Append(text);
			}
			else if (link.Equals(currlink))
			{
				tmp.Append("<td align=\"left\" class=\"blacksubheading\" NOWRAP>&#160;");
				tmp.Append("<b>" + text + "</b>");
			}
			else
			{
				tmp.Append("<td align=\"left\" class=\"subheading1\" NOWRAP>&#160;");
				tmp.Append("<a href=?tpl=" + link + " class=\"button_link\">" + text + "</a>");
			}
			tmp.Append("&#160;<img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			tmp.Append("</tr>");
			tmp.Append("</table>");
			return tmp.ToString();
		}
	}
}
