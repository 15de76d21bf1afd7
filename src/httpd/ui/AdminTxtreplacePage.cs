/*
 * Renders the admin page for the word replacement feature by appending HTML to a caller-supplied
 * StringBuilder in three sections. The first is a status block with a toggle button, the second a
 * bordered table listing every stored replacement rule with a Remove link, and the third a form
 * for adding a rule. The feature's enabled flag picks the bold state word, the status sentence and
 * the toggle label. Each of these is looked up by the tag "txtreplace" in one of three private
 * string tables, which also hold entries for many other feature tags. Links lead to
 * /conflogstatus, /rmtxtreplace and /addtxtreplace, and the page itself only reads configuration
 * and rules.
 */
using System;
using System.Collections;
using System.Security;
using System.Text;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.util;
using dorsalin.proxy;

namespace dorsalin.httpd.ui
{
    public class AdminTxtreplacePage : BasePage
    {
        /// <summary>
        /// Appends to buf rather than returning markup, so anything already in buf stays ahead of
        /// this page's HTML. The order of the appends is the page order: status block, rule table,
        /// add form.
        /// </summary>
        public override void processRequest(IMArchiveDB db, String uri, String request,
            String user, Hashtable param, StringBuilder buf)
        {
            db.getDB().setLocalEncoding(true);

            ConfigurationMap pmap = new ConfigurationMap(param);
            DBFeatureConfig logconf = (DBFeatureConfig)
                ComponentRegistry.get("log-config");
            DBFeatureConfig filetransferconf = (DBFeatureConfig)
                ComponentRegistry.get("filetransfer-config");
            DBFeatureConfig ftpconf = cFTAuditConf();
            DBFeatureConfig loginaccts = cLoginAcctsConf();
            DBFeatureConfig gameconf = (DBFeatureConfig)
                ComponentRegistry.get("game-config");
            DBFeatureConfig audioconf = (DBFeatureConfig)
                ComponentRegistry.get("audio-config");
            DBFeatureConfig camconf = (DBFeatureConfig)
                ComponentRegistry.get("cam-config");
            DBFeatureConfig notifsenderconf = (DBFeatureConfig)
                ComponentRegistry.get("notifsender-config");
            DBFeatureConfig notifrecipientconf = (DBFeatureConfig)
                ComponentRegistry.get("notifrecipient-config");
            DBFeatureConfig suffixpeerconf = (DBFeatureConfig)
                ComponentRegistry.get("suffixpeer-config");
            DBFeatureConfig securityconf = (DBFeatureConfig)
                ComponentRegistry.get("security-config");
            DBFeatureConfig permissionconf = (DBFeatureConfig)
                ComponentRegistry.get("permission-config");
            DBFeatureConfig contentpolicyconf = (DBFeatureConfig)
                ComponentRegistry.get("contentpolicy-config");
            DBFeatureConfig contentnotifconf = (DBFeatureConfig)
                ComponentRegistry.get("contentnotif-config");
            DBFeatureConfig periodicreportconf = (DBFeatureConfig)
                ComponentRegistry.get("periodicreport-config");
            DBFeatureConfig presenceconf = (DBFeatureConfig)
                ComponentRegistry.get("presence-config");
            DBFeatureConfig socialnetworkconf = (DBFeatureConfig)
                ComponentRegistry.get("socialnetwork-config");
            DBFeatureConfig ftpserverconf = (DBFeatureConfig)
                ComponentRegistry.get("ftpserver-config");

            // tpl names the template that rendered this page. It is URL-escaped into the toggle
            // link so /conflogstatus can send the browser back here: "admin_txtreplace" passes
            // through unchanged, while a space would become %20.
            String tpl = pmap.get("tpl").getString();

            // This one enabled flag drives the bold state word, the status sentence, the toggle
            // label and the state that the toggle link requests.
            DBFeatureConfig feature = cTxtReplaceConf();
            bool enabled = feature.isEnabled();
            String enabledstr = enabled ? "Enabled" : "Disabled";

            // The tag is the key into toggleBtn, featureDesc and statusMsgDesc, the feature
            // parameter of the toggle link and the anchor name. If it matched no entry in those
            // tables, the page would show texts such as "unknown-txtreplace".
            String featuretag = "txtreplace";
            // The heading does not depend on the state; for this tag it is "Scan for and replace
            // words in outgoing messages".
            String heading = featureDesc(featuretag);
            String status = statusMsgDesc(featuretag, enabled);
            String toggleBtnlabel = toggleBtn(featuretag, enabled);

            // The rules come from the archive capability, not from the db argument. Each element
            // supplies the matched word, its replacement and the id used by its Remove link.
            RegexPatternValue[] txtreplaceList =
                LookupCapability.cArchive().getTxtReplace();

            // The link asks for the opposite of the current state. With enabled true and tpl
            // "admin_txtreplace", !enabled formats as "False" and the link is
            // /conflogstatus?status=False&feature=txtreplace&tpl=admin_txtreplace, because a bool
            // concatenated into a string prints capitalised.
            String toggleBtnlink = "/conflogstatus?status=" + (!enabled) + 
                "&feature=" + featuretag + "&tpl=" + Uri.EscapeDataString(tpl);

            // Status block: heading plus bold Enabled or Disabled, then the status sentence, then
            // the toggle button. The named anchor lets a URL ending in #txtreplace scroll to this
            // block.
            buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
            buf.Append("<tr><td colspan=2>" + 
                "<a name=\"" + featuretag + "\"/><font class=\"subheading\">" + 
                heading + "&nbsp;</font>" +
                "&nbsp;&nbsp;:&nbsp;&nbsp;" + "<b>" + 
                enabledstr + "</b></td></tr>");
            // The status sentences are fixed strings, and some in statusMsgDesc carry <i> tags, so
            // they are appended without escaping.
            buf.Append("<tr><td colspan=2>" + status + "</td></tr>");
            buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td>");
            buf.Append("<td align=left>" + htmlbtn(toggleBtnlabel, toggleBtnlink) + "</td>");
            buf.Append("</tr>");
            buf.Append("</table>");
            buf.Append("<br>");
            buf.Append("<hr><br>");

            // Rule table: a grey header row, then one row per rule with the word, its replacement
            // and a Remove button.
            buf.Append("<font class=\"subheading\">" + "Word replacement rules</font><br>");
            buf.Append("Following words are replaced in outgoing messages");
            buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\"" +
                " bordercolor=\"lightgrey\">");
            buf.Append("<tr bgcolor=\"#eeeeee\">");
            buf.Append("<td><b>Word</b></td><td><b>Replacement</b></td><td><b>Action</b></td>");
            buf.Append("</tr>");

