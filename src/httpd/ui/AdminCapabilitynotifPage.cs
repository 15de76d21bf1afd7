/*
 * Renders an admin HTML page into the caller's StringBuilder that shows capability notification
 * features and lets the administrator turn them on or off and edit the notification message texts.
 * processRequest reads feature configs from ComponentRegistry and emits a status-and-toggle table
 * for each feature it renders, using the shared helpers featureDesc, statusMsgDesc, toggleBtn and
 * htmlbtn. It then emits one POST form per notification message key, filled with the current text
 * from LookupCapability.cArchive(). Toggle buttons link to /conflogstatus with the inverted state,
 * the feature key and the escaped tpl parameter, and each form posts a name and value pair to
 * /setproperty. The three string helpers share the same 32 feature keys, and any key missing from
 * one of them renders as an unknown- placeholder.
 */
using System;
using System.Collections;
using System.Text;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.proxy;
using dorsalin.util;
using Constants = dorsalin.proxy.core.Constants;

namespace dorsalin.httpd.ui
{
    /// <summary>
    /// Page handler derived from BasePage with no fields of its own, so each request's output
    /// depends only on the registry configs, the capability properties and the request parameters.
    /// </summary>
    public class AdminCapabilitynotifPage : BasePage 
    {
        #region render page
        /// <summary>
        /// Appends the page body to buf in a fixed order: the suffix peer table if that config
        /// exists, the notification sender table, the notification recipient table, then five
        /// message-text sections. Nothing is returned, and errors from a lookup propagate to the
        /// caller.
        /// </summary>
        public override void processRequest(IMArchiveDB db, String uri, String request, String user, Hashtable param, StringBuilder buf)
        {
            // Sets local encoding on the underlying database object at the start of the request,
            // before any configuration or property is read.
            db.getDB().setLocalEncoding(true); 

            // Wraps the raw parameter table so single request values, such as tpl below, can be
            // read by name.
            ConfigurationMap config = new ConfigurationMap(param);	
		
            // configure archive 
            DBFeatureConfig logConfig = (DBFeatureConfig)
		ComponentRegistry.get("log-config");
			
            // configure FTP transfer
            DBFeatureConfig ftConfig = (DBFeatureConfig) 
		ComponentRegistry.get("filetransfer-config");
            // configure FTP audit
            cFTAuditConf();
			
            // configure login accts
            cLoginAcctsConf();

            // configure games
            DBFeatureConfig gameConfig = (DBFeatureConfig) 
                ComponentRegistry.get("game-config");

            // configure voice
            DBFeatureConfig audioConfig = (DBFeatureConfig) 
                ComponentRegistry.get("audio-config");

            // configure cam
            DBFeatureConfig camConfig = (DBFeatureConfig) 
                ComponentRegistry.get("cam-config");
			
            // configure notification sender
            DBFeatureConfig notifSenderConfig = (DBFeatureConfig)
				ComponentRegistry.get("notifsender-config");
			
            // configure notification recipient
            DBFeatureConfig notifRecipientConfig = (DBFeatureConfig)
				ComponentRegistry.get("notifrecipient-config");

            // configure suffix peers
            DBFeatureConfig suffixConfig = (DBFeatureConfig)
				ComponentRegistry.get("suffixpeer-config");
			
            // configure security
            DBFeatureConfig secureConfig = (DBFeatureConfig)
                ComponentRegistry.get("security-config");

            // configure permission
            DBFeatureConfig permissionConfig = (DBFeatureConfig)
                ComponentRegistry.get("permission-config");

            // configure contentpolicy
            DBFeatureConfig contentPolicyConfig = (DBFeatureConfig)
                ComponentRegistry.get("contentpolicy-config");

            // configure contentnotif
            DBFeatureConfig contentNotifConfig = (DBFeatureConfig)
   		    ComponentRegistry.get("contentnotif-config");

            // configure periodic report
            DBFeatureConfig periodicReportConfig = (DBFeatureConfig)
                ComponentRegistry.get("periodicreport-config");
            
            // configure presence logging
            DBFeatureConfig presenceConfig = (DBFeatureConfig) 
                ComponentRegistry.get("presence-config");
				
            // configure social network logging
            DBFeatureConfig socialNetworkConfig = (DBFeatureConfig) 
                ComponentRegistry.get("socialnetwork-config");

            // configure ftpserver
            DBFeatureConfig ftpserverConfig = (DBFeatureConfig) 
                ComponentRegistry.get("ftpserver-config");

            // The tpl parameter names the UI template, and it is echoed back on every toggle link
            // built below so the value travels with the request.
            String uiTemplate = config.get("tpl").getString();
            if( uiTemplate != null ) {
                // Percent-encodes the template name so characters such as spaces, & or = cannot
                // split the toggle link's query string. For example, a value of a b&c becomes
                // a%20b%26c. When getString returns null, escaping is skipped and the null stays
                // in place.
                uiTemplate = Uri.EscapeDataString(uiTemplate);
            }

            // Scratch variables reused by each feature block below. Every block that appends
            // overwrites all of them first, so no text from one feature's table leaks into the
            // next.
            DBFeatureConfig feature = null;
            bool enabled = true;
            String enabledDesc = null; 
            String featureStr = null;
            String featureDescStr = null;
            String statusDesc = null;
            String btnDesc = null;

            // config suffix peers
            feature = suffixConfig;
            // The suffix peer table is emitted only when the registry returned a config under
            // suffixpeer-config. When that config is absent, the page simply starts with the
            // notification sender table.
            if( feature != null ) {
                // The current state drives three outputs: the heading word, the explanatory
                // sentence and the button label.
                enabled = feature.isEnabled();
                enabledDesc = (enabled ? "Enabled" : "Disabled");
                featureStr = "suffixpeer";
                // featureStr is the single key passed to featureDesc, statusMsgDesc, toggleBtn and
                // the toggle URL. suffixpeer has a branch in all three helpers, so none of them
                // falls back to unknown-suffixpeer.
                featureDescStr = featureDesc(featureStr);
                statusDesc = statusMsgDesc(featureStr, enabled);
                btnDesc = toggleBtn(featureStr, enabled);
				
                // Every feature block uses the same two-column layout: a heading row with anchor,
                // name and current state, a full-width row with the status sentence, and a row
                // holding the toggle button.
                buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
                buf.Append("<tr><td colspan=2>");
                // The empty named anchor gives a fragment target, here #suffixpeer, so a URL can
                // jump straight to this feature's table.
                buf.Append("<a name=\""+TypeConv.toString(featureStr)+"\"/>");
                buf.Append("<font class=\"subheading\">"+TypeConv.toString(featureDescStr)+"&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>"+TypeConv.toString(enabledDesc)+"</b></td></tr>");
            
                buf.Append("<tr><td colspan=2>"+TypeConv.toString(statusDesc)+"</td></tr>");
                buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td>");
                // The link asks /conflogstatus for the opposite state, because C# renders the
                // negated bool as True or False. With the feature enabled the href is
                // /conflogstatus?status=False&feature=suffixpeer&tpl=..., and if uiTemplate is
                // null the concatenation inserts nothing after tpl=.
                buf.Append("<td align=left>"+TypeConv.toString(htmlbtn(btnDesc, "/conflogstatus?status="+!enabled+"&feature="+featureStr+"&tpl="+uiTemplate))+"</td>");
                buf.Append("</tr>");
                buf.Append("</table>");
                // The trailing break separates this table from the next feature block.
                buf.Append("<br>");
            }
 
            // config notif sender
            feature = notifSenderConfig;
            // Unlike the suffix peer block, this one reads the sender config directly. A
            // registered notifsender-config is therefore a precondition for the page to render
            // past this point, and the same holds for the recipient block below.
            enabled = feature.isEnabled(); 
            enabledDesc = (enabled ? "Enabled" : "Disabled");
            // notifsender selects the sender texts in all three helpers. For example, an enabled
            // state shows Enabled, the sentence about users being notified, and a Disable button.
            featureStr = "notifsender";
            featureDescStr = featureDesc(featureStr);
            statusDesc = statusMsgDesc(featureStr, enabled);
            btnDesc = toggleBtn(featureStr, enabled);
            buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
            buf.Append("<tr><td colspan=2>");
            buf.Append("<a name=\""+TypeConv.toString(featureStr)+"\"/>");
            buf.Append("<font class=\"subheading\">"+TypeConv.toString(featureDescStr)+"&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>"+TypeConv.toString(enabledDesc)+"</b></td></tr>");
            
            buf.Append("<tr><td colspan=2>"+TypeConv.toString(statusDesc)+"</td></tr>");
            buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td>");
            // The sender toggle carries status=False while sending is on and status=True while it
            // is off, always requesting the flip of the value just read.
            buf.Append("<td align=left>"+TypeConv.toString(htmlbtn(btnDesc, "/conflogstatus?status="+!enabled+"&feature="+featureStr+"&tpl="+uiTemplate))+"</td>");
            buf.Append("</tr>");
            buf.Append("</table>");
            buf.Append("<br>");

            // config notif recipients
            feature = notifRecipientConfig;
            // Same precondition as the sender block: notifrecipient-config must be registered,
            // since isEnabled is called on it unconditionally.
            enabled = feature.isEnabled(); 
            enabledDesc = (enabled ? "Enabled" : "Disabled");
            // notifrecipient picks the texts about notifying external contacts of unsecure
            // sessions. The anchor becomes #notifrecipient.
            featureStr = "notifrecipient";
            featureDescStr = featureDesc(featureStr);
            statusDesc = statusMsgDesc(featureStr, enabled);
            btnDesc = toggleBtn(featureStr, enabled);
            buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
            buf.Append("<tr><td colspan=2>");
            buf.Append("<a name=\""+TypeConv.toString(featureStr)+"\"/>");
            buf.Append("<font class=\"subheading\">"+TypeConv.toString(featureDescStr)+"&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>"+TypeConv.toString(enabledDesc)+"</b></td></tr>");
            buf.Append("<tr><td colspan=2>"+TypeConv.toString(statusDesc)+"</td></tr>");
            buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td>");
            // Same URL shape as above, with feature=notifrecipient, so /conflogstatus receives the
            // key exactly as the helpers know it.
            buf.Append("<td align=left>"+TypeConv.toString(htmlbtn(btnDesc, "/conflogstatus?status="+!enabled+"&feature="+featureStr+"&tpl="+uiTemplate))+"</td>");
            buf.Append("</tr>");
            buf.Append("</table>");
            buf.Append("<br>");

            // Section headings, matched to notifKeys by position: phases[j] introduces the group
            // notifKeys[j]. phases must have at least as many entries as notifKeys, or phases[j]
            // throws IndexOutOfRangeException inside the loop.
            String[] phases = { 
                "Logged in users are informed about session capability with these notification messages.",
                "External contacts are informed about unsecure sessions with these notification messages",
                "IM is not allowed for given account. Notify participants about blocked messages.",
                "Message content is not allowed. Notify participants about blocked messages.",
                "File Transfer is not allowed. Notify users about blocked file transfer."
            };

            // Each inner array is a flat list of pairs: an even index holds a capability property
            // key and the next odd index holds the label shown above its text box. The first group
            // has four pairs for internal users, the second has three for external contacts, and
            // the last three groups hold one key each with an empty label.
            String[][] notifKeys = {
                new String[] { 
                    Constants.INT_NOTIFMSG_ARCHIVE_SECURE_NAME, "Conversation is logged and secure", // key, descr
                    Constants.INT_NOTIFMSG_ARCHIVE_NOSECURE_NAME, "Conversation is logged but not secure",
                    Constants.INT_NOTIFMSG_NOARCHIVE_SECURE_NAME, "Conversation is secure but not logged",
                    Constants.INT_NOTIFMSG_NOARCHIVE_NOSECURE_NAME, "Conversation is neither logged nor secure"
                },
                new String[] { 
                    Constants.EXT_NOTIFMSG_ARCHIVE_NOSEC_NAME, "Conversation is logged but not secure. Suggest networkTwister value add.", // key, descr
                    Constants.EXT_NOTIFMSG_NOARCHIVE_NOSEC_NAME, "Conversation is neither logged nor secure. Suggest networkTwister value add.", // key, descr
                    Constants.EXT_SECUREIMLINK_NAME, "Conversation is not secure but security is mandatory. Replace message with suggestions on how to secure." // key, descr
                },
                new String[] { 
                    Constants.NOTIFMSG_BLOCKED_NAME, "" // key, descr
                },
                new String[] { 
                    Constants.NOTIFMSG_BLOCKED_CONTENT_NAME, "" // key, descr
                },
                new String[] { 
                    Constants.FILE_TRANSFER_BLOCKED_NAME, "" // key, descr
                }
            };

            // Outer loop emits one section per group, five in all, each introduced by a break, a
            // horizontal rule and another break.
            for(int j=0; j<notifKeys.Length; j++) {
                // notifs is this section's flat key/label list.
                String[] notifs = (String[]) notifKeys[j];
                String phase = phases[j]; 

                // Each section opens its own full-width table whose first row is the phase
                // heading. The per-key forms follow as further rows, and the table is closed after
                // the inner loop.
                buf.Append("<br>" +
                           "<hr>" +
                           "<br>" +
                           "<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">"); 
                buf.Append("<tr><td>");
                buf.Append("<font class=\"subheading\">" + TypeConv.toString(phase) + "</font>");
                buf.Append("</td></tr>");

                // Steps two at a time, so i always points at a key and i+1 at its label. An inner
                // array with an odd length would make notifs[i+1] throw on its last step.
                for(int i=0; i<notifs.Length; i = i+2) {
                    // The stored message text is read from the capability property store on every
                    // render, so the box shows the value held at request time.
                    String val = LookupCapability.cArchive().getProperty(notifs[i]);
                    String prop = notifs[i+1];

                    // A rule row separates consecutive messages within one section. The first
                    // pair, i == 0, gets no rule, so a single-key section shows just its box.
                    if( i > 0 ) {
                        buf.Append("<tr><td><hr></td></tr>");
                    }
                    buf.Append("<tr><td>");
                    // Each message has its own form posting to /setproperty, so pressing Update
                    // submits only that one key and its text.
                    buf.Append("<form action=\"/setproperty\" method=\"POST\">");
                    // The hidden field carries the property key under the name name, and the
                    // textarea below supplies the new text under the name value.
                    buf.Append("<input type=\"hidden\" name=\"name\" value=\"" + TypeConv.toString(notifs[i]) + "\">");
                    buf.Append("<table cellpadding=\"1\">");
                    // The label row is shown only when the group holds more than one pair. For
                    // single-key groups, with length 2, the section heading alone describes the
                    // box, and their empty labels are never rendered.
                    if( notifs.Length > 2 ) {
                        buf.Append("<tr><td>" + TypeConv.toString(prop) + "</td></tr>");
                    }
                    // The current text becomes the textarea's initial content, in a box 2 rows by
                    // 60 columns, passed through TypeConv.toString like every other value on the
                    // page.
                    buf.Append("<tr><td><textarea name=\"value\" rows=2 cols=60>"+
                               TypeConv.toString(val) + "</textarea></td></tr>");                    
                    buf.Append("<tr><td><input type=submit name=\"do\" value=\"Update\"></td></tr>");
                    buf.Append("</form>");
                    buf.Append("</td></tr>");
                    buf.Append("</table>");
                }
                // Closes the section table opened before the inner loop, after all of that group's
                // forms.
                buf.Append("</table>");
            }
        }


        #endregion


        #region util methods
        /// <summary>
        /// Builds a fixed-height graphic button as a one-row table. The cells are a 5x20 left cap
        /// image, a middle cell whose background is the centre fill image and which holds the link,
        /// a 5x20 right cap, and a spacer. text is the visible label and link is the href, both
        /// inserted without change, so the caller passes a fully built URL.
        /// </summary>
        private String htmlbtn(String text, String link)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            sb.Append("<tr>");	
            sb.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
            sb.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
            // The href value is not quoted, so the link must contain no spaces or quotes. The
            // toggle links meet this because they combine fixed keys, a True/False word and the
            // escaped tpl.
            sb.Append("<a href=" + link + " class=\"button_link\">" + text + "</a>");
            sb.Append("&#160;</td>");
            sb.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            // Spacer cell with a 5x10 blank image keeps a small gap after the button, so adjacent
            // buttons do not touch.
            sb.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
            sb.Append("</tr>");
            sb.Append("</table>");
			
            return sb.ToString();
        }
		
