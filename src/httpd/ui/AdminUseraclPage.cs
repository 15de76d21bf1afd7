/*
 * Renders an admin HTML page that shows and edits the visibility rules for one login account.
 * processRequest reads that account's ACL from the archive and writes, in order, a heading with
 * the current status and a toggle link, a form that adds a participant to the Always or Never
 * list, and two tables listing the current entries with remove links. Everything is appended to
 * the caller's StringBuilder. The private helpers supply escaping (htmlEncode, urlEncode), button
 * markup (htmlbtn, removebtn) and per-feature label, title and explanation text, all keyed by a
 * feature name string.
 */
using System;
using System.Text;
using System.Collections;

using dorsalin.db;
using dorsalin.util;

using dorsalin.proxy;
using dorsalin.proxy.archive;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// Holds no fields, so each request works only from its arguments and from the registry and
	/// archive lookups made inside processRequest.
	/// </summary>
	public class AdminUseraclPage : BasePage
	{
		/// <summary>
		/// Builds the whole page in a fixed order: status block, add-rule form, then the Always
		/// list and the Never list. Nothing is returned; the caller owns buf. The uri argument is
		/// not read here. request, user and param are passed unchanged to the embedded participant
		/// selector.
		/// </summary>
		public override void processRequest(IMArchiveDB db,
											String uri,
											String request,
											String user,
											Hashtable param,
											StringBuilder buf)
		{
			// Runs first, so the setting is in effect before the archive reads further down (the
			// ACL lookup and the friendly-name lookups in the list loop).
			db.getDB().setLocalEncoding(true);
			// Wraps the raw request parameters; each value below is read with
			// get(key).getString().
			ConfigurationMap config = new ConfigurationMap(param);
			
			DBFeatureConfig lc = (DBFeatureConfig)ComponentRegistry.get("log-config");
			DBFeatureConfig fc1 = (DBFeatureConfig)ComponentRegistry.get("filetransfer-config");
			DBFeatureConfig fc2 = cFTAuditConf();
			DBFeatureConfig lc2 = cLoginAcctsConf();
			DBFeatureConfig fc3 = (DBFeatureConfig)ComponentRegistry.get("game-config");
			DBFeatureConfig fc4 = (DBFeatureConfig)ComponentRegistry.get("audio-config");
			DBFeatureConfig fc5 = (DBFeatureConfig)ComponentRegistry.get("cam-config");
			DBFeatureConfig fc6 = (DBFeatureConfig)ComponentRegistry.get("notifsender-config");
			DBFeatureConfig fc7 = (DBFeatureConfig)ComponentRegistry.get("notifrecipient-config");
			DBFeatureConfig fc8 = (DBFeatureConfig)ComponentRegistry.get("suffixpeer-config");
			DBFeatureConfig fc9 = (DBFeatureConfig)ComponentRegistry.get("security-config");
			DBFeatureConfig fc10 = (DBFeatureConfig)ComponentRegistry.get("permission-config");
			DBFeatureConfig fc11 = (DBFeatureConfig)ComponentRegistry.get("contentpolicy-config");
			DBFeatureConfig fc12 = (DBFeatureConfig)ComponentRegistry.get("contentnotif-config");
			DBFeatureConfig fc13 = (DBFeatureConfig)ComponentRegistry.get("periodicreport-config");
			DBFeatureConfig fc14 = (DBFeatureConfig)ComponentRegistry.get("presence-config");
			DBFeatureConfig fc15 = (DBFeatureConfig)ComponentRegistry.get("socialnetwork-config");
			DBFeatureConfig fc16 = (DBFeatureConfig)ComponentRegistry.get("ftpserver-config");

			// The incoming template name is URL-encoded and echoed into the toggle link, while the
			// add form and the remove links write admin_useracl directly.
			String tpl = config.get("tpl").getString();
			// The account whose rules are shown. It is HTML-encoded wherever it lands in markup
			// and URL-encoded wherever it lands in a query string.
			String u = config.get("user").getString();
			// Per-account ACL: isEnabled gives the state shown and toggled, and
			// getAlwaysAndNeverList gives the entries listed below.
			DBFeatureConfig fc = LookupCapability.cArchive().getLoginAcctACL(u);
			bool enabled = fc.isEnabled();

			String status = enabled ? "Enabled" : "Disabled";
			// This key selects the matching branch in toggleBtn, featureDesc and statusMsgDesc,
			// and it is sent as the feature parameter by the toggle link, the form and every
			// remove link. A key with no branch would make each helper return "unknown-" followed
			// by the key.
			String fname = "adminacctacl";
			String fdesc = featureDesc(fname);
			String statusMsg = statusMsgDesc(fname, enabled);
			// The label names the action a click performs, so it is the opposite of the current
			// state: enabled true gives "Disable", false gives "Enable".
			String toggleMsg = toggleBtn(fname, enabled);
			// Index 0 holds the Always entries and index 1 the Never entries, matching
			// alwaysOrNot. The loop below reads both indices, so the array needs at least two
			// lists.
			ArrayList[] idList = fc.getAlwaysAndNeverList();
			// Used both for the anchor names ("AlwaysogList", "NeverogList") and for the list
			// headings.
			String[] alwaysOrNot = {"Always", "Never" };

			buf.Append("<table>");
			
			buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
			buf.Append("<tr><td colspan=2><font class=\"heading\">Access Permissions for '");
			// Encoded because the account name sits inside markup; for example O'Brien becomes
			// O&#39;Brien.
			buf.Append(htmlEncode(TypeConv.toString(u)));
			buf.Append("'</font></td></tr>");
		
			buf.Append("<tr><td colspan=2>&nbsp;</td></tr>");
			buf.Append("<tr><td colspan=2><font class=\"subheading\">");
			// Appended without encoding because fdesc and status come from fixed strings in this
			// class.
			buf.Append(TypeConv.toString(fdesc));
			buf.Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>");
			buf.Append(TypeConv.toString(status));
			buf.Append("</b></td></tr>");
			buf.Append("<tr><td colspan=2>");
			// Appended raw because the explanation text contains <i> tags that must render as
			// markup.
			buf.Append(TypeConv.toString(statusMsg));
			buf.Append("</td></tr>");
			buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
			// The link asks for the opposite state: bool's ToString renders !enabled as "True" or
			// "False", so an enabled ACL yields status=False. tpl and u are URL-encoded. fname is
			// a fixed alphanumeric key and needs no encoding.
			buf.Append(TypeConv.toString(htmlbtn(toggleMsg, "/conflogstatus?status="+(!enabled)+"&feature="+fname+"&tpl="+urlEncode(tpl)+"&user="+urlEncode(u))));
			buf.Append("</td></tr>");
			buf.Append("</table>");
			buf.Append("<br>");
			
		
			// With no method attribute the browser submits by GET. The request carries the hidden
			// feature, tpl and user fields, the fields written by the participant selector, and
			// the always choice.
			buf.Append("<form action=\"/confaddloglist\" name=\"memberform\">");
			buf.Append("<input type=\"hidden\" name=\"feature\" value=\"adminacctacl\">");
			buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_useracl\">");
			buf.Append("<input type=\"hidden\" name=\"user\" value=\"");
			// HTML-encoded because the value sits in a quoted attribute. The browser decodes it
			// back, so the handler receives the plain account name.
			buf.Append(htmlEncode(TypeConv.toString(u)));
			buf.Append("\">");
			buf.Append("<font class=\"subheading\">Rules to Control&nbsp;");
			buf.Append(TypeConv.toString(fdesc));
			buf.Append("</font>");
			buf.Append("<br>");
			buf.Append("&nbsp;Specify IM accounts that logged in user is able to view.");
			buf.Append("<table cellpadding=\"1\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">");
		
			// The participant selector renders into the same buffer with the same request data,
			// and its output lands inside the table opened just above.
			call(db, "participantselect", request, user, param, buf);
			buf.Append("<tr><td>Action&nbsp;</td><td>:</td>");
			buf.Append("<td>");
			// The submitted value "true" or "false" decides which of the two lists the new entry
			// joins.
			buf.Append("<select name=\"always\">");
				buf.Append("<option value=\"true\">IM account information is always accessible&nbsp;&nbsp;</option>");
				buf.Append("<option value=\"false\">IM account information is never accessible&nbsp;&nbsp;</option>");
			buf.Append("</select>");
			buf.Append("</td>");
			buf.Append("</tr>");
			buf.Append("<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Submit\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>");
			buf.Append("</table>");
			buf.Append("</form>");
			
			// Declared outside the loops and reset to 0 by the inner loop on each pass.
			int j;
			
			// Fixed two passes: i = 0 renders the Always list and i = 1 renders the Never list,
			// both read from idList and labelled from alwaysOrNot.
			for (int i = 0; i < 2; i++)
			{
				buf.Append("<br>");
				// Writes a named anchor so the page can be addressed by fragment, for example
				// #NeverogList.
				buf.Append("<a name=\"");
				buf.Append(TypeConv.toString(alwaysOrNot[i]));
				buf.Append("ogList\"/>\n");
				buf.Append("<font class=\"subheading\">IM account information is &nbsp;\n");
				buf.Append(TypeConv.toString(alwaysOrNot[i]));
				buf.Append("&nbsp;visible</font>");
					
				buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" width=\"60%\">");
						
				buf.Append("<tr bgcolor=\"#eeeeee\">");
				buf.Append("<td width=\"10%\"><b>IM</b></td><td><b>Participant</b></td><td><b>Action</b></td>");
				buf.Append("</tr>");
					
				// Archive handle used only to turn each entry into a display name.
				MsgArchive repository = LookupCapability.cArchive();

				// An empty list still produces the table with just its header row.
				for (j = 0; j < idList[i].Count; j++)
				{
					// The cast expects every list element to be an AccountID; any other type
					// throws InvalidCastException and ends the page build.
					AccountID id = (AccountID) idList[i][j];
						
					buf.Append("<tr>");
		
					buf.Append("<td><img src=\"/webui/");
					// The protocol value becomes the icon file name, /webui/<protocol>.gif, and is
					// HTML-encoded because it sits inside an attribute.
					buf.Append(htmlEncode(TypeConv.toString(id.getProtocol())));
					buf.Append(".gif\" border=\"0\"></td>");
						
					buf.Append("<td>");
					// Shows the friendly name when the archive returns one, otherwise the id,
					// encoded because it is inserted as text.
					buf.Append(htmlEncode(TypeConv.toString(repository.getIDOrFriendlyName(id))));
					buf.Append("</td>");

					buf.Append("<td>");
					// Each entry is identified by its protocol and userid, converted to strings
					// and URL-encoded; feature and tpl are written as fixed values. The link goes
					// through htmlbtn, so clicking it triggers no confirmation step.
					buf.Append(TypeConv.toString(htmlbtn("Remove", "/confremoveloglist?protocol="+urlEncode(Convert.ToString(id.getProtocol()))+"&name="+urlEncode(Convert.ToString(id.getUserid()))+"&feature=adminacctacl&tpl=admin_useracl&user="+urlEncode(u))));
					buf.Append("</td>");
					buf.Append("</tr>");
				}

				buf.Append("</table>");
				
			}
		}
		
		/// <summary>
		/// Replaces the five characters &amp; &lt; &gt; " ' with entities and copies every other
		/// character unchanged; for example a&lt;"b" becomes a&amp;lt;&amp;quot;b&amp;quot;. A null
		/// input returns an empty string, so callers can pass lookup results directly.
		/// </summary>
		private static String htmlEncode(String s)
		{
			if (s == null)
				return "";
			// The input length is only the starting capacity; the builder grows when an entity
			// longer than one character is appended.
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '&': sb.Append("&amp;"); break;
					case '<': sb.Append("&lt;"); break;
					case '>': sb.Append("&gt;"); break;
					case '"': sb.Append("&quot;"); break;
					case '\'': sb.Append("&#39;"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Keeps ASCII letters, digits, '-', '_' and '.' as they are and turns every other
		/// character below 128 into '%' plus two uppercase hex digits of its code. A space becomes
		/// %20, '&amp;' becomes %26 and '=' becomes %3D. Characters with codes of 128 or more are
		/// appended unchanged. A null input returns an empty string.
		/// </summary>
		private static String urlEncode(String s)
		{
			if (s == null)
				return "";
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c >= 128)
					sb.Append(c);
				else
					sb.Append('%').Append(((int)c).ToString("X2"));
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Wraps a link in a one-row table: left cap image, a middle cell with the centre-fill
		/// background holding the link, right cap image, and a blank spacer. text and link are
		/// inserted as given. The link follows href= with no quotes, so it ends at the first space.
		/// The query strings built in processRequest contain no spaces because urlEncode turns a
		/// space into %20. Images load from the relative ./webui/ path.
		/// </summary>
		private String htmlbtn(String text, String link)
		{
			StringBuilder buf = new StringBuilder();
			
			buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			buf.Append("<tr>");
			buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			
			buf.Append("<a href="+ link +
			" class=\"button_link\">" +
			text +
			"</a>");
			
			buf.Append("&#160;</td>");
			buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			buf.Append("</tr>");
			buf.Append("</table>");
			return buf.ToString();
		}
	
		/// <summary>
		/// Produces the same button markup as htmlbtn, except the anchor's onclick returns the
		/// value of confirmRemove(). A false return stops the browser from following the link.
		/// </summary>
		private String removebtn(String text, String link)
		{
			StringBuilder buf = new StringBuilder();
			
			buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			buf.Append("<tr>");
			buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			
			buf.Append("<a href="+ link +
			" class=\"button_link\" " +
			"onClick=\"return confirmRemove()\">" +
			text +
			"</a>");
			
			buf.Append("&#160;</td>");
			buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			buf.Append("</tr>");
			buf.Append("</table>");
			return buf.ToString();
		}
		
		/// <summary>
		/// Maps a feature key and its current state to a button label that names the action a click
		/// performs. Most keys give "Enable" when disabled and "Disable" when enabled. For example
		/// ("cam", false) returns "Enable Web Cam" and ("adminacctacl", true) returns "Disable".
		/// Keys are matched exactly and case-sensitively, and a null key throws at the first
		/// Equals.
		/// </summary>
		private String toggleBtn(String feature, bool enabled)
		{
			if (feature.Equals("log"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("alwayscountmsgs"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("indexer"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("txtreplace"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("ipacl"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("aliashostname"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("adminacctacl"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("permission"))
			{
				// Here and for several keys below the label adds the feature name to the verb,
				// such as "Enable IM".
				if (!enabled)
					return "Enable IM";
				else
					return "Disable IM";
			}
			else if (feature.Equals("msnallow"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("aimallow"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("yimallow"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("contentpolicy"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("contentnotif"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("contentblock"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("filetransfer"))
			{
				if (!enabled)
					return "Allow File Transfer";
				else
					return "Disable File Transfer";
			}
			else if (feature.Equals("filetransferaudit"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("presence"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("socialnetwork"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("proxyd-socks4"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("ftpserver"))
			{
				// For ftpserver, upstreamproxy and security the two labels name alternative modes
				// rather than on and off.
				if (!enabled)
					return "Protect server access";
				else
					return "Protect client access";
			}
			else if (feature.Equals("cam"))
			{
				if (!enabled)
					return "Enable Web Cam";
				else
					return "Disable Web Cam";
			}
			else if (feature.Equals("audio"))
			{
				if (!enabled)
					return "Enable Voice Chat";
				else
					return "Disable Voice Chat";
			}
			else if (feature.Equals("game"))
			{
				if (!enabled)
					return "Enable Games";
				else
					return "Disable Games";
			}
			else if (feature.Equals("notifsender"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("notifrecipient"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("periodicreport"))
			{
				if (!enabled)
					return "Enable email report";
				else
					return "Disable email report";
			}
			else if (feature.Equals("loginaccts"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("localiplock"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("proxy"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("upstreamproxy"))
			{
				if (!enabled)
					return "Proxy Server";
				else
					return "Direct Connection";
			}
			else if (feature.Equals("suffixpeer"))
			{
				if (!enabled)
					return "Enable";
				else
					return "Disable";
			}
			else if (feature.Equals("security"))
			{
				if (!enabled)
					return "Always Secure";
				else
					return "Secure if recipient IM client accepts secured message";
			}
			else
			{
				// An unmatched key returns visible text instead of throwing, so a missing branch
				// shows up on the page as "unknown-" plus the key.
				return "unknown-"+feature;
			}
		}
		
		/// <summary>
		/// Returns a fixed title for each feature key, independent of state. For this page
		/// "adminacctacl" yields "Access permissions for login account", which is shown both in the
		/// status row and in the form heading.
		/// </summary>
		private String featureDesc(String feature)
		{
			if (feature.Equals("log"))
			{
				return "Message archive";
			}
			else if (feature.Equals("adminacctacl"))
			{
				return "Access permissions for login account";
			}
			else if (feature.Equals("alwayscountmsgs"))
			{
				return "Always count exchanged messages";
			}
			else if (feature.Equals("indexer"))
			{
				return "Index each message and make it searchable";
			}
			else if (feature.Equals("txtreplace"))
			{
				return "Scan for and replace words in outgoing messages";
			}
			else if (feature.Equals("ipacl"))
			{
				return "Allow connections only from a controlled list of IP addresses";
			}
			else if (feature.Equals("aliashostname"))
			{
				return "Reports show internal user's machine name";
			}
			else if (feature.Equals("permission"))
			{
				return "IM Conversations";
			}
			else if (feature.Equals("msnallow"))
			{
				return "MSN IM Conversations";
			}
			else if (feature.Equals("aimallow"))
			{
				return "AOL and ICQ IM Conversations";
			}
			else if (feature.Equals("yimallow"))
			{
				return "Yahoo IM Conversations";
			}
			else if (feature.Equals("presence"))
			{
				return "Presence status logging";
			}
			else if (feature.Equals("socialnetwork"))
			{
				return "Social network or Connections tracking";
			}
			else if (feature.Equals("proxyd-socks4"))
			{
				return "Accept Socks4 Proxy connections";
			}
			else if (feature.Equals("ftpserver"))
			{
				return "Protect";
			}
			else if (feature.Equals("contentpolicy"))
			{
				return "User configurable security and message archiving";
			}
			else if (feature.Equals("contentnotif"))
			{
				return "Notification based on message content";
			}
			else if (feature.Equals("contentblock"))
			{
				return "Inspect and block message with objectionable content";
			}
			else if (feature.Equals("filetransfer"))
			{
				return "File Transfer";
			}
			else if (feature.Equals("filetransferaudit"))
			{
				return "File Transfer Auditing";
			}
			else if (feature.Equals("cam"))
			{
				return "Web Cam";
			}
			else if (feature.Equals("audio"))
			{
				return "Voice Chat";
			}
			else if (feature.Equals("game"))
			{
				return "Games";
			}
			else if (feature.Equals("notifsender"))
			{
				return "Notify logged in users about IM Session capability";
			}
			else if (feature.Equals("notifrecipient"))
			{
				return "Notify external contacts about unsecure IM Session";
			}
			else if (feature.Equals("suffixpeer"))
			{
				return "Contact name shows security status";
			}
			else if (feature.Equals("security"))
			{
				return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
			}
			else if (feature.Equals("periodicreport"))
			{
				return "Send email report of Instant messages exchanged";
			}
			else if (feature.Equals("loginaccts"))
			{
				return "Additional login accounts";
			}
			else if (feature.Equals("localiplock"))
			{
				return "Accept and manage IM from local machine only";
			}
			else if (feature.Equals("proxy"))
			{
				return "Inline service to secure and manage messaging";
			}
			else if (feature.Equals("upstreamproxy"))
			{
				return "Proxy server or direct internet conenction";
			}
			else
			{
				// Same fallback as toggleBtn: "unknown-" followed by the key.
				return "unknown-"+feature;
			}
		}
		
		/// <summary>
		/// Returns the sentence explaining what the current state means for the given feature.
		/// Several sentences contain &lt;i&gt; tags, so callers append them without HTML encoding.
		/// An unmatched key falls through to "unknown-" plus the key.
		/// </summary>
		private String statusMsgDesc(String feature, bool enabled)
		{
			if (feature.Equals("log"))
			{
				if (!enabled)
				{
					return "IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";
				}
				else
				{
					return "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.";
				}
			}
			else if (feature.Equals("adminacctacl"))
			{
				// The branch this page reaches. The wording ties the flag to the lists: disabled
				// pairs with the Always visible list and enabled with the Never visible list,
				// which matches the two tables rendered in processRequest.
				if (!enabled)
				{
					return "Login account cannot access any IM conversation, except those in the <i>Always</i> visible list";
				}
				else
				{
					return "Login account can access all IM conversations, except those in the <i>Never</i> visible list";
				}
			}
			else if (feature.Equals("alwayscountmsgs"))
			{
				if (!enabled)
				{
					return "Count of messages in a conversation increases only if messages are archived.";
				}
				else
				{
					return "Count of messages exchanged in a conversation increases even if messages are not archived.";
				}
			}
			else if (feature.Equals("indexer"))
			{
				if (!enabled)
				{
					return "IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.";
				}
				else
				{
					return "Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted";
				}
			}
			else if (feature.Equals("txtreplace"))
			{
				if (!enabled)
				{
					return "Word replacement rules do not apply for outgoing messages.";
				}
				else
				{
					return "Each outgoing IM is scanned for specific words and text is replaced on match.";
				}
			}
			else if (feature.Equals("ipacl"))
			{
				if (!enabled)
				{
					return "Incoming connections are allowed from all IP addresses.";
				}
				else
				{
					return "Incoming connections are only allowed from specific IP addresses.";
				}
			}
			else if (feature.Equals("aliashostname"))
			{
				if (!enabled)
				{
					return "Reports do not have source machine information.";
				}
				else
				{
					return "Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.";
				}
			}
			else if (feature.Equals("permission"))
			{
				if (!enabled)
				{
					return "IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				}
				else
				{
					return "All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
				}
			}
			else if (feature.Equals("msnallow"))
			{
				if (!enabled)
				{
					return "MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				}
				else
				{
					return "All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
				}
			}
			else if (feature.Equals("aimallow"))
			{
				if (!enabled)
				{
					return "AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				}
				else
				{
					return "All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
				}
			}
			else if (feature.Equals("yimallow"))
			{
				if (!enabled)
				{
					return "Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				}
				else
				{
					return "All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
				}
			}
			else if (feature.Equals("presence"))
			{
				if (!enabled)
				{
					return "Presence status(Online/Offline/Away/Idle) is not logged.";
				}
				else
				{
					return "Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.";
				}
			}
			else if (feature.Equals("socialnetwork"))
			{
				if (!enabled)
				{
					return "Knowledge of connections or social network is not tracked. ";
				}
				else
				{
					return "Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.";
				}
			}
			else if (feature.Equals("proxyd-socks4"))
			{
				if (!enabled)
				{
					return "Proxy connections are rejected.";
				}
				else
				{
					return "IM applications can integrate with networkTwister SOCKS4 Proxy.";
				}
			}
			else if (feature.Equals("ftpserver"))
			{
				if (!enabled)
				{
					return "Access from your ftp client to server is audited and secured.";
				}
				else
				{
					return "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.";
				}
			}
			else if (feature.Equals("contentpolicy"))
			{
				if (!enabled)
				{
					return "Users cannot alter the security or message archive policy.";
				}
				else
				{
					return "Users can alter security and message archive policy for a conversation by sending 'special' messages.";
				}
			}
			else if (feature.Equals("contentnotif"))
			{
				if (!enabled)
				{
					return "Content based notification is disabled.";
				}
				else
				{
					return "Notify if users are exchanging messages with specified keywords.";
				}
			}
			else if (feature.Equals("contentblock"))
			{
				if (!enabled)
				{
					return "Do not block messages based on their content.";
				}
				else
				{
					return "Block messages containing objectionable phrase.";
				}
			}
			else if (feature.Equals("filetransfer"))
			{
				if (!enabled)
				{
					return "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.";
				}
				else
				{
					return "File Transfer is allowed, except if participant is in the <i>Never</i> allow list";
				}
			}
			else if (feature.Equals("filetransferaudit"))
			{
				if (!enabled)
				{
					return "File Transfer auditing is disabled";
				}
				else
				{
					return "File Transfer Auditing is enabled";
				}
			}
			else if (feature.Equals("cam"))
			{
				if (!enabled)
				{
					return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.";
				}
				else
				{
					return "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.";
				}
			}
			else if (feature.Equals("audio"))
			{
				if (!enabled)
				{
					return "Voice Chat will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";
				}
				else
				{
					return "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.";
				}
			}
			else if (feature.Equals("game"))
			{
				if (!enabled)
				{
					return "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.";
				}
				else
				{
					return "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.";
				}
			}
			else if (feature.Equals("notifsender"))
			{
				if (!enabled)
				{
					return "Users will not be notified if IM Conversations are archived or logged";
				}
				else
				{
					return "Users will be notified if IM conversations are either archived or logged";
				}
			}
			else if (feature.Equals("notifrecipient"))
			{
				if (!enabled)
				{
					return "Contacts will not be notified if IM conversation is unsecure";
				}
				else
				{
					return "Contacts will be notified if IM conversation is unsecure";
				}
			}
			else if (feature.Equals("periodicreport"))
			{
				if (!enabled)
				{
					return "Do not send report of Instant messages";
				}
				else
				{
					return "Generate email report with Instant messages exchanged";
				}
			}
			else if (feature.Equals("loginaccts"))
			{
				if (!enabled)
				{
					return "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.";
				}
				else
				{
					return "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive";
				}
			}
			else if (feature.Equals("localiplock"))
			{
				if (!enabled)
				{
					return "IM Sessions from external machines are accepted and managed.";
				}
				else
				{
					return "IM sessions from only local machine are accepted and managed";
				}
			}
			else if (feature.Equals("proxy"))
			{
				if (!enabled)
				{
					return "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.";
				}
				else
				{
					return "All IM communication goes through networkTwister. This allows administrators to apply IM policies";
				}
			}
			else if (feature.Equals("upstreamproxy"))
			{
				if (!enabled)
				{
					return "Direct internet connection. No need to go through proxy server.";
				}
				else
				{
					return "Outgoing connections go through proxy server.";
				}
			}
			else if (feature.Equals("suffixpeer"))
			{
				if (!enabled)
				{
					return "Contact name does not show security status";
				}
				else
				{
					return "Contact name has suffix '(security)' if messages are exchanged securely";
				}
			}
			else if (feature.Equals("security"))
			{
				if (!enabled)
				{
					return "Messsages are sent securely only if recipient can recieve secure messages";
				}
				else
				{
					return "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent";
				}
			}
			else
			{
				// Reached for any key without a branch above, mirroring the fallbacks in toggleBtn
				// and featureDesc.
				return "unknown-"+feature;
			}
		}
	}
}