            // With no stored rules the loop appends nothing, and the table holds only its header
            // row.
            for (int i = 0; i < txtreplaceList.Length; i++)
            {
                RegexPatternValue value = (RegexPatternValue)
                    txtreplaceList[i];

                buf.Append("<tr><td nowrap>");
                // Rule words and replacements are stored data, so both columns go through
                // SecurityElement.Escape, which turns <, >, &, quote and apostrophe into entities.
                // A rule word such as a<b is therefore shown literally instead of opening a tag.
                buf.Append(SecurityElement.Escape(value.getName()));
                buf.Append("</td><td>");
                buf.Append(SecurityElement.Escape(value.getValue()));
                buf.Append("</td>");
                buf.Append("<td align=left>");
                buf.Append(htmlbtn("Remove",
                    "/rmtxtreplace?id="+value.getID()));
                buf.Append("</td>");
                buf.Append("</tr>");
            }
            buf.Append("</table>");
            buf.Append("<br>");
            buf.Append("<font class=\"subheading\">" + "Add new word replacement rule" + "</font>");
            // With no method attribute the form submits as GET, so the new rule's fields arrive as
            // query parameters of /addtxtreplace, and no tpl field is sent.
            buf.Append("<form action=\"/addtxtreplace\">");
            buf.Append("<table>");
            // The input names "name" (the word or phrase to find) and "value" (its replacement)
            // are the parameter names the add request carries, so renaming them changes what the
            // handler receives.
            buf.Append("<tr><td>" + "Word or phrase in message" + "</td><td>&nbsp;&nbsp;</td>" +
                "<td><input type=\"text\" name=\"name\" size=\"20\" value=\"\"></td></tr>");
            buf.Append("<tr><td>" + "Replace with" + "</td><td>&nbsp;&nbsp;</td>" +
                "<td><input type=\"text\" name=\"value\" size=\"40\" value=\"\"></td></tr>");
            buf.Append("<tr><td colspan=3><input type=submit value=\"" + "Add rule" + "\"></td></tr>");
            buf.Append("</table>");
            buf.Append("</form>");
        }

