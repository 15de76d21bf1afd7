/*
 * Renders the admin page section for the content policy feature, which lets users change the
 * security or archiving policy of a conversation by sending special messages. processRequest reads
 * that feature's enabled flag from its registered configuration. It then calls the three lookup
 * helpers (featureDesc, statusMsgDesc, toggleBtn) with the feature key and writes an HTML status
 * table with a toggle button that links to /conflogstatus. After that it writes a reference table
 * of the special message keywords. The helpers are plain string switches keyed by feature name, so
 * the same page code could describe any feature key they know. htmlbtn and removebtn wrap a link
 * in image-framed button markup.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Configuration.Install;

using dorsalin.db;
using dorsalin.util;
using dorsalin.proxy;
using dorsalin.framework;
using dorsalin.proxy.core;
using dorsalin.proxy.core.filter;

namespace dorsalin.httpd.ui
{
	// Manage Service Policy
	public class AdminControlpolicyPage : BasePage
	{
		/// <summary>
		/// Appends the page fragment to buf and does not return a value. The db, uri, request and
		/// user arguments are used only for the encoding call below. param supplies the tpl value,
		/// which is carried into the toggle link.
		/// </summary>
		public override void processRequest(IMArchiveDB db, string uri, 
			string request, string user, Hashtable param, StringBuilder buf) {
			// Runs first, before any configuration is read or markup is written.
			db.getDB().setLocalEncoding(true);
			// Wraps the raw request parameters so that values can be fetched by name; it is used
			// here only to read tpl.
			ConfigurationMap pmap = new ConfigurationMap(param);

			// Each registry lookup is cast straight to DBFeatureConfig. A registered object of
			// another type makes the cast throw InvalidCastException. A missing entry only fails
			// when the resulting null is dereferenced.
			DBFeatureConfig logconfig = (DBFeatureConfig) ComponentRegistry.get("log-config");

			DBFeatureConfig fileTransferConfig = (DBFeatureConfig) ComponentRegistry.get("filetransfer-config");
			// Called for its effect only; its result, if any, is not kept.
			cFTAuditConf();

			cLoginAcctsConf();

			DBFeatureConfig gameconfig = (DBFeatureConfig) ComponentRegistry.get("game-config");
			DBFeatureConfig audioconfig = (DBFeatureConfig) ComponentRegistry.get("audio-config");
			DBFeatureConfig camconfig = (DBFeatureConfig) ComponentRegistry.get("cam-config");

			DBFeatureConfig notifsenderconfig = (DBFeatureConfig) ComponentRegistry.get("notifsender-config");
			DBFeatureConfig notifrecipconfig = (DBFeatureConfig) ComponentRegistry.get("notifrecipient-config");
			DBFeatureConfig suffixConfig = (DBFeatureConfig) ComponentRegistry.get("suffixpeer-config");
			DBFeatureConfig securityConfig = (DBFeatureConfig) ComponentRegistry.get("security-config");

			DBFeatureConfig permConfig = (DBFeatureConfig) ComponentRegistry.get("permission-config");

			// This is the only configuration whose state feeds the markup below. It must be
			// registered, or cfg.isEnabled() throws NullReferenceException.
			DBFeatureConfig contentPolicyConf = (DBFeatureConfig) ComponentRegistry.get("contentpolicy-config");
			DBFeatureConfig contentNotifConf = (DBFeatureConfig) ComponentRegistry.get("contentnotif-config");

			DBFeatureConfig periodicReportConf = (DBFeatureConfig)
				dorsalin.framework.ComponentRegistry.get("periodicreport-config");

			DBFeatureConfig presenceConf = (DBFeatureConfig)
				dorsalin.framework.ComponentRegistry.get("presence-config");

			DBFeatureConfig connConf = (DBFeatureConfig)
				dorsalin.framework.ComponentRegistry.get("socialnetwork-config");

			DBFeatureConfig ftpServerConfig = (DBFeatureConfig) ComponentRegistry.get("ftpserver-config");

			// tpl is not used to pick output here; it is passed back through the toggle link so
			// the status handler receives it.
			string tpl = pmap.get("tpl").getString();

			// The feature key and its config are bound to local names once, so the table below
			// depends only on cfg and VAR1. Pointing this section at another feature means
			// changing just these two lines, as long as the helpers know the key.
			DBFeatureConfig cfg = contentPolicyConf;
			bool isEnabled = cfg.isEnabled();
			// This is the bold word shown after the heading; the longer sentence comes from
			// statusMsgDesc.
			string statusMsg = (isEnabled) ? "Enabled" : "Disabled";
			// The key must match the string cases in the three helper methods exactly
			// (case-sensitive), or they return "unknown-contentpolicy".
			string VAR1 = "contentpolicy";
			string VAR3 = featureDesc(VAR1);
			string VAR4 = statusMsgDesc(VAR1, isEnabled);
			// The label names the action a click would take. With the feature enabled it reads
			// "Disable", and with it disabled it reads "Enable".
			string VAR7 = toggleBtn(VAR1, isEnabled);
			buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
			// The anchor name equals the feature key, so the section can be reached with
			// #contentpolicy.
			buf.Append("<tr><td colspan=2><a name=\"");
			buf.Append(TypeConv.toString(VAR1));
			buf.Append("\"/><font class=\"subheading\">");
			buf.Append(TypeConv.toString(VAR3));
			buf.Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>");
			// TypeConv.toString is applied to each dynamic value before it is appended; the
			// literal markup around it is appended directly.
			buf.Append(TypeConv.toString(statusMsg));
			buf.Append("</b></td></tr>");
			buf.Append("<tr><td colspan=2>");
			buf.Append(TypeConv.toString(VAR4));
			buf.Append("</td></tr>");
			buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
	 		// The link asks for the opposite of the current state. C# formats bool as
	 		// "True"/"False", so with the feature enabled the query is
	 		// status=False&feature=contentpolicy&tpl=... A null tpl becomes an empty value. Any
	 		// other tpl is percent-encoded with Uri.EscapeDataString, so characters such as & or =
	 		// stay inside the tpl value. For example, a&b is sent as a%26b.
	 		buf.Append(TypeConv.toString(htmlbtn(VAR7,
				"/conflogstatus?status=" + (!isEnabled) + "&feature=" + VAR1 +
					"&tpl=" + (tpl == null ? "" : Uri.EscapeDataString(tpl)))));
			buf.Append("</td></tr>");
			buf.Append("</table>");

			// This second section is written whatever the enabled state is, so the keywords are
			// always listed.
			buf.Append("<br>");
			buf.Append("<font class=\"subheading\">Special messages to alter strict security or logging policy.</font>");
			buf.Append("<br>");
			buf.Append("User should send only these words in a single message to alter policy.");
			buf.Append("<br>");
			// Each row pairs a keyword constant with a fixed description of its effect. There are
			// five rows, covering strict security, best-effort security, no archive, archive and
			// reset.
			buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\">");
			buf.Append("<tr bgcolor=\"#eeeeee\"><td><b>Message</b></td><td><b>Action</b></td></tr>");
			buf.Append("<tr><td nowrap>");
			// The keyword text comes from Constants and is not defined here, so renaming a keyword
			// there changes what this table shows.
			buf.Append(TypeConv.toString(Constants.CP_STRICTSEC));
			buf.Append("</td><td>Security is enforced for current IM Conversation.</td></tr>");
			buf.Append("<tr><td nowrap>");
			buf.Append(TypeConv.toString(Constants.CP_BESTEFFORTSEC));
			buf.Append("</td><td>Messsages are sent securely if peer can recieve secured messages otherwise messages are sent in clear text.</td></tr>");
			buf.Append("<tr><td nowrap>");
			buf.Append(TypeConv.toString(Constants.CP_NOARCHIVE));
			buf.Append("</td><td>Messages are not archived.</td></tr>");
			buf.Append("<tr><td nowrap>");
			buf.Append(TypeConv.toString(Constants.CP_ARCHIVE));
			buf.Append("</td><td>Messages in this conversation are archived.</td></tr>");
			buf.Append("<tr><td nowrap>");
			buf.Append(TypeConv.toString(Constants.CP_RESET));
			buf.Append("</td><td>Security and Logging policies are reset to default policy.</td></tr>");
			buf.Append("</table>");
		}

		/// <summary>
		/// Builds a one-row table that looks like a button: a left cap image, a center cell with a
		/// fill background that holds the link, a right cap image, and a blank spacer cell. text
		/// and link are inserted verbatim into the anchor body and href. Any encoding the link
		/// needs, such as the tpl escaping in processRequest, must already be done by the caller.
		/// </summary>
		private string htmlbtn(string text, string link) {
			StringBuilder sbuf = new StringBuilder();
			sbuf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			sbuf.Append("<tr>");
			sbuf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			sbuf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			// The anchor gets the button_link class; the image paths are relative to the page URL
			// under ./webui/.
			sbuf.Append("<a href=\"" + link + 
				"\" class=\"button_link\">" + text + "</a>");
			sbuf.Append("&#160;</td>");
			sbuf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			sbuf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			sbuf.Append("</tr>");
			sbuf.Append("</table>");
			return sbuf.ToString();
		}

		/// <summary>
		/// Same markup as htmlbtn, with one difference: the anchor has an onClick handler. The
		/// browser follows the link only when the page's confirmRemove script function returns a
		/// truthy value. A false return cancels the navigation.
		/// </summary>
		private string removebtn(string text, string link) {
			StringBuilder sbuf = new StringBuilder();
			sbuf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			sbuf.Append("<tr>");
			sbuf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			sbuf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			sbuf.Append("<a href=\"" + link + 
				"\" class=\"button_link\" onClick=\"return confirmRemove()\">" + text + "</a>");
			sbuf.Append("&#160;</td>");
			sbuf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			sbuf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			sbuf.Append("</tr>");
			sbuf.Append("</table>");
			return sbuf.ToString();
		}

		/// <summary>
		/// Maps a feature key and its current state to the button label, with each key checked by
		/// ordinal, case-sensitive Equals in order. Most keys give "Enable" when disabled and
		/// "Disable" when enabled. Some give feature-specific labels for the state a click would
		/// switch to. For example, ("cam", false) gives "Enable Web Cam". An unlisted key falls
		/// through to "unknown-" plus the key, and a null feature throws when Equals is called on
		/// it.
		/// </summary>
		private string toggleBtn(string feature, bool enabled) {
			if(feature.Equals("log")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}
			
			if(feature.Equals("alwayscountmsgs")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("indexer")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("txtreplace")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("ipacl")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("aliashostname")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("adminacctacl")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			// The label adds "IM" because this key controls whether conversations are allowed at
			// all.
			if(feature.Equals("permission")) {
				if(!enabled) {
					return "Enable IM";
				}
				return "Disable IM";
			}

			if(feature.Equals("msnallow")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("aimallow")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("yimallow")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("contentpolicy")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("contentnotif")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}
			
			if(feature.Equals("contentblock")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			// Here the word "Allow" is used instead of "Enable", which matches the wording of the
			// filetransfer allow lists in statusMsgDesc.
			if(feature.Equals("filetransfer")) {
				if(!enabled) {
					return "Allow File Transfer";
				}
				return "Disable File Transfer";
			}

			if(feature.Equals("filetransferaudit")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("presence")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("socialnetwork")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("proxyd-socks4")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			// These labels name the mode the toggle selects, not on or off. Disabled shows
			// "Protect server access"; enabled shows "Protect client access".
			if(feature.Equals("ftpserver")) {
				if(!enabled) {
					return "Protect server access";
				}
				return "Protect client access";
			}

			if(feature.Equals("cam")) {
				if(!enabled) {
					return "Enable Web Cam";
				}
				return "Disable Web Cam";
			}

			if(feature.Equals("audio")) {
				if(!enabled) {
					return "Enable Voice Chat";
				}
				return "Disable Voice Chat";
			}

			if(feature.Equals("game")) {
				if(!enabled) {
					return "Enable Games";
				}
				return "Disable Games";
			}

			// alerts
			if(feature.Equals("notifsender")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}
			if(feature.Equals("notifrecipient")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("periodicreport")) {
				if(!enabled) {
					return "Enable email report";
				}
				return "Disable email report";
			}

			// external log in accounts
			if(feature.Equals("loginaccts")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("localiplock")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			if(feature.Equals("proxy")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			// The label names the connection mode a click would choose. If the flag is false, the
			// button offers "Proxy Server".
			if(feature.Equals("upstreamproxy")) {
				if(!enabled) {
					return "Proxy Server";
				}
				return "Direct Connection";
			}

			if(feature.Equals("suffixpeer")) {
				if(!enabled) {
					return "Enable";
				}
				return "Disable";
			}

			// Disabled offers "Always Secure", and enabled offers the best-effort mode.
			if(feature.Equals("security")) {
				if(!enabled) {
					return "Always Secure";
				}
				return "Secure if recipient IM client accepts secured message";
			}

			// An unknown key gives a visible "unknown-" label instead of an exception, so a
			// misspelled key shows up in the rendered page.
			return "unknown-" + feature;
		}

		/// <summary>
		/// Returns the heading text for a feature key, which does not depend on the enabled state.
		/// Keys are matched in order with case-sensitive Equals. An unlisted key gives "unknown-"
		/// plus the key, and a null key throws.
		/// </summary>
		private string featureDesc(string feature) {
			if(feature.Equals("log")) {
				return "Message archive";
			}

			if(feature.Equals("adminacctacl")) {
				return "Access permissions for login account";
			}

			if(feature.Equals("alwayscountmsgs")) {
				return "Always count exchanged messages";
			}

			if(feature.Equals("indexer")) {
				return "Index each message and make it searchable";
			}

			if(feature.Equals("txtreplace")) {
				return "Scan for and replace words in outgoing messages";
			}

			if(feature.Equals("ipacl")) {
				return "Allow connections only from a controlled list of IP addresses";
			}

			if(feature.Equals("aliashostname")) {
				return "Reports show internal user's machine name";
			}

			if(feature.Equals("permission")) {
				// This heading is shared by the general permission key; the per-network allow keys
				// that follow have their own headings.
				return "IM Conversations";
			}

			if(feature.Equals("msnallow")) {
				return "MSN IM Conversations";
			}

			if(feature.Equals("aimallow")) {
				return "AOL and ICQ IM Conversations";
			}

			if(feature.Equals("yimallow")) {
				return "Yahoo IM Conversations";
			}

			if(feature.Equals("presence")) {
				return "Presence status logging";
			}

			if(feature.Equals("socialnetwork")) {
				return "Social network or Connections tracking";
			}

			if(feature.Equals("proxyd-socks4")) {
				return "Accept Socks4 Proxy connections";
			}

			if(feature.Equals("ftpserver")) {
				// The heading is just "Protect"; the detail comes from the toggle label and status
				// sentence for the same key.
				return "Protect";
			}

			if(feature.Equals("contentpolicy")) {
				return "User configurable security and message archiving";
			}

			if(feature.Equals("contentnotif")) {
				return "Notification based on message content";
			}
			
			if(feature.Equals("contentblock")) {
				return "Inspect and block message with objectionable content";
			}

			if(feature.Equals("filetransfer")) {
				return "File Transfer";
			}

			if(feature.Equals("filetransferaudit")) {
				return "File Transfer Auditing";
			}

			if(feature.Equals("cam")) {
				return "Web Cam";
			}

			if(feature.Equals("audio")) {
				return "Voice Chat";
			}

			if(feature.Equals("game")) {
				return "Games";
			}

			// alerts
			if(feature.Equals("notifsender")) {
				return "Notify logged in users about IM Session capability";
			}
			if(feature.Equals("notifrecipient")) {
				return "Notify external contacts about unsecure IM Session";
			}
			if(feature.Equals("suffixpeer")) {
				return "Contact name shows security status";
			}
			if(feature.Equals("security")) {
				return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
			}
			if(feature.Equals("periodicreport")) {
				return "Send email report of Instant messages exchanged";
			}

			// extra login accounts
			if(feature.Equals("loginaccts")) {
				return "Additional login accounts";
			}
			
			if(feature.Equals("localiplock")) {
				return "Accept and manage IM from local machine only";
			}

			if(feature.Equals("proxy")) {
				return "Inline service to secure and manage messaging";
			}

			if(feature.Equals("upstreamproxy")) {
				// The returned text is shown to the admin as written.
				return "Proxy server or direct internet conenction";
			}

			return "unknown-" + feature;
		}

		/// <summary>
		/// Returns a one-sentence explanation of what the current state means for a feature key,
		/// using the same case-sensitive order and "unknown-" fallback as the other helpers.
		/// Several results contain inline &lt;i&gt; markup. processRequest appends them through
		/// TypeConv.toString directly into a table cell, so the markup renders as italics and is
		/// not escaped.
		/// </summary>
		private string statusMsgDesc(string feature, bool enabled) {
			if(feature.Equals("log")) {
				if(!enabled) {
					// The allow and archive keys follow one pattern: when disabled, everything is
					// denied except the Always list; when enabled, everything is allowed except
					// the Never list.
					return("IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.");
				} else {
					return("All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.");
				}
			}

			if(feature.Equals("adminacctacl")) {
				if(!enabled) {
					return "Login account cannot access any IM conversation, except those in the <i>Always</i> visible list";
				} else {
					return "Login account can access all IM conversations, except those in the <i>Never</i> visible list";
				}
			}

			if(feature.Equals("alwayscountmsgs")) {
				if(!enabled) {
					return("Count of messages in a conversation increases only if messages are archived.");
				} else {
					return("Count of messages exchanged in a conversation increases even if messages are not archived.");
				}
			}

			if(feature.Equals("indexer")) {
				if(!enabled) {
					// The disabled text mentions a manual Reindex as the way to bring the search
					// index up to date.
					return("IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.");
				} else {
					return("Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted");
				}
			}

			if(feature.Equals("txtreplace")) {
				if(!enabled) {
					return("Word replacement rules do not apply for outgoing messages.");
				} else {
					return("Each outgoing IM is scanned for specific words and text is replaced on match.");
				}
			}

			if(feature.Equals("ipacl")) {
				if(!enabled) {
					return("Incoming connections are allowed from all IP addresses.");
				} else {
					return("Incoming connections are only allowed from specific IP addresses.");
				}
			}

			if(feature.Equals("aliashostname")) {
				if(!enabled) {
					return("Reports do not have source machine information.");
				} else {
					return("Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.");
				}
			}

			if(feature.Equals("permission")) {
				if(!enabled) {
					return("IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
				} else {
					return("All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.");
				}
			}

			if(feature.Equals("msnallow")) {
				if(!enabled) {
					return("MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
				} else {
					return("All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.");
				}
			}

			if(feature.Equals("aimallow")) {
				if(!enabled) {
					return("AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
				} else {
					return("All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.");
				}
			}

			if(feature.Equals("yimallow")) {
				if(!enabled) {
					return("Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
				} else {
					return("All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.");
				}
			}

			if(feature.Equals("presence")) {
				if(!enabled) {
					return("Presence status(Online/Offline/Away/Idle) is not logged.");
				} else {
					return("Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.");
				}
			}

			if(feature.Equals("socialnetwork")) {
				if(!enabled) {
					return("Knowledge of connections or social network is not tracked. ");
				} else {
					return("Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.");
				}
			}

			if(feature.Equals("proxyd-socks4")) {
				if(!enabled) {
					return("Proxy connections are rejected.");
				} else {
					return("IM applications can integrate with networkTwister SOCKS4 Proxy.");
				}
			}

			if(feature.Equals("ftpserver")) {
				if(!enabled) {
					// For this key, both sentences describe an active mode; the flag switches
					// between client-side and server-side protection and never turns auditing off.
					return("Access from your ftp client to server is audited and secured.");
				} else {
					return("Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.");
				}
			}

			if(feature.Equals("contentpolicy")) {
				if(!enabled) {
					return("Users cannot alter the security or message archive policy.");
				} else {
					// This sentence is the one shown by processRequest when the content policy is
					// on. It introduces the keyword table that follows it on the page.
					return("Users can alter security and message archive policy for a conversation by sending 'special' messages.");
				}
			}

			if(feature.Equals("contentnotif")) {
				if(!enabled) {
					return("Content based notification is disabled.");
				} else {
					return("Notify if users are exchanging messages with specified keywords.");
				}
			}
			
			if(feature.Equals("contentblock")) {
				if(!enabled) {
					return("Do not block messages based on their content.");
				} else {
					return("Block messages containing objectionable phrase.");
				}
			}

			if(feature.Equals("filetransfer")) {
				if(!enabled) {
					return("File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.");
				} else {
					return("File Transfer is allowed, except if participant is in the <i>Never</i> allow list");
				}
			}

			if(feature.Equals("filetransferaudit")) {
				if(!enabled) {
					return("File Transfer auditing is disabled");
				} else {
					return("File Transfer Auditing is enabled");
				}
			}
		
			if(feature.Equals("cam")) {
				if(!enabled) {
					return("Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.");
				} else {
					return("Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.");
				}
			}

			if(feature.Equals("audio")) {
				if(!enabled) {
					return("Voice Chat will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.");
				} else {
					return("Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.");
				}
			}

			if(feature.Equals("game")) {
				if(!enabled) {
					return("Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.");
				} else {
					return("Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.");
				}
			}

			// alerts
			if(feature.Equals("notifsender")) {
				if(!enabled) {
					return("Users will not be notified if IM Conversations are archived or logged");
				} else {
					return("Users will be notified if IM conversations are either archived or logged");
				}
			}
			if(feature.Equals("notifrecipient")) {
				if(!enabled) {
					return("Contacts will not be notified if IM conversation is unsecure");
				} else {
					return("Contacts will be notified if IM conversation is unsecure");
				}
			}

			if(feature.Equals("periodicreport")) {
				if(!enabled) {
					return("Do not send report of Instant messages");
				} else {
					return("Generate email report with Instant messages exchanged");
				}
			}

			if(feature.Equals("loginaccts")) {
				if(!enabled) {
					// When disabled, the text states that only the admin user may reach archived
					// messages.
					return("Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.");
				} else {
					return("Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive");
				}
			}
			
			if(feature.Equals("localiplock")) {
				if(!enabled) {
					return("IM Sessions from external machines are accepted and managed.");
				} else {
					return("IM sessions from only local machine are accepted and managed");
				}
			}

			if(feature.Equals("proxy")) {
				if(!enabled) {
					// Disabled still leaves inspection in place; it only removes the ability to
					// control or secure messages.
					return("IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.");
				} else {
					return("All IM communication goes through networkTwister. This allows administrators to apply IM policies");
				}
			}

			if(feature.Equals("upstreamproxy")) {
				if(!enabled) {
					return("Direct internet connection. No need to go through proxy server.");
				} else {
					return("Outgoing connections go through proxy server.");
				}
			}

			if(feature.Equals("suffixpeer")) {
				if(!enabled) {
					return("Contact name does not show security status");
				} else {
					// The '(security)' suffix is shown only for conversations whose messages are
					// exchanged securely.
					return("Contact name has suffix '(security)' if messages are exchanged securely");
				}
			}

			if(feature.Equals("security")) {
				if(!enabled) {
					// Both texts describe secure sending depending on what the recipient can
					// accept. Enabled adds the fallback of sending a link to fetch messages
					// securely.
					return("Messsages are sent securely only if recipient can recieve secure messages");
				} else {
					return("Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent");
				}
			}

			// Reached only when no case above matched the key.
			return "unknown-" + feature;
		}
	}
}