        /** "remove" button with a confirm mouse click action if user intends to do so */ 
        private String removebtn(String text, String link)
        {
            // Same button markup as htmlbtn, but the link has an onClick handler. The browser
            // follows the link only if confirmRemove() returns a truthy value; a false return
            // cancels the click.
            StringBuilder sb = new StringBuilder();
            sb.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            sb.Append("<tr>");	
            sb.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
            sb.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
            sb.Append("<a href=" + link + " class=\"button_link\" onClick=\"return confirmRemove()\">" + text + "</a>");
            sb.Append("&#160;</td>");
            sb.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            sb.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
            sb.Append("</tr>");
            sb.Append("</table>");
			
            return sb.ToString();
        }

        /// <summary>
        /// Maps a feature key and its current state to the label of the button that flips it. The
        /// label names the action, so an enabled feature shows Disable. Keys are compared
        /// case-sensitively in a linear chain, any unlisted key yields unknown- plus the key (for
        /// example unknown-foo), and a null key throws NullReferenceException at the first
        /// comparison.
        /// </summary>
        private String toggleBtn(String feature, bool enabled)
        {
            if( feature.Equals("log") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("alwayscountmsgs") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("indexer") ) {
                return ( enabled ? "Disable" : "Enable"); 
            } else if( feature.Equals("txtreplace") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("ipacl") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("aliashostname") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("adminacctacl") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("permission") ) {
                // For permission the label adds IM, giving Disable IM or Enable IM.
                return ( enabled ? "Disable IM" : "Enable IM");
            } else if( feature.Equals("msnallow") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("aimallow") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("yimallow") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("contentpolicy") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("contentnotif") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("contentblock") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("filetransfer") ) {
                // File transfer uses Allow rather than Enable for the off state, giving Disable
                // File Transfer or Allow File Transfer.
                return ( enabled ? "Disable File Transfer" : "Allow File Transfer");
            } else if( feature.Equals("filetransferaudit") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("presence") ) {
                return ( enabled ? "Disable" : "Enable"); // added for presence logging
            } else if( feature.Equals("socialnetwork") ) {
                return ( enabled ? "Disable" : "Enable"); // added for socialnetwork
            } else if( feature.Equals("proxyd-socks4") ) {
                return ( enabled ? "Disable" : "Enable"); // added for socksd
            } else if( feature.Equals("ftpserver") ) {
                // For ftpserver both labels name a protection mode instead of on or off: true
                // shows Protect client access and false shows Protect server access.
                return ( enabled ? "Protect client access" : "Protect server access"); // added for ftp
            } else if( feature.Equals("cam") ) {
                return ( enabled ? "Disable Web Cam" : "Enable Web Cam"); // added for cam
            } else if( feature.Equals("audio") ) {
                return ( enabled ? "Disable Voice Chat" : "Enable Voice Chat"); // added for audio
            } else if( feature.Equals("game") ) {
                return ( enabled ? "Disable Games" : "Enable Games"); // added for game
            } else if( feature.Equals("notifsender") ) {
                // notifsender, notifrecipient and suffixpeer, the three keys this page renders as
                // feature tables, all use the plain Disable and Enable pair.
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("notifrecipient") ) {
                return ( enabled ? "Disable" : "Enable"); 
            } else if( feature.Equals("periodicreport") ) {
                return ( enabled ? "Disable email report" : "Enable email report");
            } else if( feature.Equals("loginaccts") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("localiplock") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("proxy") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("upstreamproxy") ) {
                // upstreamproxy labels name connection modes: enabled shows Direct Connection and
                // disabled shows Proxy Server.
                return ( enabled ? "Direct Connection" : "Proxy Server");
            } else if( feature.Equals("suffixpeer") ) {
                return ( enabled ? "Disable" : "Enable");
            } else if( feature.Equals("security") ) {
                // The security labels describe a policy rather than an action: enabled shows the
                // conditional policy and disabled shows Always Secure.
                return ( enabled ? "Secure if recipient IM client accepts secured message" : "Always Secure");
            }
			
            // Reached only when no branch matched. The placeholder makes a missing key visible on
            // the page instead of failing the request.
            return "unknown-"+feature;
        }
		
