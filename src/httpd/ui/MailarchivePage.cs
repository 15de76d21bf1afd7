/*
 * Renders the mail archive page as HTML: two counter tables plus sortable lists of sent and
 * received messages inside one removal form. The sort column and direction come from the request
 * parameters, with a default direction that depends on the column. All messages are sorted once,
 * then split into sent and received lists while the four counters are tallied. Each list is
 * written as a table whose header cells link back to this page with new sort parameters. Subject,
 * sender and recipient text is HTML-encoded before output.
 */
using System;
using System.Text;
using System.Collections;
using System.Net;
using dorsalin.util;
using dorsalin.db;
using dorsalin.httpd;
using dorsalin.log;
using dorsalin.framework;
namespace dorsalin.httpd.ui
{
	public class MailarchivePage : BasePage
	{
		public override void  processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf)
		{
			db.getDB().setLocalEncoding(true);
			ConfigurationMap paramMap = new ConfigurationMap(param);
			
			// pass tpl to widget creators; the mailaegis mode serves the page at /mailarchive without one
			string aTemplate = paramMap.get("tpl", "mailarchive").getString();
			
			// sort
			string sort = paramMap.get("sort", "time").getString();
			
			// order
			bool order = false;
			// With no explicit "order" parameter, the direction depends on the column: "time"
			// gives false and "name", "subject" and "secure" give true. Any other value, such as
			// "to" or "from", keeps the initial false.
			if ( !paramMap.isExists("order"))
			{
				if (sort.Equals("time"))
				{
					order = false;
				}
				else if (sort.Equals("name"))
				{
					order = true;
				}
				else if (sort.Equals("subject"))
				{
					order = true;
				}
				else if (sort.Equals("secure"))
				{
					order = true;
				}
			}
			else
			{
				// An explicit "order" parameter always overrides the per-column default.
				order = paramMap.get("order").getBoolean();
			}
			
			// lklite
			bool lklite = paramMap.get("lklite", "false").getBoolean();
			
			string format = "MMM d, h:mm tt yyyy";
			// The whole set is sorted once before the sent/received split, so both tables share
			// one ordering and need no second sort.
			DBMailMessage[] messages = db.getMailMessages();
			Array.Sort(messages, getComparator(sort, order));
			
			// The cast throws InvalidCastException if the component registered under this key is
			// of another type.
			TimeOffset timeOffset = (TimeOffset)ComponentRegistry.get("time-offset");
			int sentCount = 0;
			int secureSentCount = 0;
			
			int recvCount = 0;
			int secureRecvCount = 0;
			
			ArrayList sentList = new ArrayList();
			ArrayList recvList = new ArrayList();
			
			// Replacing the array after sorting leaves every counter at zero, so both tables below
			// render their header rows and no message rows.
			if (lklite)
			{
				// Return a fake empty list - which will not generated records
				messages = new DBMailMessage[]{};
			}
			
			// One pass both tallies and partitions by isOutgoing; each secure counter counts a
			// subset of its list, so secureSentCount never exceeds sentCount.
			for (int i = 0; i < messages.Length; i ++)
			{
				DBMailMessage message = messages[i];
				if (message.isOutgoing())
				{
					sentCount ++;
					if (message.isSecure())
						secureSentCount ++;
					sentList.Add(message);
				}
				else
				{
					recvCount ++;
					if (message.isSecure())
						secureRecvCount ++;
					recvList.Add(message);
				}
			}
			
			buf.Append("<table cellpadding=2>");
			
			buf.Append("<tr><td colspan=3><font class=\"heading\">Email Messages</font></td></tr>");
			
			buf.Append("<tr><td>Secure Sent Messages</td><td>&nbsp;:&nbsp;</td><td>");
			buf.Append(TypeConv.toString(secureSentCount));
			buf.Append("</td></tr>");
			
			buf.Append("<tr><td>Sent Messages</td><td>&nbsp;:&nbsp;</td><td>");
			buf.Append(TypeConv.toString(sentCount));
			buf.Append("</td></tr>");
			
			buf.Append("<tr><td>Secure Received Messages</td><td>&nbsp;:&nbsp;</td><td>");
			buf.Append(TypeConv.toString(secureRecvCount));
			buf.Append("</td></tr>");
			
			buf.Append("<tr><td>Received Messages</td><td>&nbsp;:&nbsp;</td><td>");
			buf.Append(TypeConv.toString(recvCount));
			buf.Append("</td></tr>");
			
			buf.Append("</table>");
			
			buf.Append("<hr>");
			buf.Append("<br>");
			
			// Checked row boxes post their message IDs to /removemail, and the client-side
			// isValid() result decides whether the form is submitted.
			buf.Append("<form name=\"messages\" action=\"/removemail\" method=\"POST\" onSubmit=\"return isValid()\">");
			buf.Append("<font class=\"subheading\">Sent Messages</font>");
			
			buf.Append("<table border=\"1\" cellpadding=\"1\" cellspacing=\"0\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">");
			buf.Append("<tr bgcolor=\"#eeeeee\">");
			buf.Append("<td width=\"2%\"><input type=\"checkbox\" name=\"allrecvid\" onClick=\"javascript:markRecvSelected()\"></td>");
			// Each header cell links to this page sorted by its own column, and only the active
			// column gets a direction arrow.
			string sortUri = getURIParam("secure", aTemplate, sort, order);
			string img = getSortOrderImg("secure", sort, order);
			buf.Append("<td width=\"8%\"><a href=\"");
			buf.Append(TypeConv.toString(sortUri));
			buf.Append("\">&nbsp;Secure");
			buf.Append(TypeConv.toString(img));
			buf.Append("</a></td>");
			
			sortUri = getURIParam("to", aTemplate, sort, order);
			img = getSortOrderImg("to", sort, order);
			buf.Append("<td  width=\"34%\"><a href=\"");
			buf.Append(TypeConv.toString(sortUri));
			buf.Append("\">&nbsp;Recipients");
			buf.Append(TypeConv.toString(img));
			buf.Append("</a></td>");
			
			sortUri = getURIParam("subject", aTemplate, sort, order);
			img = getSortOrderImg("subject", sort, order);
			buf.Append("<td width=\"36%\"><a href=\"");
			buf.Append(TypeConv.toString(sortUri));
			buf.Append("\">&nbsp;Subject");
			buf.Append(TypeConv.toString(img));
			buf.Append("</a></td>");
			
			sortUri = getURIParam("time", aTemplate, sort, order);
			img = getSortOrderImg("time", sort, order);
			buf.Append("<td width=\"20%\"><a href=\"");
			buf.Append(TypeConv.toString(sortUri));
			buf.Append("\">&nbsp;Sent");
			buf.Append(TypeConv.toString(img));
			buf.Append("</a></td>");
			
			buf.Append("</tr>");
			
			// sentCount was incremented once for each Add to sentList, so it equals sentList.Count
			// and the index stays in range.
			for (int i = 0; i < sentCount; i ++)
			{
				DBMailMessage message = ((DBMailMessage) (sentList[i]));
				// The flag picks the row icon file name, giving either /webui/secure.gif or
				// /webui/insecure.gif.
				string secure = message.isSecure()?"secure":"insecure";
				
				buf.Append("<tr>");
				
				buf.Append("<td width=\"2%\"><input type=\"checkbox\" name=\"recvid\" value=\"");
				buf.Append(TypeConv.toString(message.getID()));
				buf.Append("\"></td>");
				
				buf.Append("<td align=\"center\" width=\"8%\"><img src=\"/webui/");
				buf.Append(TypeConv.toString(secure));
				buf.Append(".gif\" border=\"0\"></td>");
				
				buf.Append("<td width=\"34%\">&nbsp;");
				buf.Append(TypeConv.toString(getTo(message)));
				buf.Append("</td>");
				
				buf.Append("<td width=\"36%\">&nbsp;");
				buf.Append(TypeConv.toString(getSubject(message)));
				buf.Append("</td>");
				
				buf.Append("<td width=\"20%\">&nbsp;");
				// Stored times go through the registered time-offset component before being
				// formatted with the shared pattern.
				buf.Append(TypeConv.toString(Helper.getFormattedDate(format, timeOffset.getDate(message.getTime()))));
				buf.Append("</td>");
				
				buf.Append("</tr>");
			}
			
			buf.Append("</table>");
			
			buf.Append("<br>");
			buf.Append("<font class=\"subheading\">Received Messages</font>");
			
			buf.Append("<table border=\"1\" cellpadding=\"1\" cellspacing=\"1\" width=\"95%\" bordercolor=\"lightgrey\">");
			buf.Append("<tr bgcolor=\"#eeeeee\">");
			buf.Append("<td width=\"2%\"><input type=\"checkbox\" name=\"allsentid\" onClick=\"javascript:markSentSelected()\"></td>");
			// This header repeats the sent table's links, so sorting from either table re-sorts
			// both.
			sortUri = getURIParam("secure", aTemplate, sort, order);
			img = getSortOrderImg("secure", sort, order);
			buf.Append("<td width=\"8%\"><a href=\"");
			buf.Append(TypeConv.toString(sortUri));
			buf.Append("\">&nbsp;Secure");
			buf.Append(TypeConv.toString(img));
			buf.Append("</a></td>");
			
			sortUri = getURIParam("from", aTemplate, sort, order);
			img = getSortOrderImg("from", sort, order);
			buf.Append("<td  width=\"34%\"><a href=\"");
			buf.Append(TypeConv.toString(sortUri));
			buf.Append("\">&nbsp;From");
			buf.Append(TypeConv.toString(img));
			buf.Append("</a></td>");
			
			sortUri = getURIParam("subject", aTemplate, sort, order);
			img = getSortOrderImg("subject", sort, order);
			buf.Append("<td width=\"36%\"><a href=\"");
			buf.Append(TypeConv.toString(sortUri));
			buf.Append("\">&nbsp;Subject");
			buf.Append(TypeConv.toString(img));
			buf.Append("</a></td>");
			
			sortUri = getURIParam("time", aTemplate, sort, order);
			img = getSortOrderImg("time", sort, order);
			buf.Append("<td width=\"20%\"><a href=\"");
			buf.Append(TypeConv.toString(sortUri));
			buf.Append("\">&nbsp;Received");
			buf.Append(TypeConv.toString(img));
			buf.Append("</a></td>");
			
			buf.Append("</tr>");
			
			for (int i = 0; i < recvCount; i ++)
			{
				DBMailMessage message = ((DBMailMessage) (recvList[i]));
				string secure = message.isSecure()?"secure":"insecure";
				
				buf.Append("<tr>");
				
				buf.Append("<td width=\"2%\"><input type=\"checkbox\" name=\"sentid\" value=\"");
				buf.Append(TypeConv.toString(message.getID()));
				buf.Append("\"></td>");
				
				buf.Append("<td align=\"center\" width=\"8%\"><img src=\"/webui/");
				buf.Append(TypeConv.toString(secure));
				buf.Append(".gif\" border=\"0\"></td>");
				
				buf.Append("<td width=\"34%\">&nbsp;");
				buf.Append(TypeConv.toString(getFrom(message)));
				buf.Append("</td>");
				
				buf.Append("<td width=\"36%\">&nbsp;");
				buf.Append(TypeConv.toString(getSubject(message)));
				buf.Append("</td>");
				
				buf.Append("<td width=\"20%\">&nbsp;");
				buf.Append(TypeConv.toString(Helper.getFormattedDate(format, timeOffset.getDate(message.getTime()))));
				buf.Append("</td>");
				
				buf.Append("</tr>");
			}
			
			buf.Append("</table>");
			
			buf.Append("<br>");
			buf.Append("&nbsp;&nbsp;<input type=\"submit\" value=\"Remove Selected Messages\" name=\"action\" onClick=\"removeMsgClicked();\">");
			buf.Append("</form>");
		}
		
		/// <summary>
		/// An empty sender returns placeholder markup unencoded so the italics render; real text is
		/// HTML-encoded, e.g. "a&lt;b" becomes "a&amp;lt;b", so it shows as text and not as markup.
		/// </summary>
		private string getFrom(DBMailMessage m)
		{
			string r = m.getFrom();
			if (r.Length == 0)
			{
				return "<i>unknown sender</i>";
			}
			return WebUtility.HtmlEncode(r);
		}
		
		private string getSubject(DBMailMessage m)
		{
			string r = m.getSubject();
			if (r.Length == 0)
			{
				return ("<i>no subject</i>");
			}
			return WebUtility.HtmlEncode(r);
		}
		
		private string getTo(DBMailMessage m)
		{
			string r = m.getTo();
			if (r.Length == 0)
			{
				return "<i>unknown recipient</i>";
			}
			return WebUtility.HtmlEncode(r);
		}
		
		
		/// <summary>
		/// The requested column is the primary key and time the secondary key, in the same
		/// direction, so ties fall back to time; with sort "time" the time key is simply added
		/// twice.
		/// </summary>
		private ChainedComparator getComparator(string sort, bool order)
		{
			ChainedComparator ccp = new DBMailMessageComparator();
			ccp.add(sort, order);
			ccp.add("time", order);
			return ccp;
		}
		
		/// <summary>
		/// Clicking the active column flips its direction. For another column, the direction is
		/// forced by the named sort values below, which are checked against the current sort and
		/// not the clicked column. Otherwise the current direction is kept. Example: sort "time",
		/// order false and curr "subject" match no branch, giving
		/// "?tpl=mailarchive&amp;sort=subject&amp;order=False".
		/// </summary>
		private string getURIParam(string curr, string tpl, string sort, bool order)
		{
			if (curr.Equals(sort))
			{
				order = !order;
			}
			else if (sort.Equals("protocol"))
			{
				order = true;
			}
			else if (sort.Equals("endTime"))
			{
				order = false;
			}
			else if (sort.Equals("participants"))
			{
				order = true;
			}
			else if (sort.Equals("secureMessageCount"))
			{
				order = false;
			}
			else if (sort.Equals("messageCount"))
			{
				order = false;
			}
			else if (sort.Equals("startTime"))
			{
				order = true;
			}
			
			// Only tpl is URL-encoded; curr is one of the fixed column names, and a bool formats
			// as "True" or "False".
			return "?tpl=" + Helper.urlParamEncode(tpl) + "&sort=" + curr + "&order=" + order;
		}
		
		/// <summary>
		/// Returns an empty string for inactive columns, so the header shows no arrow; for the
		/// active column, true selects the asc image and false the desc image.
		/// </summary>
		private string getSortOrderImg(string curr, string sort, bool order)
		{
			if ( !curr.Equals(sort))
			{
				return "";
			}
			return "&nbsp;<img src=\"" + (order?"/webui/asc.gif":"/webui/desc.gif") + "\" border=0>";
		}
	}
}
