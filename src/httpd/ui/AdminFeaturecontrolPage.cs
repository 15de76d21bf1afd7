/*
 * Builds the admin page that controls file transfer. It reads each feature's enabled flag from a
 * DBFeatureConfig and passes the feature key to three lookup methods, which give the heading, the
 * status sentence and the toggle-button label. It then emits a toggle link to /conflogstatus that
 * carries the inverted flag. The file-transfer section also renders a banned-extensions form
 * posting to /setproperty, a participant rule form posting to /confaddloglist, and the Always and
 * Never participant lists with Remove links to /confremoveloglist. All output is appended to the
 * caller's StringBuilder, in page order.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.httpd;
using dorsalin.proxy;
using dorsalin.proxy.archive;
using dorsalin.util;
namespace dorsalin.httpd.ui
{
	public class AdminFeaturecontrolPage:BasePage
	{


		/// <summary>
		/// Writes sections into buf in this order: the audit toggle, the file-transfer toggle, the
		/// banned-types form, the rule form, then the two participant lists. Every enabled state is
		/// read from its config object during this call, so the page always shows the current state
		/// rather than a cached one.
		/// </summary>
		public override void processRequest(IMArchiveDB db,String uri,String request,String user,Hashtable param,StringBuilder buf)
		{
			db.getDB().setLocalEncoding(true);

			ConfigurationMap pmap = new ConfigurationMap(param);

			// Each registry entry is fetched by string key and cast to DBFeatureConfig; the cast
			// throws InvalidCastException if a different type is registered under that key. The
			// entry under "filetransfer-config" is dereferenced below, so it must be present.
			DBFeatureConfig log = (DBFeatureConfig) ComponentRegistry.get("log-config");
			DBFeatureConfig ftdconf = (DBFeatureConfig) ComponentRegistry.get("filetransfer-config");
			// The config used for the auditing section comes from cFTAuditConf, not from the
			// registry.
			DBFeatureConfig ftconf = cFTAuditConf();

			DBFeatureConfig loginaccts = cLoginAcctsConf();

			DBFeatureConfig game = (DBFeatureConfig) ComponentRegistry.get("game-config");
			DBFeatureConfig audio = (DBFeatureConfig) ComponentRegistry.get("audio-config");
			DBFeatureConfig cam = (DBFeatureConfig) ComponentRegistry.get("cam-config");
			DBFeatureConfig notifsender = (DBFeatureConfig) ComponentRegistry.get("notifsender-config");
			DBFeatureConfig notifrecipient = (DBFeatureConfig) ComponentRegistry.get("notifrecipient-config");

			DBFeatureConfig suffixpeer = (DBFeatureConfig) ComponentRegistry.get("suffixpeer-config");
			DBFeatureConfig security = (DBFeatureConfig) ComponentRegistry.get("security-config");
			DBFeatureConfig permission = (DBFeatureConfig) ComponentRegistry.get("permission-config");
			DBFeatureConfig contentpolicy = (DBFeatureConfig) ComponentRegistry.get("contentpolicy-config");
			DBFeatureConfig contentnotif = (DBFeatureConfig) ComponentRegistry.get("contentnotif-config");
			DBFeatureConfig periodicreport = (DBFeatureConfig) ComponentRegistry.get("periodicreport-config");

			DBFeatureConfig presence = (DBFeatureConfig) ComponentRegistry.get("presence-config");
			DBFeatureConfig socialnetwork = (DBFeatureConfig) ComponentRegistry.get("socialnetwork-config");

			DBFeatureConfig ftpserver = (DBFeatureConfig) ComponentRegistry.get("ftpserver-config");

			// tpl is URL-encoded once here because it is concatenated into query strings. For
			// example, "a b&c" becomes "a+b%26c", so the & cannot start a new parameter. htmlbtn
			// later attribute-encodes the whole link, which is a separate HTML layer.
			String tpl = HttpUtility.UrlEncode(pmap.get("tpl").getString());

			// config and the log* locals are shared by both toggle sections. The audit section
			// must be appended before they are reassigned for file transfer, or both sections
			// would show the second feature's values.
			DBFeatureConfig config;

			config = ftconf;
			bool logEnabled = config.isEnabled();
			string logEnabledStr = (logEnabled ? "Enabled":"Disabled");
			string logfeat = "filetransferaudit";
			// The key passed to featureDesc, statusMsgDesc and toggleBtn must match one of their
			// branches exactly, using a case-sensitive Equals, or each returns "unknown-" followed
			// by the key.
			string logdesc = featureDesc(logfeat);
			string logstatusmsg = statusMsgDesc(logfeat,logEnabled);
			string logtogglebtn = toggleBtn(logfeat,logEnabled);

			buf.Append("<font size=\"-2\">(MSN only)</font>");
			buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
			// The named anchor lets other pages link straight to this section with a fragment such
			// as #filetransferaudit.
			buf.Append("<tr><td colspan=2><a name=\""+TypeConv.toString(logfeat)+"\"/><font class=\"subheading\">"+TypeConv.toString(logdesc)+"&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>"+TypeConv.toString(logEnabledStr)+"</b></td></tr>");
			// The status sentence can contain <i> markup, so it is appended without encoding.
			buf.Append("<tr><td colspan=2>"+TypeConv.toString(logstatusmsg)+"</td></tr>");
			buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
			// Concatenating a bool uses bool.ToString, so an enabled feature gives
			// "/conflogstatus?status=False&feature=filetransferaudit&tpl=...". The link always
			// requests the opposite of the current state.
			buf.Append(TypeConv.toString(htmlbtn(logtogglebtn, 
				"/conflogstatus?status="+!logEnabled + "&feature="+logfeat+ "&tpl="+tpl)));
			buf.Append("</td></tr>");
			buf.Append("</table>");

			buf.Append("<br>");

			// From here the same locals describe the file-transfer feature, whose config also
			// holds the Always and Never participant lists.
			config = ftdconf;
			logEnabled = config.isEnabled();
			logEnabledStr = (logEnabled ? "Enabled":"Disabled");
			logfeat = "filetransfer";
			logdesc = featureDesc(logfeat);
			logstatusmsg = statusMsgDesc(logfeat,logEnabled);
			logtogglebtn = toggleBtn(logfeat,logEnabled);

			// lists[0] is rendered under the "Always" heading and lists[1] under "Never", matching
			// the order of sheading. The loop below reads both indexes, so the array must have at
			// least two elements.
			ArrayList[] lists = config.getAlwaysAndNeverList();
			String[] sheading = {"Always","Never"};
			// The same property name is used to read the current value and is sent as the hidden
			// "name" field, so the form writes back to the property it displays.
			String pname = "bannedFileEx";
			MsgArchive catcher = LookupCapability.cArchive();
			String pvalue = catcher.getProperty(pname);
			// A property that has never been set is shown as an empty input rather than the text
			// "null".
			if(pvalue == null)pvalue="";

			buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
			buf.Append("<tr><td colspan=2><a name=\""+TypeConv.toString(logfeat)+"\"/><font class=\"subheading\">"+TypeConv.toString(logdesc)+"&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>"+TypeConv.toString(logEnabledStr)+"</b></td></tr>");
			buf.Append("<tr><td colspan=2>"+TypeConv.toString(logstatusmsg)+"</td></tr>");
			buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
			buf.Append(TypeConv.toString(htmlbtn(logtogglebtn, 
				"/conflogstatus?status="+!logEnabled + "&feature="+logfeat+ "&tpl="+tpl)));
			buf.Append("</td></tr>");
			buf.Append("</table>");

			buf.Append("<br>");
			buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
			buf.Append("<form action=\"/setproperty\">");
			// The hidden fields send tolower=true and a fixed tpl of admin_featurecontrol, not the
			// tpl received by this request.
			buf.Append("<input type=\"hidden\" name=\"tolower\" value=\"true\">");
			buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_featurecontrol\">");
			buf.Append("<input type=\"hidden\" name=\"name\" value=\""+TypeConv.toString(pname)+"\">");

			buf.Append("<tr><td><font class=\"subheading\">Banned file types</font></td></tr>");
			buf.Append("<tr><td>Files with specific extensions can never be transferred. Please specify space separated list of extension.</td></tr>");
			// The stored extension list is attribute-encoded so quotes in it cannot break out of
			// the value attribute.
			buf.Append("<tr><td>Banned file types&nbsp;:&nbsp;<input size=40 type=\"text\" name=\"value\" value=\""+HttpUtility.HtmlAttributeEncode(TypeConv.toString(pvalue ))+"\"></td></tr>");
			buf.Append("<tr><td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Submit\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>");

			buf.Append("</form>");
			buf.Append("</table>");

			buf.Append("<br>");

			buf.Append("<form action=\"/confaddloglist\" name=\"memberform\">");
			// The hidden feature field names the list that receives the new rule; here it is
			// always filetransfer.
			buf.Append("<input type=\"hidden\" name=\"feature\" value=\""
				+TypeConv.toString(logfeat)+"\">");
			buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_featurecontrol\">");
			buf.Append("<font class=\"subheading\">Rules to Control&nbsp;"+TypeConv.toString(logdesc)+"</font>");
			buf.Append("<br>");
			buf.Append("&nbsp;Specify participant that enables or disables file transfer.");
			buf.Append("<table cellpadding=\"1\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">");
			//draw participant selector
			call(db,"participantselect",request,user,param,buf); 
			buf.Append("<tr><td>Action&nbsp;</td><td>:</td>");
			buf.Append("<td>");
			// By the option labels, "true" means always allow file transfer with the selected
			// participant and "false" means never allow it.
			buf.Append("<select name=\"always\">");
			buf.Append("<option value=\"true\">Always allow File Transfer with this participant&nbsp;&nbsp;</option>");
			buf.Append("<option value=\"false\">Never allow File Transfer with this participant&nbsp;&nbsp;</option>");
			buf.Append("</select>");
			buf.Append("</td>");
			buf.Append("</tr>");
			buf.Append("<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Submit\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>");
			buf.Append("</table>");
			buf.Append("</form>");
			//Always & never list
			for(int j=0; j<2; j++)
			{
				buf.Append("<br>");
				// The anchor names are built from the heading text, giving "AlwaysogList" for j=0
				// and "NeverogList" for j=1.
				buf.Append("<a name=\""+TypeConv.toString(sheading[j])+"ogList\"/>\n");
				buf.Append("<font class=\"subheading\">File Transfers with these participants are &nbsp;\n");
				buf.Append( TypeConv.toString(sheading[j]) +"&nbsp;allowed</font>");


				buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" width=\"60%\">");
				buf.Append("<tr bgcolor=\"#eeeeee\">");	 
				buf.Append("<td width=\"10%\"><b>IM</b></td><td><b>Participant</b></td><td><b>Action</b></td>");
				buf.Append("</tr>");
				// An empty list still renders its table header with no rows. Each element is cast
				// to AccountID, and any other type throws InvalidCastException.
				for(int exi = 0; exi<lists[j].Count; ++exi)
				{
					AccountID acct = (AccountID)lists[j][exi];
					buf.Append("<tr>");
					// The protocol value is used directly as an image file name under /webui, for
					// example "/webui/<protocol>.gif".
					buf.Append("<td><img src=\"/webui/"+TypeConv.toString(acct.getProtocol())+".gif\" border=\"0\"></td>");
					// The ID or friendly name comes from stored data, so it is HTML-encoded before
					// it goes into the cell.
					buf.Append("<td>"+HttpUtility.HtmlEncode(TypeConv.toString(catcher.getIDOrFriendlyName(acct)))+"</td>");
					// The userid is URL-encoded for the query string, while the protocol and
					// feature are inserted as they are. htmlbtn then attribute-encodes the whole
					// href, turning each & into &amp;, which the browser decodes back to & before
					// following the link.
					buf.Append("<td>"+TypeConv.toString(htmlbtn("Remove", "/confremoveloglist?protocol="+acct.getProtocol()+"&name="+HttpUtility.UrlEncode(TypeConv.toString(acct.getUserid()))+"&feature=filetransfer&tpl=admin_featurecontrol"))+"</td>");
					buf.Append("</tr>");
				}
				buf.Append("</table>");
			}
		}

		/// <summary>
		/// Builds a four-cell table: left cap image, a filled middle holding the link, right cap
		/// image and a spacer. The link is attribute-encoded, but text is inserted raw, so callers
		/// must pass markup-safe labels such as the toggleBtn strings or "Remove".
		/// </summary>
		private String htmlbtn(String text, String link)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			sb.Append("<tr>");
			sb.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			sb.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;"+"<a href=\""+HttpUtility.HtmlAttributeEncode(link)+"\" class=\"button_link\">"+text+"</a>"+"&#160;</td>");
			sb.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			sb.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			sb.Append("</tr>");
			sb.Append("</table>");

			return sb.ToString();
		}
		/// <summary>
		/// Has the same layout as htmlbtn, but the anchor's onClick returns confirmRemove(). When
		/// that call returns false, the browser cancels the navigation.
		/// </summary>
		private String removebtn(String text, String link)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			sb.Append("<tr>");
			sb.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			sb.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;"+"<a href=\""+HttpUtility.HtmlAttributeEncode(link)+"\" class=\"button_link\" onClick=\"return confirmRemove()\">"+text+"</a>"+"&#160;</td>");
			sb.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			sb.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			sb.Append("</tr>");
			sb.Append("</table>");

			return sb.ToString();
		}

		/// <summary>
		/// Returns the label for the action the button performs, which is the opposite of the
		/// current state. For example, ("filetransfer", true) gives "Disable File Transfer". The
		/// three lookup methods recognise the same set of keys, and a null feature throws
		/// NullReferenceException on Equals.
		/// </summary>
		private String toggleBtn(String feature, bool enabled)
		{
			if(feature.Equals("log"))
			{
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("alwayscountmsgs"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("indexer"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("txtreplace"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("ipacl"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("aliashostname"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("adminacctacl"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("permission"))
			{ 
				// The permission feature appends "IM" to the generic labels.
				if(!enabled)return "Enable IM";
				else return "Disable IM";
			}
			else if(feature.Equals("msnallow"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("aimallow"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("yimallow"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("contentpolicy"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("contentnotif"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("contentblock"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("filetransfer"))
			{ 
				// These labels name the file-transfer action itself instead of the generic
				// Enable/Disable.
				if(!enabled)return "Allow File Transfer";
				else return "Disable File Transfer";
			}
			else if(feature.Equals("filetransferaudit"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("presence"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("socialnetwork"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("proxyd-socks4"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("ftpserver"))
			{ 
				// For ftpserver the labels name the side being protected rather than on or off.
				// Disabled offers "Protect server access" and enabled offers "Protect client
				// access".
				if(!enabled)return "Protect server access";
				else return "Protect client access";
			}
			else if(feature.Equals("cam"))
			{ 
				if(!enabled)return "Enable Web Cam";
				else return "Disable Web Cam";
			}
			else if(feature.Equals("audio"))
			{ 
				if(!enabled)return "Enable Voice Chat";
				else return "Disable Voice Chat";
			}
			else if(feature.Equals("game"))
			{ 
				if(!enabled)return "Enable Games";
				else return "Disable Games";
			}
			else if(feature.Equals("notifsender"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("notifrecipient"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("periodicreport"))
			{ 
				if(!enabled)return "Enable email report";
				else return "Disable email report";
			}
			else if(feature.Equals("loginaccts"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("localiplock"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("proxy"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("upstreamproxy"))
			{ 
				// The labels name the connection mode to switch to. When disabled the button reads
				// "Proxy Server", and when enabled it reads "Direct Connection".
				if(!enabled)return "Proxy Server";
				else return "Direct Connection";
			}
			else if(feature.Equals("suffixpeer"))
			{ 
				if(!enabled)return "Enable";
				else return "Disable";
			}
			else if(feature.Equals("security"))
			{
				// Disabled offers "Always Secure", and enabled offers the conditional mode
				// described in the status text.
				if(!enabled)return "Always Secure";
				else return "Secure if recipient IM client accepts secured message";
			}
			// Any unrecognised key falls through to this marker, so a misspelled key shows on the
			// page as "unknown-<key>" instead of throwing.
			return "unknown-"+feature;
		}
		/// <summary>
		/// Returns the section heading for a key, which does not depend on the enabled state. The
		/// results are literals written into HTML without encoding, so any new entry must already
		/// be valid markup.
		/// </summary>
		private String featureDesc(String feature)
		{
			if(feature.Equals("log"))
			{
				return "Message archive";
			}
			else if(feature.Equals("adminacctacl"))
			{ 
				return "Access permissions for login account";
			}
			else if(feature.Equals("alwayscountmsgs"))
			{ 
				return "Always count exchanged messages";
			}
			else if(feature.Equals("indexer"))
			{ 
				return "Index each message and make it searchable";
			}
			else if(feature.Equals("txtreplace"))
			{ 
				return "Scan for and replace words in outgoing messages";
			}
			else if(feature.Equals("ipacl"))
			{ 
				return "Allow connections only from a controlled list of IP addresses";
			}
			else if(feature.Equals("aliashostname"))
			{ 
				return "Reports show internal user's machine name";
			}
			else if(feature.Equals("permission"))
			{ 
				return "IM Conversations";
			}
			else if(feature.Equals("msnallow"))
			{ 
				return "MSN IM Conversations";
			}
			else if(feature.Equals("aimallow"))
			{ 
				return "AOL and ICQ IM Conversations";
			}
			else if(feature.Equals("yimallow"))
			{ 
				return "Yahoo IM Conversations";
			}
			else if(feature.Equals("presence"))
			{ 
				return "Presence status logging";
			}
			else if(feature.Equals("socialnetwork"))
			{ 
				return "Social network or Connections tracking";
			}
			else if(feature.Equals("proxyd-socks4"))
			{ 
				return "Accept Socks4 Proxy connections";
			}
			else if(feature.Equals("ftpserver"))
			{ 
				// The ftpserver heading is the single word "Protect". The toggle label supplies
				// which side is protected.
				return "Protect";
			}
			else if(feature.Equals("contentpolicy"))
			{ 
				return "User configurable security and message archiving";
			}
			else if(feature.Equals("contentnotif"))
			{ 
				return "Notification based on message content";
			}
			else if(feature.Equals("contentblock"))
			{ 
				return "Inspect and block message with objectionable content";
			}
			else if(feature.Equals("filetransfer"))
			{ 
				// This heading is used twice: in the file-transfer toggle section and in the
				// "Rules to Control" heading of the participant form.
				return "File Transfer";
			}
			else if(feature.Equals("filetransferaudit"))
			{ 
				return "File Transfer Auditing";
			}
			else if(feature.Equals("cam"))
			{ 
				return "Web Cam";
			}
			else if(feature.Equals("audio"))
			{ 
				return "Voice Chat";
			}
			else if(feature.Equals("game"))
			{ 
				return "Games";
			}
			else if(feature.Equals("notifsender"))
			{ 
				return "Notify logged in users about IM Session capability";
			}
			else if(feature.Equals("notifrecipient"))
			{ 
				return "Notify external contacts about unsecure IM Session";
			}
			else if(feature.Equals("suffixpeer"))
			{ 
				return "Contact name shows security status";
			}
			else if(feature.Equals("security"))
			{ 
				return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
			}
			else if(feature.Equals("periodicreport"))
			{ 
				return "Send email report of Instant messages exchanged";
			}
			else if(feature.Equals("loginaccts"))
			{ 
				return "Additional login accounts";
			}
			else if(feature.Equals("localiplock"))
			{ 
				return "Accept and manage IM from local machine only";
			}
			else if(feature.Equals("proxy"))
			{ 
				return "Inline service to secure and manage messaging";
			}
			else if(feature.Equals("upstreamproxy"))
			{ 
				return "Proxy server or direct internet conenction";
			}
			// Unknown keys return the same "unknown-" marker as the other two lookups.
			return "unknown-"+feature;
		} 

		/// <summary>
		/// Returns a sentence describing how the system behaves in the given state. Several
		/// sentences contain &lt;i&gt; markup, which is why callers append them unencoded.
		/// </summary>
		private String statusMsgDesc(String feature, bool enabled)
		{
			if(feature.Equals("log"))
			{
				// List-based features follow one pattern. The disabled text names the Always list
				// as the exception, and the enabled text names the Never list. These are the two
				// tables this page renders for file transfer.
				if(!enabled)return "IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";
				else return "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.";
			}
			else if(feature.Equals("adminacctacl"))
			{
				if(!enabled)return "Login account cannot access any IM conversation, except those in the <i>Always</i> visible list";
				else return "Login account can access all IM conversations, except those in the <i>Never</i> visible list";
			}
			else if(feature.Equals("alwayscountmsgs"))
			{
				if(!enabled)return "Count of messages in a conversation increases only if messages are archived.";
				else return "Count of messages exchanged in a conversation increases even if messages are not archived.";
			}
			else if(feature.Equals("indexer"))
			{
				if(!enabled)return "IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.";
				else return "Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted";
			}
			else if(feature.Equals("txtreplace"))
			{
				if(!enabled)return "Word replacement rules do not apply for outgoing messages.";
				else return "Each outgoing IM is scanned for specific words and text is replaced on match.";
			}
			else if(feature.Equals("ipacl"))
			{
				if(!enabled)return "Incoming connections are allowed from all IP addresses.";
				else return "Incoming connections are only allowed from specific IP addresses.";
			}
			else if(feature.Equals("aliashostname"))
			{
				if(!enabled)return "Reports do not have source machine information.";
				else return "Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.";
			}
			else if(feature.Equals("permission"))
			{
				if(!enabled)return "IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				else return "All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
			}
			else if(feature.Equals("msnallow"))
			{
				if(!enabled)return "MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				else return "All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
			}
			else if(feature.Equals("aimallow"))
			{
				if(!enabled)return "AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				else return "All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
			}
			else if(feature.Equals("yimallow"))
			{
				if(!enabled)return "Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				else return "All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
			}
			else if(feature.Equals("presence"))
			{
				if(!enabled)return "Presence status(Online/Offline/Away/Idle) is not logged.";
				else return "Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.";
			}
			else if(feature.Equals("socialnetwork"))
			{
				if(!enabled)return "Knowledge of connections or social network is not tracked. ";
				else return "Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.";
			}
			else if(feature.Equals("proxyd-socks4"))
			{
				if(!enabled)return "Proxy connections are rejected.";
				else return "IM applications can integrate with networkTwister SOCKS4 Proxy.";
			}
			else if(feature.Equals("ftpserver"))
			{
				// The disabled and enabled texts here describe server-side versus client-side
				// protection, matching the ftpserver toggle labels rather than an on/off pair.
				if(!enabled)return "Access from your ftp client to server is audited and secured.";
				else return "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.";
			}
			else if(feature.Equals("contentpolicy"))
			{
				if(!enabled)return "Users cannot alter the security or message archive policy.";
				else return "Users can alter security and message archive policy for a conversation by sending 'special' messages.";
			}
			else if(feature.Equals("contentnotif"))
			{
				if(!enabled)return "Content based notification is disabled.";
				else return "Notify if users are exchanging messages with specified keywords.";
			}
			else if(feature.Equals("contentblock"))
			{
				if(!enabled)return "Do not block messages based on their content.";
				else return "Block messages containing objectionable phrase.";
			}
			else if(feature.Equals("filetransfer"))
			{
				// These texts match the two lists rendered below. When disabled, only Always-list
				// participants may transfer files; when enabled, everyone may except Never-list
				// participants.
				if(!enabled)return "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.";
				else return "File Transfer is allowed, except if participant is in the <i>Never</i> allow list";
			}
			else if(feature.Equals("filetransferaudit"))
			{
				if(!enabled)return "File Transfer auditing is disabled";
				else return "File Transfer Auditing is enabled";
			}
			else if(feature.Equals("cam"))
			{
				if(!enabled)return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.";
				else return "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.";
			}
			else if(feature.Equals("audio"))
			{
				if(!enabled)return "Voice Chat will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";
				else return "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.";
			}
			else if(feature.Equals("game"))
			{
				if(!enabled)return "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.";
				else return "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.";
			}
			else if(feature.Equals("notifsender"))
			{
				if(!enabled)return "Users will not be notified if IM Conversations are archived or logged";
				else return "Users will be notified if IM conversations are either archived or logged";
			}
			else if(feature.Equals("notifrecipient"))
			{
				if(!enabled)return "Contacts will not be notified if IM conversation is unsecure";
				else return "Contacts will be notified if IM conversation is unsecure";
			}
			else if(feature.Equals("periodicreport"))
			{
				if(!enabled)return "Do not send report of Instant messages";
				else return "Generate email report with Instant messages exchanged";
			}
			else if(feature.Equals("loginaccts"))
			{
				if(!enabled)return "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.";
				else return "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive";
			}
			else if(feature.Equals("localiplock"))
			{
				if(!enabled)return "IM Sessions from external machines are accepted and managed.";
				else return "IM sessions from only local machine are accepted and managed";
			}
			else if(feature.Equals("proxy"))
			{
				if(!enabled)return "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.";
				else return "All IM communication goes through networkTwister. This allows administrators to apply IM policies";
			}
			else if(feature.Equals("upstreamproxy"))
			{
				// Unlike the button, which names the mode to switch to, this text describes the
				// mode currently in effect.
				if(!enabled)return "Direct internet connection. No need to go through proxy server.";
				else return "Outgoing connections go through proxy server.";
			}
			else if(feature.Equals("suffixpeer"))
			{ 
				if(!enabled)return "Contact name does not show security status";
				else return "Contact name has suffix '(security)' if messages are exchanged securely";
			}
			else if(feature.Equals("security"))
			{
				// Both texts describe conditional security. The enabled text adds that a link for
				// fetching messages securely is sent when the recipient cannot accept secured
				// messages.
				if(!enabled)return "Messsages are sent securely only if recipient can recieve secure messages";
				else return "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent";
			}
			// Falls back to the "unknown-" marker for a key with no branch, consistent with
			// featureDesc and toggleBtn.
			return "unknown-"+feature;
		}
	}
}