        /// <summary>
        /// Returns the state-independent heading used as the subheading of each feature table. It
        /// covers the same 32 keys as toggleBtn and statusMsgDesc, so the three helpers must be
        /// extended together when a feature is added. Matching is case-sensitive, and an unlisted
        /// key gives unknown- plus the key.
        /// </summary>
        private String featureDesc(String feature)
        {
            if( feature.Equals("log") ) {
                return "Message archive";
            } else if( feature.Equals("adminacctacl") ) {
                return "Access permissions for login account";
            } else if( feature.Equals("alwayscountmsgs") ) {
                return "Always count exchanged messages";
            } else if( feature.Equals("indexer") ) {
                return "Index each message and make it searchable";
            } else if( feature.Equals("txtreplace") ) {
                return "Scan for and replace words in outgoing messages";
            } else if( feature.Equals("ipacl") ) {
                return "Allow connections only from a controlled list of IP addresses";
            } else if( feature.Equals("aliashostname") ) {
                return "Reports show internal user's machine name";
            } else if( feature.Equals("permission") ) {
                return "IM Conversations";
            } else if( feature.Equals("msnallow") ) {
                return "MSN IM Conversations";
            } else if( feature.Equals("aimallow") ) {
                return "AOL and ICQ IM Conversations";
            } else if( feature.Equals("yimallow") ) {
                return "Yahoo IM Conversations";
            } else if( feature.Equals("presence") ) {
                return "Presence status logging";
            } else if( feature.Equals("socialnetwork") ) {
                return "Social network or Connections tracking"; //added for socialnetwork
            } else if( feature.Equals("proxyd-socks4") ) {
                return "Accept Socks4 Proxy connections"; //added for socksd
            } else if( feature.Equals("ftpserver") ) {
                // The ftpserver heading is the single word Protect; the status sentence and button
                // label on the same table give it its meaning.
                return "Protect"; // added for ftp
            } else if( feature.Equals("contentpolicy") ) {
                return "User configurable security and message archiving";
            } else if( feature.Equals("contentnotif") ) {
                return "Notification based on message content";
            } else if( feature.Equals("contentblock") ) {
                return "Inspect and block message with objectionable content";
            } else if( feature.Equals("filetransfer") ) {
                return "File Transfer";
            } else if( feature.Equals("filetransferaudit") ) {
                return "File Transfer Auditing";
            } else if( feature.Equals("cam") ) {
                return "Web Cam"; // added for cam
            } else if( feature.Equals("audio") ) {
                return "Voice Chat"; // added for audio
            } else if( feature.Equals("game") ) {
                return "Games"; // added for game
            } else if( feature.Equals("notifsender") ) {
                // Heading for the sender feature, shown as the first always-present table on this
                // page.
                return "Notify logged in users about IM Session capability";
            } else if( feature.Equals("notifrecipient") ) {
                // Heading for the recipient feature, shown as the second always-present table.
                return "Notify external contacts about unsecure IM Session";
            } else if( feature.Equals("suffixpeer") ) {
                // Heading for the suffix peer feature, shown only when its config is registered.
                return "Contact name shows security status";
            } else if( feature.Equals("security") ) {
                return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
            } else if( feature.Equals("periodicreport") ) {
                return "Send email report of Instant messages exchanged";
            } else if( feature.Equals("loginaccts") ) {
                return "Additional login accounts";
            } else if( feature.Equals("localiplock") ) {
                return "Accept and manage IM from local machine only";
            } else if( feature.Equals("proxy") ) {
                return "Inline service to secure and manage messaging";
            } else if( feature.Equals("upstreamproxy") ) {
                return "Proxy server or direct internet conenction";
            }
            // Same fallback rule as toggleBtn: an unlisted key yields unknown- plus the key.
            return "unknown-"+feature;
        }
		
