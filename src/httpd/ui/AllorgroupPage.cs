using System.Collections;
using System.Net;
using System.Text;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.util;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// Form rows that choose whom a rule applies to: all users (an empty "group") or the members
	/// of one group.
	/// </summary>
	public class AllorgroupPage : BasePage
	{
		public override void processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf)
		{
			db.getDB().setLocalEncoding(true);

			DBGroup[] groups = db.getGroups(new DBGroupComparator().add("name", true));

			buf.Append("<tr><td>Apply to</td><td>&nbsp;&nbsp;</td><td>");
			buf.Append("<select name=\"group\">");
			buf.Append("<option value=\"\">All users</option>");
			for (int i = 0; i < groups.Length; i++)
			{
				string name = WebUtility.HtmlEncode(TypeConv.toString(groups[i].getName()));
				buf.Append("<option value=\"" + name + "\">Group: " + name + "</option>");
			}
			buf.Append("</select>");
			buf.Append("</td></tr>");
		}
	}
}
