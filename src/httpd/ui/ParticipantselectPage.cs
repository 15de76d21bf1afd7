/*
 * Writes three table rows for choosing a participant: a protocol-or-group dropdown, an alias
 * dropdown and a free-text participant field. The rows carry no enclosing table, so the output is
 * placed inside markup from the template. The option lists and field states are changed by
 * client-side script handlers.
 */
using System.Text;
using System.Collections;
using dorsalin.util;
using dorsalin.db;
using dorsalin.httpd;
using dorsalin.log;
using dorsalin.framework;
namespace dorsalin.httpd.ui
{
	public class ParticipantselectPage : BasePage
	{
		public override void  processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf)
		{
			db.getDB().setLocalEncoding(true);
			new ConfigurationMap(param);
			// ignore lklite
			
			buf.Append("<tr><td>Protocol or group&nbsp;</td><td>:</td>");
			buf.Append("<td>");
			// Changing the protocol calls the page's onProtocolChange script, and the alias
			// dropdown is left empty for that script to fill.
			buf.Append("<select onChange=\"onProtocolChange()\" name=\"protocol\">");
			buf.Append("<option value=\"msn\">MSN Messenger</option>");
			buf.Append("<option value=\"aim\">AOL/ICQ Messenger</option>");
			buf.Append("<option value=\"yim\">Yahoo Messenger</option>");
			buf.Append("<option value=\"group\">IM account groups</option>");
			buf.Append("</select>");
			buf.Append("</td>");
			buf.Append("</tr>");
			
			buf.Append("<tr><td>Participant Alias&nbsp;</td><td><INPUT TYPE=\"RADIO\" NAME=\"alias\" VALUE=\"true\" CHECKED onChange=\"onAliasChange()\"></td><td>");
			buf.Append("<select name=\"aliasparticipant\"></select>");
			buf.Append("</td></tr>");
			
			// The shared "alias" radio name makes the two choices exclusive; the text field starts
			// disabled because the alias choice is checked first.
			buf.Append("<tr><td>Specific Participant&nbsp;</td><td><INPUT TYPE=\"RADIO\" NAME=\"alias\" VALUE=\"false\" onChange=\"onAliasChange()\"></td><td><input size=50 type=\"text\" name=\"participant\" value=\"\" disabled></td></td></tr>");
		}
	}
}