        /// <summary>
        /// Returns a sentence explaining the current state, chosen first by key and then by the
        /// enabled flag. Each branch tests !enabled, so the first string is the disabled text and
        /// the second the enabled one. Several texts contain inline &lt;i&gt; tags meant to be read
        /// as HTML.
        /// </summary>
        private String statusMsgDesc(String feature, bool enabled)
        {
            if( feature.Equals("log") ) {
                // For log, enabled means archive everything except conversations with a Never list
                // participant, and disabled means archive nothing except Always list
                // conversations. The permission, per-network, file transfer, cam, audio and game
                // keys follow the same pattern.
                return (! enabled) ? "IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List." :
                    "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.";
            } else if( feature.Equals("adminacctacl") ) {
                // Same default-plus-exception pattern, applied to which conversations a login
                // account can see.
                return (! enabled) ? "Login account cannot access any IM conversation, except those in the <i>Always</i> visible list" :
                    "Login account can access all IM conversations, except those in the <i>Never</i> visible list";
            } else if( feature.Equals("alwayscountmsgs") ) {
                return (! enabled) ? "Count of messages in a conversation increases only if messages are archived." :
                    "Count of messages exchanged in a conversation increases even if messages are not archived.";
            } else if( feature.Equals("indexer") ) {
                return (! enabled) ? "IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index." : 
                    "Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted";
            } else if( feature.Equals("txtreplace") ) {
                return (! enabled) ?  "Word replacement rules do not apply for outgoing messages." :
                    "Each outgoing IM is scanned for specific words and text is replaced on match.";
            } else if( feature.Equals("ipacl") ) { 
                return (! enabled) ? "Incoming connections are allowed from all IP addresses." : 
                    "Incoming connections are only allowed from specific IP addresses.";
            } else if( feature.Equals("aliashostname") ) {
                return ( ! enabled) ? "Reports do not have source machine information." : 
                    "Reports show source machine name with indentified IM account for internal users. " +
                    "This can help map IM accounts to network location and indentify source of connections.";
            } else if( feature.Equals("permission") ) {		
                return ( ! enabled) ? "IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List." :
                    "All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List."; 
            } else if( feature.Equals("msnallow") ) {		
                return ( ! enabled) ? "MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List." :
                    "All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List."; 
            } else if( feature.Equals("aimallow") ) {		
                return ( ! enabled) ? "AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List." : 
                    "All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List."; 
            } else if( feature.Equals("yimallow") ) {		
                return ( ! enabled) ? "Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List." :
                    "All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List."; 
            } else if( feature.Equals("presence") ) {
                return ( ! enabled) ? "Presence status(Online/Offline/Away/Idle) is not logged." :
                    "Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.";
            } else if( feature.Equals("socialnetwork") ) {
                return ( ! enabled) ? "Knowledge of connections or social network is not tracked. " :
                    "Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.";
            } else if( feature.Equals("proxyd-socks4") ) {
                return ( ! enabled) ? "Proxy connections are rejected." :
                    "IM applications can integrate with networkTwister SOCKS4 Proxy.";
            } else if( feature.Equals("ftpserver") ) {
                // For ftpserver the two states describe auditing in different directions, matching
                // the two protect labels from toggleBtn.
                return ( ! enabled) ? "Access from your ftp client to server is audited and secured." :
                    "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access."; 
            } else if( feature.Equals("contentpolicy") ) {
                return ( ! enabled) ? "Users cannot alter the security or message archive policy." : 
                    "Users can alter security and message archive policy for a conversation by sending 'special' messages." ; 
            } else if( feature.Equals("contentnotif") ) {
                return ( ! enabled) ? "Content based notification is disabled." :
                    "Notify if users are exchanging messages with specified keywords.";
            } else if( feature.Equals("contentblock") ) {
                return ( ! enabled) ? "Do not block messages based on their content." :
                    "Block messages containing objectionable phrase.";
            } else if( feature.Equals("filetransfer") ) {
                return ( ! enabled) ? "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list." : 
                    "File Transfer is allowed, except if participant is in the <i>Never</i> allow list";
            } else if( feature.Equals("filetransferaudit") ) {
                return ( ! enabled) ? "File Transfer auditing is disabled" : "File Transfer Auditing is enabled";
            } else if( feature.Equals("cam") ) { 
                return ( ! enabled) ? "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List." :
                    "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.";
            } else if( feature.Equals("audio") ) { 
                return ( ! enabled) ? "Voice Chat will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List." :
                    "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.";
            } else if( feature.Equals("game") ) {
                return ( ! enabled) ? "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List." :
                    "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.";
            } else if( feature.Equals("notifsender") ) {
                // Sender texts: the enabled sentence says users are told whether conversations are
                // archived or logged, and the disabled sentence says they are not.
                return ( ! enabled) ? "Users will not be notified if IM Conversations are archived or logged" : 
                    "Users will be notified if IM conversations are either archived or logged";
            } else if( feature.Equals("notifrecipient") ) {
                // Recipient texts cover only unsecure conversations, matching the external-contact
                // message group in the form sections.
                return ( ! enabled) ? "Contacts will not be notified if IM conversation is unsecure" : 
                    "Contacts will be notified if IM conversation is unsecure";
            } else if( feature.Equals("periodicreport") ) {
                return ( ! enabled) ? "Do not send report of Instant messages" : 
                    "Generate email report with Instant messages exchanged";
            } else if( feature.Equals("loginaccts") ) {
                return ( ! enabled) ? "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages." : 
                    "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive";
            } else if( feature.Equals("localiplock") ) {
                return ( ! enabled) ? "IM Sessions from external machines are accepted and managed." : 
                    "IM sessions from only local machine are accepted and managed";
            } else if( feature.Equals("proxy") ) {
                return ( ! enabled) ? "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages." : 
                    "All IM communication goes through networkTwister. This allows administrators to apply IM policies";
            } else if( feature.Equals("upstreamproxy") ) {
                return ( ! enabled) ? "Direct internet connection. No need to go through proxy server." : 
                    "Outgoing connections go through proxy server.";
            } else if( feature.Equals("suffixpeer") ) {
                // When enabled, the contact name carries a '(security)' suffix for conversations
                // exchanged securely.
                return ( ! enabled) ? "Contact name does not show security status" : 
                    "Contact name has suffix '(security)' if messages are exchanged securely";
            } else if( feature.Equals("security") ) {
                // Both states promise secure sending when the recipient client can accept it. The
                // enabled text adds that a link to fetch messages securely is sent when the client
                // cannot accept them.
                return ( ! enabled) ? "Messsages are sent securely only if recipient can recieve secure messages" :
                    "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent";
            }
            // Same fallback as the other helpers, so an unlisted key shows as unknown- plus the
            // key in the status row.
            return "unknown-"+feature;
        }
        #endregion
    }
}
