using System.Collections;
using System.Text;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.util;

namespace dorsalin.httpd.ui
{
public class ProtocolselectPage : BasePage
{
    public override void processRequest(
		IMArchiveDB db, // database api
		string uri, // request uri
		string request, // request line
		string user, // login user
		Hashtable param, // request params
		StringBuilder buf) {
		db.getDB().setLocalEncoding(true);
        ConfigurationMap cm = new ConfigurationMap(param);
		buf.Append("<select name=\"protocol\">");
        buf.Append("<option value=\"msn\">MSN Messenger</option>");
        buf.Append("<option value=\"aim\">AOL/ICQ Messenger</option>");
        buf.Append("<option value=\"yim\">Yahoo Messenger</option>");
		buf.Append("</select>");
	}
}
}
