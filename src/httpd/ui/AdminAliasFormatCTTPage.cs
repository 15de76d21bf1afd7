using System.Collections;
using System.Security;
using System.Text;
using dorsalin.db;
using dorsalin.proxy.core;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// The MSN accounts that have a friendly name, as an MSN Messenger contact list (.ctt) that a
	/// Messenger client can import.
	/// </summary>
	public class AdminAliasFormatCTTPage : BasePage
	{
		public override void processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf)
		{
			db.getDB().setLocalEncoding(true);

			DBFriendlyName[] names = db.getFriendlyNames();

			buf.Append("<?xml version=\"1.0\"?>\r\n");
			buf.Append("<messenger>\r\n");
			buf.Append("  <service name=\".NET Messenger Service\">\r\n");
			buf.Append("    <contactlist>\r\n");
			for (int i = 0; i < names.Length; i++)
			{
				if (Constants.PROTO_MSN.Equals(names[i].getProtocol()))
				{
					buf.Append("      <contact>" + SecurityElement.Escape(names[i].getUserid()) + "</contact>\r\n");
				}
			}
			buf.Append("    </contactlist>\r\n");
			buf.Append("  </service>\r\n");
			buf.Append("</messenger>\r\n");
		}
	}
}
