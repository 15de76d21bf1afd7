/*
 * Renders an admin settings fragment into the caller's buffer in three parts: a status block with
 * a toggle button for the alias-hostname feature, a table of the stored friendly names for IM
 * accounts with a Remove link on each, and a form that adds a new friendly name through
 * /addfriendlyname. processRequest gets the feature's heading, status sentence and button caption
 * from featureDesc, statusMsgDesc and toggleBtn, which are all keyed by the same feature string.
 * Each link is wrapped in the image-framed button that htmlbtn builds. The three lookup methods
 * know many more feature keys than this page passes, and each returns "unknown-" plus the key for
 * a key it lacks.
 */
using System;
using System.Text;
using System.Collections;
using System.Net;
using dorsalin.util;
using dorsalin.db;
using dorsalin.framework;

namespace dorsalin.httpd.ui{

	/// <summary>
	/// Page handler whose processRequest writes HTML into the supplied StringBuilder rather than
	/// returning it, so output from earlier steps already in the buffer is kept and this fragment
	/// follows it.
	/// </summary>
	public class AdminUserdirPage : BasePage {
		public override void processRequest(IMArchiveDB db, String uri, String request, String user, 
											Hashtable param, StringBuilder buf) {
			// Switches the underlying database to local encoding before any rows are read, so the
			// friendly names fetched below are decoded that way.
			db.getDB().setLocalEncoding(true);
			// Wraps the raw request parameters so single values such as tpl can be read by name.
			ConfigurationMap ncmap = new ConfigurationMap(param);
			// Each registry result is cast to DBFeatureConfig; a registered object of another type
			// makes the cast throw InvalidCastException, and a null result passes through the cast
			// as null.
			DBFeatureConfig logConf = (DBFeatureConfig)ComponentRegistry.get("log-config");
			DBFeatureConfig ftConf = (DBFeatureConfig)ComponentRegistry.get("filetransfer-config");
			cFTAuditConf();
			cLoginAcctsConf();
			DBFeatureConfig gameConf = (DBFeatureConfig)ComponentRegistry.get("game-config");
			DBFeatureConfig audioConf = (DBFeatureConfig)ComponentRegistry.get("audio-config");
			DBFeatureConfig camConf = (DBFeatureConfig)ComponentRegistry.get("cam-config");
			DBFeatureConfig notifSenderConf = (DBFeatureConfig)ComponentRegistry.get("notifsender-config");
			DBFeatureConfig notifRecipientConf = (DBFeatureConfig)ComponentRegistry.get("notifrecipient-config");
			DBFeatureConfig suffixPeerConf = (DBFeatureConfig)ComponentRegistry.get("suffixpeer-config");
			DBFeatureConfig securityConf = (DBFeatureConfig)ComponentRegistry.get("security-config");
			DBFeatureConfig permissionConf = (DBFeatureConfig)ComponentRegistry.get("permission-config");
			DBFeatureConfig contentPolicyConf = (DBFeatureConfig)ComponentRegistry.get("contentpolicy-config");
			DBFeatureConfig contentNotifConf = (DBFeatureConfig)ComponentRegistry.get("contentnotif-config");
			DBFeatureConfig periodicReportConf = (DBFeatureConfig)ComponentRegistry.get("periodicreport-config");
			DBFeatureConfig presenceConf = (DBFeatureConfig)ComponentRegistry.get("presence-config");
			DBFeatureConfig socialNetworkConf = (DBFeatureConfig)ComponentRegistry.get("socialnetwork-config");
			DBFeatureConfig ftpServerConf = (DBFeatureConfig)ComponentRegistry.get("ftpserver-config");
			string tpl = ncmap.get("tpl").getString();

			// Worked case: if the alias-hostname config reports enabled, status is "Enabled",
			// btnText is "Disable" and the link asks for status=False; if it reports disabled,
			// these are "Disabled", "Enable" and status=True.
			DBFeatureConfig aliasConf = cAliasHostnameConf();
			bool enabled = aliasConf.isEnabled();
			string status = enabled ? "Enabled" : "Disabled";
			// This one key drives all three lookups below, so it must match the literal spelling
			// in featureDesc, statusMsgDesc and toggleBtn exactly (Equals is case-sensitive); a
			// mismatch shows "unknown-" text instead of an error.
			string feature = "aliashostname";
			string desc = featureDesc(feature);
			string statusMsg = statusMsgDesc(feature, enabled);
			string btnText = toggleBtn(feature, enabled);
			buf.Append( "<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">" );
			// The feature key also becomes a named anchor, so the page can be opened scrolled to
			// this block with #aliashostname. The heading and status are appended without HTML
			// encoding because they come from the fixed strings below.
			buf.Append( "<tr><td colspan=2><a name=\"" + TypeConv.toString(feature) + "\"/><font class=\"subheading\">" + TypeConv.toString(desc) + "&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>" + TypeConv.toString(status) + "</b></td></tr>" );
			// Not HTML-encoded on purpose: the status sentences contain <i> markup that must
			// render.
			buf.Append( "<tr><td colspan=2>" + TypeConv.toString(statusMsg) + "</td></tr>" );
			buf.Append( "<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>" );
			// Concatenating a bool produces "True" or "False", so the link reads e.g.
			// /conflogstatus?status=False&feature=aliashostname&tpl=... . tpl ?? "" is needed
			// because Uri.EscapeDataString throws ArgumentNullException on null. htmlbtn then
			// HTML-encodes the whole link, turning each & into &amp;, which the browser decodes
			// back when it follows the link.
			buf.Append( TypeConv.toString(htmlbtn(btnText, "/conflogstatus?status=" + (!enabled) + "&feature=" + feature + "&tpl=" + Uri.EscapeDataString(tpl ?? "" ))) );
			buf.Append( "</td></tr>" );
			buf.Append( "</table>" );
			buf.Append( "<br>" );
			buf.Append( "<br>" );
			buf.Append( "<hr>" );
			buf.Append( "<br>" );

			// Fetches all friendly-name records; an empty array yields a table with only its
			// header row.
			DBFriendlyName[] friendlyNames = db.getFriendlyNames();
			DBFriendlyNameComparator comparator = new DBFriendlyNameComparator();
			// The comparator is given the keys name, protocol and userid in that order, each with
			// a true flag, and the chained calls show add returns an object that accepts further
			// keys. Array.Sort is not a stable sort, so records that compare equal on every key
			// may appear in any order.
			comparator.add("name", true).add("protocol", true).add("userid", true);
			Array.Sort(friendlyNames, comparator);
			buf.Append( "<font class=\"subheading\">User friendly name for IM accounts</font><br><br>" );
			buf.Append( "<table border=\"1\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\" bordercolor=\"lightgrey\">" );
			buf.Append( "<tr bgcolor=\"#eeeeee\"><td><b>Protocol</b></td><td><b>IM Account</b></td><td><b>Friendly name</b></td><td><b>Action</b></td></tr>" );
			// One table row per record: protocol icon, account, friendly name and a Remove button.
			for(int i = 0; i < friendlyNames.Length; i++ ) {
				DBFriendlyName fname = friendlyNames[i];
				buf.Append( "<tr>" );
				// The protocol string is used as the icon file name, e.g. protocol "aim" loads
				// /webui/aim.gif. It is HTML-encoded because it is placed inside an attribute.
				buf.Append( "<td><img src=\"/webui/" + WebUtility.HtmlEncode(TypeConv.toString(fname.getProtocol())) + ".gif\" border=\"0\"></td>" );
				// Account and friendly name come from stored data, so they are HTML-encoded before
				// being placed in the cells.
				buf.Append( "<td>" + WebUtility.HtmlEncode(TypeConv.toString(fname.getUserid())) + "</td>" );
				buf.Append( "<td>" + WebUtility.HtmlEncode(TypeConv.toString(fname.getName())) + "</td>" );
				// The record ID is the only identifier the remove handler receives. It is not
				// URL-escaped here, but htmlbtn HTML-encodes the finished link.
				buf.Append( "<td align=left>" + TypeConv.toString(htmlbtn("Remove", "/rmfriendlyname?id=" + fname.getID())) + "</td>" );
				buf.Append( "</tr>" );
			}
			buf.Append( "</table>" );
			buf.Append( "<br>" );
			buf.Append( "<font class=\"subheading\">Add friendly name for IM account</font>" );
			// The form has no method attribute, so the browser submits it as a GET with the fields
			// protocol, aliasparticipant, participant and participantname.
			buf.Append( "<form action=\"/addfriendlyname\" name=\"memberform\">" );
			buf.Append( "<table>" );
			buf.Append( "<tr><td>IM Protocol&nbsp;</td><td>:</td>" );
			buf.Append( "<td>" );
			// The option values msn, aim and yim are what gets submitted as protocol, and they
			// match the icon names used in the table above.
			buf.Append( "<select onChange=\"onProtocolChange()\" name=\"protocol\">" );
			buf.Append( "<option value=\"msn\">MSN Messenger</option>" );
			buf.Append( "<option value=\"aim\">AOL/ICQ Messenger</option>" );
			buf.Append( "<option value=\"yim\">Yahoo Messenger</option>" );
			buf.Append( "</select>" );
			buf.Append( "</td>" );
			buf.Append( "</tr>" );
			buf.Append( "<tr><td>Candidate Alias&nbsp;</td><td>:</td><td>" );
			// The candidate alias list is written with no options at all; nothing in this method
			// fills it.
			buf.Append( "<select name=\"aliasparticipant\" onChange=\"onCandidateAliasChange()\"></select>" );
			buf.Append( "</td></tr>" );
			buf.Append( "<tr><td>IM Account&nbsp;</td><td>:</td><td><input size=50 type=\"text\" name=\"participant\" value=\"\"></td></td></tr>" );
			buf.Append( "<tr><td>Friendly Name&nbsp;</td><td>:</td><td><input size=50 type=\"text\" name=\"participantname\" value=\"\"></td></td></tr>" );
			buf.Append( "<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"OK\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>" );
			buf.Append( "</table>" );
			buf.Append( "</form>" );
		}
		/// <summary>
		/// Returns a one-row table that draws a button from left cap, tiled centre and right cap
		/// images, plus a blank spacer cell after it. The link is HTML-encoded for the href
		/// attribute, but the caption is inserted raw, so callers must pass caption text that is
		/// already safe as HTML. The image paths start with ./ and so resolve against the current
		/// page URL, unlike the absolute /webui/ icon path in processRequest.
		/// </summary>
		private String htmlbtn(String text, String link) {
			StringBuilder buf = new StringBuilder();
			buf.Append( "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			buf.Append( "<tr>");
			buf.Append( "<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			buf.Append( "<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			buf.Append( "<a href=\"" + WebUtility.HtmlEncode(link) + "\" class=\"button_link\">" + text + "</a>");
			buf.Append( "&#160;</td>");
			buf.Append( "<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			buf.Append( "<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			buf.Append( "</tr>");
			buf.Append( "</table>");
			return buf.ToString();
		}
		/// <summary>
		/// Same markup as htmlbtn, but the anchor also has onClick="return confirmRemove()"; in the
		/// browser a false return value cancels the navigation, so the link is followed only when
		/// that script function returns true.
		/// </summary>
		private String removebtn(String text, String link) {
			StringBuilder buf = new StringBuilder();
			buf.Append( "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			buf.Append( "<tr>");
			buf.Append( "<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			buf.Append( "<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			buf.Append( "<a href=\"" + WebUtility.HtmlEncode(link) + "\" class=\"button_link\" onClick=\"return confirmRemove()\">" + text + "</a>");
			buf.Append( "&#160;</td>");
			buf.Append( "<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			buf.Append( "<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			buf.Append( "</tr>");
			buf.Append( "</table>");
			return buf.ToString();
		}
		/// <summary>
		/// Maps a feature key and its current state to the caption of the button that switches it,
		/// so the caption names the action, not the state. For most keys this is "Disable" when
		/// enabled and "Enable" when disabled; some keys have their own wording, e.g. "ftpserver"
		/// gives "Protect client access" when enabled and "upstreamproxy" gives "Proxy Server" when
		/// disabled. The checks run in order with ordinal, case-sensitive Equals, and a null
		/// feature throws NullReferenceException on the first check.
		/// </summary>
		private String toggleBtn(String feature, bool enabled) {
			if( feature.Equals("log") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("alwayscountmsgs") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("indexer") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("txtreplace") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("ipacl") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("aliashostname") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("adminacctacl") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("permission") ) return enabled ? "Disable IM" : "Enable IM";
			else if( feature.Equals("msnallow") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("aimallow") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("yimallow") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("contentpolicy") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("contentnotif") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("contentblock") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("filetransfer") ) return enabled ? "Disable File Transfer" : "Allow File Transfer";
			else if( feature.Equals("filetransferaudit") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("presence") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("socialnetwork") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("proxyd-socks4") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("ftpserver") ) return enabled ? "Protect client access" : "Protect server access";
			else if( feature.Equals("cam") ) return enabled ? "Disable Web Cam" : "Enable Web Cam";
			else if( feature.Equals("audio") ) return enabled ? "Disable Voice Chat" : "Enable Voice Chat";
			else if( feature.Equals("game") ) return enabled ? "Disable Games" : "Enable Games";
			else if( feature.Equals("notifsender") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("notifrecipient") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("periodicreport") ) return enabled ? "Disable email report" : "Enable email report";
			else if( feature.Equals("loginaccts") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("localiplock") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("proxy") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("upstreamproxy") ) return enabled ? "Direct Connection" : "Proxy Server";
			else if( feature.Equals("suffixpeer") ) return enabled ? "Disable" : "Enable";
			else if( feature.Equals("security") ) return enabled ? "Secure if recipient IM client accepts secured message" : "Always Secure";
			// Any key not matched above falls through to this, e.g. "foo" returns "unknown-foo",
			// so a misspelled key shows up as visible text instead of an exception.
			return "unknown-" + feature;
		}
		/// <summary>
		/// Maps a feature key to the heading shown beside its status, independent of whether it is
		/// enabled. Matching follows the same case-sensitive chain style as toggleBtn.
		/// </summary>
		private String featureDesc(String feature) {
			if( feature.Equals("log") ) return "Message archive";
			else if( feature.Equals("adminacctacl") ) return "Access permissions for login account";
			else if( feature.Equals("alwayscountmsgs") ) return "Always count exchanged messages";
			else if( feature.Equals("indexer") ) return "Index each message and make it searchable";
			else if( feature.Equals("txtreplace") ) return "Scan for and replace words in outgoing messages";
			else if( feature.Equals("ipacl") ) return "Allow connections only from a controlled list of IP addresses";
			else if( feature.Equals("aliashostname") ) return "Reports show internal user's machine name";
			else if( feature.Equals("permission") ) return "IM Conversations";
			else if( feature.Equals("msnallow") ) return "MSN IM Conversations";
			else if( feature.Equals("aimallow") ) return "AOL and ICQ IM Conversations";
			else if( feature.Equals("yimallow") ) return "Yahoo IM Conversations";
			else if( feature.Equals("presence") ) return "Presence status logging";
			else if( feature.Equals("socialnetwork") ) return "Social network or Connections tracking";
			else if( feature.Equals("proxyd-socks4") ) return "Accept Socks4 Proxy connections";
			else if( feature.Equals("ftpserver") ) return "Protect";
			else if( feature.Equals("contentpolicy") ) return "User configurable security and message archiving";
			else if( feature.Equals("contentnotif") ) return "Notification based on message content";
			else if( feature.Equals("contentblock") ) return "Inspect and block message with objectionable content";
			else if( feature.Equals("filetransfer") ) return "File Transfer";
			else if( feature.Equals("filetransferaudit") ) return "File Transfer Auditing";
			else if( feature.Equals("cam") ) return "Web Cam";
			else if( feature.Equals("audio") ) return "Voice Chat";
			else if( feature.Equals("game") ) return "Games";
			else if( feature.Equals("notifsender") ) return "Notify logged in users about IM Session capability";
			else if( feature.Equals("notifrecipient") ) return "Notify external contacts about unsecure IM Session";
			else if( feature.Equals("suffixpeer") ) return "Contact name shows security status";
			else if( feature.Equals("security") ) return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
			else if( feature.Equals("periodicreport") ) return "Send email report of Instant messages exchanged";
			else if( feature.Equals("loginaccts") ) return "Additional login accounts";
			else if( feature.Equals("localiplock") ) return "Accept and manage IM from local machine only";
			else if( feature.Equals("proxy") ) return "Inline service to secure and manage messaging";
			else if( feature.Equals("upstreamproxy") ) return "Proxy server or direct internet conenction";
			// Fallback for any key not listed, with the same "unknown-" prefix as the other two
			// lookups.
			return "unknown-" + feature;
		}
		/// <summary>
		/// Maps a feature key and state to the sentence explaining what that state means. Several
		/// sentences carry inline &lt;i&gt; markup, which is why the caller appends the result
		/// without encoding it.
		/// </summary>
		private String statusMsgDesc(String feature, bool enabled) {
			if( feature.Equals("log") ) {
				// The wording describes two lists that reverse the default: with archiving on, the
				// Never list makes exceptions, and with it off, the Always list does.
				return enabled ? "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List."
					: "IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";
			} else if( feature.Equals("adminacctacl") ) {
				return enabled ? "Login account can access all IM conversations, except those in the <i>Never</i> visible list"
					: "Login account cannot access any IM conversation, except those in the <i>Always<i> visible list";
			} else if( feature.Equals("alwayscountmsgs") ) {
				return enabled ? "Count of messages exchanged in a conversation increases even if messages are not archived."
					: "Count of messages in a conversation increases only if messages are archived.";
			} else if( feature.Equals("indexer") ) {
				return enabled ? "Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted"
					: "IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.";
			} else if( feature.Equals("txtreplace") ) {
				return enabled ? "Each outgoing IM is scanned for specific words and text is replaced on match."
					: "Word replacement rules do not apply for outgoing messages.";
			} else if( feature.Equals("ipacl") ) {
				return enabled ? "Incoming connections are only allowed from specific IP addresses."
					: "Incoming connections are allowed from all IP addresses.";
			} else if( feature.Equals("aliashostname") ) {
				// This is the branch the page above uses for the aliashostname key.
				return enabled ? "Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections."
					: "Reports do not have source machine information.";
			} else if( feature.Equals("permission") ) {
				return enabled ? "All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List."
					: "IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
			} else if( feature.Equals("msnallow") ) {
				return enabled ? "All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List."
					: "MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
			} else if( feature.Equals("aimallow") ) {
				return enabled ? "All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List."
					: "AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
			} else if( feature.Equals("yimallow") ) {
				return enabled ? "All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List."
					: "Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
			} else if( feature.Equals("presence") ) {
				return enabled ? "Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged."
					: "Presence status(Online/Offline/Away/Idle) is not logged.";
			} else if( feature.Equals("socialnetwork") ) {
				return enabled ? "Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged."
					: "Knowledge of connections or social network is not tracked. ";
			} else if( feature.Equals("proxyd-socks4") ) {
				return enabled ? "IM applications can integrate with networkTwister SOCKS4 Proxy."
					: "Proxy connections are rejected.";
			} else if( feature.Equals("ftpserver") ) {
				return enabled ? "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access."
					: "Access from your ftp client to server is audited and secured.";
			} else if( feature.Equals("contentpolicy") ) {
				return enabled ? "Users can alter security and message archive policy for a conversation by sending 'special' messages."
					: "Users cannot alter the security or message archive policy.";
			} else if( feature.Equals("contentnotif") ) {
				return enabled ? "Notify if users are exchanging messages with specified keywords."
					: "Content based notification is disabled.";
			} else if( feature.Equals("contentblock") ) {
				return enabled ? "Block messages containing objectionable phrase."
					: "Do not block messages based on their content.";
			} else if( feature.Equals("filetransfer") ) {
				return enabled ? "File Transfer is allowed, except if participant is in the <i>Never</i> allow list"
					: "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.";
			} else if( feature.Equals("filetransferaudit") ) {
				return enabled ? "File Transfer Auditing is enabled"
					: "File Transfer auditing is disabled";
			} else if( feature.Equals("cam") ) {
				return enabled ? "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List."
					: "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.";
			} else if( feature.Equals("audio") ) {
				return enabled ? "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List."
					: "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";
			} else if( feature.Equals("game") ) {
				return enabled ? "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List."
					: "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.";
			} else if( feature.Equals("notifsender") ) {
				return enabled ? "Users will be notified if IM conversations are either archived or logged"
					: "Users will not be notified if IM Conversations are archived or logged";
			} else if( feature.Equals("notifrecipient") ) {
				return enabled ? "Contacts will be notified if IM conversation is unsecure"
					: "Contacts will not be notified if IM conversation is unsecure";
			} else if( feature.Equals("periodicreport") ) {
				return enabled ? "Generate email report with Instant messages exchanged"
					: "Do not send report of Instant messages";
			} else if( feature.Equals("loginaccts") ) {
				return enabled ? "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive"
					: "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.";
			} else if( feature.Equals("localiplock") ) {
				return enabled ? "IM sessions from only local machine are accepted and managed"
					: "IM Sessions from external machines are accepted and managed.";
			} else if( feature.Equals("proxy") ) {
				return enabled ? "All IM communication goes through networkTwister. This allows administrators to apply IM policies"
					: "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.";
			} else if( feature.Equals("upstreamproxy") ) {
				return enabled ? "Outgoing connections go through proxy server."
					: "Direct internet connection. No need to go through proxy server.";
			} else if( feature.Equals("suffixpeer") ) {
				return enabled ? "Contact name has suffix '(security)' if messages are exchanged securely"
					: "Contact name does not show security status";
			} else if( feature.Equals("security") ) {
				return enabled ? "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent"
					: "Messsages are sent securely only if recipient can recieve secure messages";
			}
			// Reached for any key without a branch, e.g. "foo" gives "unknown-foo".
			return "unknown-" + feature;
		}
	}
}
