/*
 * Renders the HTML body of an admin page for the content-blocking feature into a StringBuilder
 * that the caller supplies. processRequest first reads the feature's on/off state and the stored
 * content rules. It then writes three sections in order: a status block with a toggle button, a
 * table of existing rules with a remove button on each row, and a form for adding a rule. The
 * status block's heading, explanatory sentence and button label come from featureDesc,
 * statusMsgDesc and toggleBtn, which map the same string keys to display text. htmlbtn builds the
 * buttons. Toggling, removing and adding happen through links and a form that send requests to
 * /conflogstatus and /contentblockrule, while this page only reads state and writes markup.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.proxy.core;
using dorsalin.util;
namespace dorsalin.httpd.ui
{
    /// <summary>
    /// Admin page for the content-block feature, a BasePage subclass whose whole output comes from
    /// processRequest and the private text and button helpers below it.
    /// </summary>
    public class AdminContentblockPage : BasePage
    {
        /// <summary>
        /// Appends the page markup to buf instead of returning it, so the caller owns the builder
        /// and anything already in it stays in front of this output. Of the query values in param,
        /// only "tpl" is read directly, but the whole table is also passed on to call at the
        /// "allorgroup" step.
        /// </summary>
        public override void processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf)
        {
            // Set on the database wrapper before any read in this request, including the
            // getContentRules call further down.
            db.getDB().setLocalEncoding(true);
            // Wraps the raw Hashtable so values can be fetched by key and converted with
            // getString, as done for "tpl" below.
            ConfigurationMap @params = new ConfigurationMap(param);
            // Each registry lookup is cast straight to DBFeatureConfig, so a registered object of
            // another type makes the cast throw InvalidCastException here, before any markup has
            // been appended to buf.
            DBFeatureConfig logConf = (DBFeatureConfig)ComponentRegistry.@get("log-config");
            DBFeatureConfig ftConf = (DBFeatureConfig)ComponentRegistry.@get("filetransfer-config");
            DBFeatureConfig ftAuditConf = cFTAuditConf();
            DBFeatureConfig secConf = cLoginAcctsConf();
            DBFeatureConfig gameConf = (DBFeatureConfig)ComponentRegistry.@get("game-config");
            DBFeatureConfig audioConf = (DBFeatureConfig)ComponentRegistry.@get("audio-config");
            DBFeatureConfig camConf = (DBFeatureConfig)ComponentRegistry.@get("cam-config");
            DBFeatureConfig notifSenderConf = (DBFeatureConfig)ComponentRegistry.@get("notifsender-config");
            DBFeatureConfig notifRecipientConf = (DBFeatureConfig)ComponentRegistry.@get("notifrecipient-config");
            DBFeatureConfig suffixPeerConf = (DBFeatureConfig)ComponentRegistry.@get("suffixpeer-config");
            DBFeatureConfig securityConf = (DBFeatureConfig)ComponentRegistry.@get("security-config");
            DBFeatureConfig permissionConf = (DBFeatureConfig)ComponentRegistry.@get("permission-config");
            DBFeatureConfig policyConf = (DBFeatureConfig)ComponentRegistry.@get("contentpolicy-config");
            DBFeatureConfig contentnotifConf = (DBFeatureConfig)ComponentRegistry.@get("contentnotif-config");
            DBFeatureConfig reportConf = (DBFeatureConfig)ComponentRegistry.@get("periodicreport-config");
            DBFeatureConfig presenceConf = (DBFeatureConfig)ComponentRegistry.@get("presence-config");
            DBFeatureConfig socialConf = (DBFeatureConfig)ComponentRegistry.@get("socialnetwork-config");
            DBFeatureConfig ftpdConf = (DBFeatureConfig)ComponentRegistry.@get("ftpserver-config");
            // The toggle link below treats a null tpl as an empty string and percent-escapes any
            // other value, so "a b&c" becomes "a%20b%26c" and cannot add or split query parameters
            // of that link.
            string tpl = @params.get("tpl").getString();
            DBFeatureConfig conflogConf = cContentBlockConf();
            // The state is read once and reused for the status word, the explanatory sentence, the
            // button label and the toggle link, so all four agree with each other within one
            // rendering.
            bool enabled = conflogConf.isEnabled();
            string enabledStr = enabled ? "Enabled" : "Disabled";
            // This key must match a key known to featureDesc, statusMsgDesc and toggleBtn.
            // Otherwise each helper returns "unknown-" followed by the key, and that text is what
            // the page shows.
            string feature = "contentblock";
            string description = featureDesc(feature);
            string descriptionDetail = statusMsgDesc(feature, enabled);
            string buttonText = toggleBtn(feature, enabled);
            // Fetched before the rules table is written. An empty array leaves that table with
            // only its header row.
            DBContentRule[] rules = db.getContentRules();
            // Status block: a heading row with the feature description and current status word, a
            // row with the explanatory sentence, then a row with the toggle button.
            buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
            buf.Append("<tr><td colspan=2><a name=\"");
            // The anchor name equals the feature key, so a link ending in #contentblock scrolls to
            // this block.
            buf.Append(TypeConv.toString(feature));
            buf.Append("\"/><font class=\"subheading\">");
            buf.Append(TypeConv.toString(description));
            buf.Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>");
            buf.Append(TypeConv.toString(enabledStr));
            buf.Append("</b></td></tr>");
            buf.Append("<tr><td colspan=2>");
            // Inserted without HTML encoding because statusMsgDesc can return markup, for example
            // the <i> tags in several of its sentences.
            buf.Append(TypeConv.toString(descriptionDetail));
            buf.Append("</td></tr>");
            buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
            // The link asks for the opposite of the current state. C# renders a bool as "True" or
            // "False", so with the feature enabled and no tpl the link is
            // /conflogstatus?status=False&feature=contentblock&tpl= before htmlbtn HTML-encodes
            // it.
            buf.Append(TypeConv.toString(htmlbtn(buttonText, "/conflogstatus?status=" + (!enabled) + "&feature=" + feature + "&tpl=" + (tpl == null ? "" : Uri.EscapeDataString(tpl)))));
            buf.Append("</td></tr>");
            buf.Append("</table>");
            buf.Append("<br>");
            buf.Append("<br>");
            buf.Append("<font class=\"subheading\">Blocked content rules</font><br>");
            buf.Append("Message is blocked if it contains a phrase in content block rules.");
            // The five header columns must stay in step with the five cells appended for each rule
            // below: protocol icons, group, identifier, phrase and remove button.
            buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\" bordercolor=\"lightgrey\">");
            buf.Append("<tr bgcolor=\"#eeeeee\"><td><b>IM</b></td><td><b>Apply to</b></td><td><b>Identifier</b></td><td><b>Blocked phrase</b></td><td><b>Action</b></td></tr>");
            // One table row per rule, in the order getContentRules returned them.
            for (int i = 0; i < rules.Length; i++)
            {
                DBContentRule rule = rules[i];
                // The protocol only picks the icons for the IM column. Any string other than the
                // three constants falls to the last branch and shows all three icons.
                string proto = rules[i].getProtocol();
                // A new builder for each rule keeps one row's icons from carrying over into the
                // next row.
                StringBuilder msgrs = new StringBuilder();
                if (proto.Equals(Constants.PROTO_MSN))
                {
                    msgrs.Append("<img src=\"/webui/msn.gif\" border=0>&nbsp;");
                }
                else if (proto.Equals(Constants.PROTO_AIM))
                {
                    msgrs.Append("<img src=\"/webui/aim.gif\" border=0>&nbsp;");
                }
                else if (proto.Equals(Constants.PROTO_YIM))
                {
                    msgrs.Append("<img src=\"/webui/yim.gif\" border=0>&nbsp;");
                }
                else
                {
                    msgrs.Append("<img src=\"/webui/msn.gif\" border=0>&nbsp;");
                    msgrs.Append("<img src=\"/webui/aim.gif\" border=0>&nbsp;");
                    msgrs.Append("<img src=\"/webui/yim.gif\" border=0>&nbsp;");
                }
                // An empty group name is shown as "All users". Otherwise the name is HTML-encoded
                // and prefixed with a group icon, and the result is already markup, which is why
                // it is appended below without further encoding.
                string group = rules[i].getGroup();
                if (group.Length == 0)
                {
                    group = "All users";
                }
                else
                {
                    group = "<img src=\"/webui/group.gif\" border=0>&nbsp;" + WebUtility.HtmlEncode(group);
                }
                buf.Append("<tr><td nowrap>");
                buf.Append(TypeConv.toString(msgrs.ToString()));
                buf.Append("</td><td nowrap>");
                buf.Append(TypeConv.toString(group));
                buf.Append("</td><td nowrap>");
                // The identifier and the phrase are HTML-encoded, so a blocked phrase such as
                // <script> shows as literal text in the cell and is not parsed by the browser.
                buf.Append(WebUtility.HtmlEncode(TypeConv.toString(rule.getName())));
                buf.Append("</td><td>");
                buf.Append(WebUtility.HtmlEncode(TypeConv.toString(rule.getValue())));
                buf.Append("</td><td align=left>");
                // The remove link names the rule only by its ID. htmlbtn then HTML-encodes the
                // whole link, turning the & before id into &amp; inside the href.
                buf.Append(TypeConv.toString(htmlbtn("Remove", "/contentblockrule?action=remove&id=" + rule.getID())));
                buf.Append("</td></tr>");
            }
            buf.Append("</table>");
            buf.Append("<br>");
            buf.Append("<font class=\"subheading\">Add new rule</font>");
            // With no method attribute the browser submits this form as a GET, so the field values
            // arrive as query parameters on /contentblockrule.
            buf.Append("<form action=\"/contentblockrule\">");
            buf.Append("<table>");
            // The option values all, msn, aim and yim are what the form sends as protocol. The
            // input names below, name and value, become the query keys for the identifier and the
            // phrase.
            buf.Append("<tr><td>Protocol</td><td>&nbsp;&nbsp;</td><td><select name=\"protocol\"><option value=\"all\">All</option><option value=\"msn\">MSN Messenger</option><option value=\"aim\">AOL/ICQ Messenger</option><option value=\"yim\">Yahoo Messenger</option></select></td></tr>");
            // call writes into the same buf at this point, so its output lands inside this form's
            // table between the Protocol row and the Rule identifier row, and any fields it
            // renders are submitted with the form. It receives the same request, user and
            // parameter values as this page.
            call(db, "allorgroup", request, user, param, buf);
            // The identifier field starts empty and is labelled optional. The phrase field below
            // is the text a message is checked for, as the note above the rules table says.
            buf.Append("<tr><td>Rule identifier (optional)</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"name\" size=\"20\" value=\"\"></td></tr>");
            buf.Append("<tr><td>Blocked phrase</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"value\" size=\"40\" value=\"\"></td></tr>");
            buf.Append("<tr><td colspan=3><input type=submit value=\"Add Rule\"></td></tr>");
            buf.Append("</table>");
            buf.Append("</form>");
        }

        /// <summary>
        /// Builds a link styled as a button: a borderless one-row table with a left cap image, a
        /// middle cell whose background image fills behind the link text, a right cap image and a
        /// 5-pixel blank spacer cell. It returns the markup as a string, so processRequest can
        /// append it anywhere, including inside a table cell.
        /// </summary>
        private string htmlbtn(string text, string link)
        {
            StringBuilder rv = new StringBuilder();
            rv.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            rv.Append("<tr>");
            rv.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
            rv.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
            // Only the link is HTML-encoded; the ampersands between query parameters become &amp;
            // inside the href attribute and browsers turn them back. The button text goes in
            // as-is, so callers must pass text that is already valid markup.
            rv.Append("<a href=\"" + WebUtility.HtmlEncode(link) + "\" class=\"button_link\">" + text + "</a>");
            rv.Append("&#160;</td>");
            rv.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            // The spacer cell adds a small gap after the right cap, so buttons placed next to each
            // other do not touch.
            rv.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
            rv.Append("</tr>");
            rv.Append("</table>");
            return rv.ToString();
        }

        /// <summary>
        /// Produces the same markup as htmlbtn except that the anchor carries onClick="return
        /// confirmRemove()", so the browser follows the link only when that script function does
        /// not return false. As in htmlbtn, the link is HTML-encoded and the text is inserted
        /// as-is.
        /// </summary>
        private string removebtn(string text, string link)
        {
            StringBuilder rv = new StringBuilder();
            rv.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            rv.Append("<tr>");
            rv.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
            rv.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
            rv.Append("<a href=\"" + WebUtility.HtmlEncode(link) + "\" class=\"button_link\" onClick=\"return confirmRemove()\">" + text + "</a>");
            rv.Append("&#160;</td>");
            rv.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            rv.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
            rv.Append("</tr>");
            rv.Append("</table>");
            return rv.ToString();
        }

        /// <summary>
        /// Returns the label of the toggle button, which names the action a click performs and so
        /// describes the opposite of the current state: for most keys enabled true gives "Disable".
        /// Keys are compared one after another with case-sensitive ordinal equality and the first
        /// match wins. A null feature throws NullReferenceException at the first comparison.
        /// </summary>
        private string toggleBtn(string feature, bool enabled)
        {
            if (feature.Equals("log"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("alwayscountmsgs"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("indexer"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("txtreplace"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("ipacl"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("aliashostname"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("adminacctacl"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("permission"))
            {
                // Some keys have their own wording instead of plain Disable or Enable. For
                // "permission" the label mentions IM, so enabled false gives "Enable IM".
                return enabled ? "Disable IM" : "Enable IM";
            }
            if (feature.Equals("msnallow"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("aimallow"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("yimallow"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("contentpolicy"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("contentnotif"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("contentblock"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("filetransfer"))
            {
                // The file transfer labels are asymmetric: "Disable File Transfer" while enabled,
                // but "Allow File Transfer" while disabled.
                return enabled ? "Disable File Transfer" : "Allow File Transfer";
            }
            if (feature.Equals("filetransferaudit"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("presence"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("socialnetwork"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("proxyd-socks4"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("ftpserver"))
            {
                // For "ftpserver" both labels name a mode to switch to rather than on or off:
                // "Protect client access" while enabled, "Protect server access" while disabled.
                return enabled ? "Protect client access" : "Protect server access";
            }
            if (feature.Equals("cam"))
            {
                return enabled ? "Disable Web Cam" : "Enable Web Cam";
            }
            if (feature.Equals("audio"))
            {
                return enabled ? "Disable Voice Chat" : "Enable Voice Chat";
            }
            if (feature.Equals("game"))
            {
                return enabled ? "Disable Games" : "Enable Games";
            }
            if (feature.Equals("notifsender"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("notifrecipient"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("periodicreport"))
            {
                return enabled ? "Disable email report" : "Enable email report";
            }
            if (feature.Equals("loginaccts"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("localiplock"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("proxy"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("upstreamproxy"))
            {
                // Here the label also names the target mode: enabled shows "Direct Connection" and
                // disabled shows "Proxy Server".
                return enabled ? "Direct Connection" : "Proxy Server";
            }
            if (feature.Equals("suffixpeer"))
            {
                return enabled ? "Disable" : "Enable";
            }
            if (feature.Equals("security"))
            {
                // The security labels are full sentences naming the mode a click selects, so this
                // button is much wider than the others.
                return enabled ? "Secure if recipient IM client accepts secured message" : "Always Secure";
            }
            // Reached when no key matched. The returned text is still a usable label, so an
            // unrecognised key shows up on the page as "unknown-" plus the key and raises no
            // error.
            return "unknown-" + feature;
        }

        /// <summary>
        /// Maps a feature key to the heading shown before the status word. It recognises the same
        /// keys as toggleBtn and statusMsgDesc and uses the same ordered, case-sensitive
        /// comparisons with an "unknown-" fallback. None of its texts contain markup.
        /// </summary>
        private string featureDesc(string feature)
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
            // The heading for "ftpserver" is the single word "Protect". In processRequest's layout
            // a heading is followed by a colon and the status word.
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
            // The entry this page uses. It appears as the subheading of the status block, followed
            // by ": Enabled" or ": Disabled".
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
            // Same fallback as in toggleBtn, so a key missing here shows as "unknown-" plus the
            // key in the heading.
            return "unknown-" + feature;
        }

        /// <summary>
        /// Returns a sentence that describes what the current state means, not what the button will
        /// do, so it reads in the opposite sense to toggleBtn's label. Several sentences contain
        /// &lt;i&gt; markup, which is why processRequest writes the result without encoding. Most
        /// of the allow-style keys follow one pattern: disabled means not allowed except for
        /// participants on an Always list, and enabled means allowed except for participants on a
        /// Never list.
        /// </summary>
        private string statusMsgDesc(string feature, bool enabled)
        {
            if (feature.Equals("log"))
            {
                // Every key tests !enabled first, so in each pair the disabled sentence comes
                // before the enabled one.
                if (!enabled)
                {
                    return "IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";
                }
                else
                {
                    return "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.";
                }
            }
            if (feature.Equals("adminacctacl"))
            {
                if (!enabled)
                {
                    return "Login account cannot access any IM conversation, except those in the <i>Always<i> visible list";
                }
                else
                {
                    return "Login account can access all IM conversations, except those in the <i>Never</i> visible list";
                }
            }
            if (feature.Equals("alwayscountmsgs"))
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
            if (feature.Equals("indexer"))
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
            if (feature.Equals("txtreplace"))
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
            if (feature.Equals("ipacl"))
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
            if (feature.Equals("aliashostname"))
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
            // The permission entries and the per-protocol msnallow, aimallow and yimallow entries
            // follow the Always allowed and Never allowed list pattern, differing only in the
            // protocol named.
            if (feature.Equals("permission"))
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
            if (feature.Equals("msnallow"))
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
            if (feature.Equals("aimallow"))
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
            if (feature.Equals("yimallow"))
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
            if (feature.Equals("presence"))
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
            if (feature.Equals("socialnetwork"))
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
            if (feature.Equals("proxyd-socks4"))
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
            if (feature.Equals("ftpserver"))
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
            if (feature.Equals("contentpolicy"))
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
            if (feature.Equals("contentnotif"))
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
            // The entry this page uses. With enabled true, processRequest shows "Block messages
            // containing objectionable phrase." under the heading, and with enabled false it shows
            // the sentence about not blocking.
            if (feature.Equals("contentblock"))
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
            // The filetransfer, cam, audio and game entries follow the same Always and Never list
            // pattern as the permission entries.
            if (feature.Equals("filetransfer"))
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
            if (feature.Equals("filetransferaudit"))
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
            if (feature.Equals("cam"))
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
            if (feature.Equals("audio"))
            {
                if (!enabled)
                {
                    return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";
                }
                else
                {
                    return "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.";
                }
            }
            if (feature.Equals("game"))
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
            if (feature.Equals("notifsender"))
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
            if (feature.Equals("notifrecipient"))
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
            if (feature.Equals("periodicreport"))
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
            if (feature.Equals("loginaccts"))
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
            if (feature.Equals("localiplock"))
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
            if (feature.Equals("proxy"))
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
            if (feature.Equals("upstreamproxy"))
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
            if (feature.Equals("suffixpeer"))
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
            if (feature.Equals("security"))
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
            // Same fallback as the other two helpers, so an unknown key shows as "unknown-" plus
            // the key in the row under the heading.
            return "unknown-" + feature;
        }
    }
}