        /// <summary>
        /// Builds a fixed-height image button as a one-row table: a left cap image, a center cell
        /// with the tiled fill background holding the link, a right cap image, then a 5-pixel
        /// spacer cell. The images are addressed relative to the current page under ./webui/.
        /// </summary>
        private String htmlbtn(String text, String link)
        {
            StringBuilder btn = new StringBuilder();
            btn.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            btn.Append("<tr>");
            btn.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
            // The href value is written without quotes, so link must contain no spaces, quotes or
            // '>'; the links passed in here are built from fixed text, an escaped tpl and numeric
            // ids. text is inserted unescaped, so callers pass fixed labels.
            btn.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;" +
                "<a href=" + link +
                " class=\"button_link\">" + text + "</a>" + "&#160;</td>");
            btn.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            btn.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
            btn.Append("</tr>");
            btn.Append("</table>");

            return btn.ToString();
        }

        /// <summary>
        /// Same markup as htmlbtn, except that the anchor carries an onClick handler.
        /// </summary>
        private String removebtn(String text, String link)
        {
            StringBuilder btn = new StringBuilder();
            btn.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            btn.Append("<tr>");
            btn.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
            // A browser cancels the navigation when an onclick handler returns false, so the link
            // is followed only if confirmRemove() returns something other than false.
            btn.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;" +
                "<a href=" + link +
                " class=\"button_link\" onClick=\"return confirmRemove()\">" + text + "</a>" + "&#160;</td>");
            btn.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            btn.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
            btn.Append("</tr>");
            btn.Append("</table>");

            return btn.ToString();
        }

        /// <summary>
        /// Maps a feature tag and its current state to the toggle button label, which names the
        /// action a click performs: enabled false gives the label for switching on, and enabled
        /// true the label for switching off. Tags are compared with case-sensitive Equals in
        /// sequence, and the first match returns.
        /// </summary>
        private String toggleBtn(String feature, bool enabled)
        {
            if (feature.Equals("log"))
            {
                if (enabled == false)
                    return "Enable";
                return "Disable";
            }

            if (feature.Equals("alwayscountmsgs"))
            {
            	if (enabled == false)
            		return "Enable";
            	return "Disable";
            }

			if (feature.Equals("indexer"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("txtreplace"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("ipacl"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("aliashostname"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("adminacctacl"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

          // Some tags use specific wording instead of plain Enable/Disable; for permission, a
          // disabled feature gives "Enable IM".
          if (feature.Equals("permission"))
            {
                if (enabled == false)
                    return "Enable IM";
                return "Disable IM";
            }

			if (feature.Equals("msnallow"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("aimallow"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("yimallow"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("contentpolicy"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("contentnotif"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("contentblock"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("filetransfer"))
			{
				if (enabled == false) 
					return "Allow File Transfer";
				return "Disable File Transfer";
			}

			if (feature.Equals("filetransferaudit"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("presence"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("socialnetwork"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("proxyd-socks4"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			// For ftpserver the two labels name modes rather than on and off: false gives "Protect
			// server access" and true gives "Protect client access".
			if (feature.Equals("ftpserver"))
			{
				if (enabled == false) 
					return "Protect server access";
				return "Protect client access";
			}

			if (feature.Equals("cam"))
			{
				if (enabled == false) 
					return "Enable Web Cam";
				return "Disable Web Cam";
			}

			if (feature.Equals("audio"))
			{
 				if (enabled == false) 
					return "Enable Voice Chat";
				return "Disable Voice Chat";
			}

			if (feature.Equals("game"))
			{
				if (enabled == false) 
					return "Enable Games";
				return "Disable Games";
			}

			if (feature.Equals("notifsender"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("notifrecipient"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("periodicreport"))
			{
				if (enabled == false) 
					return "Enable email report";
				return "Disable email report";
			}

			if (feature.Equals("loginaccts"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("localiplock"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			if (feature.Equals("proxy"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			// Here the state means whether an upstream proxy is used, so enabled true offers
			// "Direct Connection" and false offers "Proxy Server".
			if (feature.Equals("upstreamproxy"))
			{
				if (enabled == false) 
					return "Proxy Server";
				return "Direct Connection";
			}
			
			if (feature.Equals("suffixpeer"))
			{
				if (enabled == false) 
					return "Enable";
				return "Disable";
			}

			// security also names modes: false offers "Always Secure", and true offers the
			// conditional wording.
			if (feature.Equals("security"))
			{
				if (enabled == false) 
					return "Always Secure";
				return "Secure if recipient IM client accepts secured message";
			}

			// A tag with no entry, or with different casing such as "TxtReplace", yields
			// "unknown-" plus the tag, for example "unknown-TxtReplace", and that text then
			// appears on the button.
			return "unknown-" + feature;
		}

        /// <summary>
        /// Returns the heading for a feature tag, independent of the state, using the same
        /// sequential case-sensitive matching as toggleBtn. A new feature tag needs an entry here,
        /// in toggleBtn and in statusMsgDesc, or the page shows an "unknown-" text.
        /// </summary>
        private String featureDesc(String feature)
        {
            if (feature.Equals("log"))
            {
                return "Message archive";
            }

            if (feature.Equals("adminacctacl"))
            {
            	return "Access permissions for login account";
            }
			if (feature.Equals("alwayscountmsgs"))
			{
				return "Always count exchanged messages";
			}            

            if (feature.Equals("indexer"))
            {
            	return "Index each message and make it searchable";
            }

			if (feature.Equals("txtreplace"))
			{
				return "Scan for and replace words in outgoing messages";
			}

			if (feature.Equals("ipacl"))
			{
				return "Allow connections only from a controlled list of IP addresses";
			}

			if (feature.Equals("aliashostname"))
			{
				return "Reports show internal user's machine name";
			}            

            if (feature.Equals("permission"))
            {
                return "IM Conversations";
            }

            if (feature.Equals("msnallow"))
            {
                return "MSN IM Conversations";
            }

            if (feature.Equals("aimallow"))
            {
                return "AOL and ICQ IM Conversations";
            }

            if (feature.Equals("yimallow"))
            {
                return "Yahoo IM Conversations";
            }

			if (feature.Equals("presence"))
			{
				return "Presence status logging";
			}

			if (feature.Equals("socialnetwork"))
			{
				return "Social network or Connections tracking";
			}

			if (feature.Equals("proxyd-socks4"))
			{
				return "Accept Socks4 Proxy connections";
			}

			if (feature.Equals("ftpserver"))
			{
				return "Protect";
			}

			if (feature.Equals("contentpolicy"))
			{
				return "User configurable security and message archiving";
			}

			if (feature.Equals("contentnotif"))
			{
				return "Notification based on message content";
			}

			if (feature.Equals("contentblock"))
			{
				return "Inspect and block message with objectionable content";
			}

            if (feature.Equals("filetransfer"))
            {
                return "File Transfer";
            }

            if (feature.Equals("filetransferaudit"))
            {
                return "File Transfer Auditing";
            }

			if (feature.Equals("cam"))
			{
				return "Web Cam";
			}

			if (feature.Equals("audio"))
			{
				return "Voice Chat";
			}

			if (feature.Equals("game"))
			{
				return "Games";
			}

			if (feature.Equals("notifsender"))
			{
				return "Notify logged in users about IM Session capability";
			}

			if (feature.Equals("notifrecipient"))
			{
				return "Notify external contacts about unsecure IM Session";
			}

			if (feature.Equals("suffixpeer"))
			{
				return "Contact name shows security status";
			}

			if (feature.Equals("security"))
			{
				return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
			}

			if (feature.Equals("periodicreport"))
			{
				return "Send email report of Instant messages exchanged";
			}

			if (feature.Equals("loginaccts"))
			{
				return "Additional login accounts";
			}

			if (feature.Equals("localiplock"))
			{
				return "Accept and manage IM from local machine only";
			}

			if (feature.Equals("proxy"))
			{
				return "Inline service to secure and manage messaging";
			}

			if (feature.Equals("upstreamproxy"))
			{
				return "Proxy server or direct internet conenction";
			}
			
			// Unmatched tags give "unknown-" plus the tag, which the page then shows as the
			// heading.
			return "unknown-" + feature;
		}

		/// <summary>
		/// Returns the sentence describing what the current state means. Many pairs read as a
		/// default with an exception list, where the off state names the Always list and the on
		/// state names the Never list. The strings are HTML fragments and are appended to the page
		/// unescaped.
		/// </summary>
		private String statusMsgDesc(String feature, bool enabled)
		{
			if (feature.Equals("log"))
			{
				if (enabled == false)
				{
					return "IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";
				}
				return "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.";
			}
			
			if (feature.Equals("adminacctacl"))
			{
				if (enabled == false)
				{
					return "Login account cannot access any IM conversation, except those in the <i>Always<i> visible list";
				}
				return "Login account can access all IM conversations, except those in the <i>Never</i> visible list";
			}

			if (feature.Equals("alwayscountmsgs"))
			{
				if (enabled == false)
				{
					return "Count of messages in a conversation increases only if messages are archived.";
				}
				return "Count of messages exchanged in a conversation increases even if messages are not archived.";
			}

			if (feature.Equals("indexer"))
			{
				if (enabled == false)
				{
					return "IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.";
				}
				return "Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted";
			}
			
			if (feature.Equals("txtreplace"))
			{
				if (enabled == false)
				{
					return "Word replacement rules do not apply for outgoing messages.";
				}
				return "Each outgoing IM is scanned for specific words and text is replaced on match.";
			}

			if (feature.Equals("ipacl"))
			{
				if (enabled == false)
				{
					return "Incoming connections are allowed from all IP addresses.";
				}
				return "Incoming connections are only allowed from specific IP addresses.";
			}

			if (feature.Equals("aliashostname"))
			{
				if (enabled == false)
				{
					return "Reports do not have source machine information.";
				}
				return "Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.";
			}

			if (feature.Equals("permission"))
			{
				if (enabled == false)
				{
					return "IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				}
				return "All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
			}

			if (feature.Equals("msnallow"))
			{
				if (enabled == false)
				{
					return "MSN IM Conversations will Not be allowed, except if the conversation " + 
						"has a participant in the <i>Always allowed</i> List.";
				}
				return "All MSN IM Conversations are allowed, except if the conversation has a participant " +
					"in the <i>Never allowed</i> List.";
			}

			if (feature.Equals("aimallow"))
			{
				if (enabled == false)
				{
					return "AOL and ICQ IM Conversations will Not be allowed, except if the conversation " + 
						"has a participant in the <i>Always allowed</i> List.";
				}
				return "All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant " +
					"in the <i>Never allowed</i> List.";
			}

			if (feature.Equals("yimallow"))
			{
				if (enabled == false)
				{
					return "Yahoo IM Conversations will Not be allowed, except if the conversation " + 
						"has a participant in the <i>Always allowed</i> List.";
				}
				return "All Yahoo Conversations are allowed, except if the conversation has a participant " +
					"in the <i>Never allowed</i> List.";
			}

			if (feature.Equals("presence"))
			{
				if (enabled == false)
				{
					return "Presence status(Online/Offline/Away/Idle) is not logged.";
				}
				return "Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.";
			}

			if (feature.Equals("socialnetwork"))
			{
				if (enabled == false)
				{
					return "Knowledge of connections or social network is not tracked. ";
				}
				return "Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.";
			}

			if (feature.Equals("proxyd-socks4"))
			{
				if (enabled == false)
				{
					return "Proxy connections are rejected.";
				}
				return "IM applications can integrate with networkTwister SOCKS4 Proxy.";
			}

			if (feature.Equals("ftpserver"))
			{
				if (enabled == false)
				{
					return "Access from your ftp client to server is audited and secured.";
				}
				return "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.";
			}

			if (feature.Equals("contentpolicy"))
			{
				if (enabled == false)
				{
					return "Users cannot alter the security or message archive policy.";
				}
				return "Users can alter security and message archive policy for a conversation by sending 'special' messages.";
			}

			if (feature.Equals("contentnotif"))
			{
				if (enabled == false)
				{
					return "Content based notification is disabled.";
				}
				return "Notify if users are exchanging messages with specified keywords.";
			}

			if (feature.Equals("contentblock"))
			{
				if (enabled == false)
				{
					return "Do not block messages based on their content.";
				}
				return "Block messages containing objectionable phrase.";
			}

            if (feature.Equals("filetransfer"))
            {
                if (enabled == false)
                {
                    return "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.";
                }
                return "File Transfer is allowed, except if participant is in the <i>Never</i> allow list";
            }

            if (feature.Equals("filetransferaudit"))
            {
                if (enabled == false)
                {
                    return "File Transfer auditing is disabled";
                }
                return "File Transfer Auditing is enabled";
            }

			if (feature.Equals("cam"))
			{
				if (enabled == false)
				{
					return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.";
				}
				return "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.";
			}

			if (feature.Equals("audio"))
			{
				if (enabled == false)
				{
					return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";
				}
				return "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.";
			}

			if (feature.Equals("game"))
			{
				if (enabled == false)
				{
					return "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.";
				}
				return "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.";
			}

			if (feature.Equals("notifsender"))
			{
				if (enabled == false)
				{
					return "Users will not be notified if IM Conversations are archived or logged";
				}
				return "Users will be notified if IM conversations are either archived or logged";
			}

			if (feature.Equals("notifrecipient"))
			{
				if (enabled == false)
				{
					return "Contacts will not be notified if IM conversation is unsecure";
				}
				return "Contacts will be notified if IM conversation is unsecure";
			}

			if (feature.Equals("periodicreport"))
			{
				if (enabled == false)
				{
					return "Do not send report of Instant messages";
				}
				return "Generate email report with Instant messages exchanged";
			}

			if (feature.Equals("loginaccts"))
			{
				if (enabled == false)
				{
					return "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.";
				}
				return "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive";
			}

			if (feature.Equals("localiplock"))
			{
				if (enabled == false)
				{
					return "IM Sessions from external machines are accepted and managed.";
				}
				return "IM sessions from only local machine are accepted and managed";
			}

			if (feature.Equals("proxy"))
			{
				if (enabled == false)
				{
					return "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.";
				}
				return "All IM communication goes through networkTwister. This allows administrators to apply IM policies";
			}

			// For upstreamproxy, enabled true describes outgoing connections through the proxy,
			// matching the "Direct Connection" label that toggleBtn offers in that state.
			if (feature.Equals("upstreamproxy"))
			{
				if (enabled == false)
				{
					return "Direct internet connection. No need to go through proxy server.";
				}
				return "Outgoing connections go through proxy server.";
			}
			
			if (feature.Equals("suffixpeer"))
			{
				if (enabled == false)
				{
					return "Contact name does not show security status";
				}
				return "Contact name has suffix '(security)' if messages are exchanged securely";
			}

			if (feature.Equals("security"))
			{
				if (enabled == false)
				{
					return "Messsages are sent securely only if recipient can recieve secure messages";
				}
				return "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent";
			}


            // This is the same "unknown-" fallback as the other two tables, shown here in the
            // status row.
            return "unknown-" + feature;
		}
    }
}
