/*
 * Renders the admin HTML section for secure FTP into the caller's StringBuilder. It produces a
 * heading and status message for the ftpserver feature, a toggle button linking to /conflogstatus,
 * and a form that submits the FTP server host and license to /updateftpconfig. processRequest
 * reads the enabled flag from the registry's ftpserver-config entry and the current host and
 * license from a proxy server record fetched through getProxyServer. The text comes from three
 * lookup helpers keyed by the same feature string (toggleBtn, featureDesc and statusMsgDesc), and
 * htmlbtn wraps the toggle link in image-framed button markup.
 */
using System;
using System.Text;
using System.Collections;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.util;
using dorsalin.net;
using dorsalin.http;
using dorsalin.proxy.core;
using dorsalin.proxy;
using dorsalin.proxy.transfer;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// Derived from BasePage and overriding its processRequest; it keeps no fields of its own, so
	/// each call builds its output from its arguments, the component registry and the database.
	/// </summary>
	public class AdminFtpPage : BasePage
	{
        /// <summary>
        /// Appends the section in a fixed order: the heading table with the toggle button, two line
        /// breaks, then the update form. The uri, request and user arguments are not read here;
        /// only param, through ConfigurationMap, and db feed the output.
        /// </summary>
        public override void processRequest(IMArchiveDB db,
                                            string uri, string request, string user,
                                            Hashtable param, StringBuilder buf)
        {
            // Runs before the proxy lookup through getProxyServer, so that database read happens
            // with local encoding already switched on.
            db.getDB().setLocalEncoding(true);
            // Wraps the raw request parameters; on this page only the tpl value is read from it.
            ConfigurationMap conf = new ConfigurationMap(param);
            DBFeatureConfig logConf = (DBFeatureConfig)ComponentRegistry.get("log-config");
            DBFeatureConfig indexConf = (DBFeatureConfig)ComponentRegistry.get("filetransfer-config");
            cFTAuditConf();
            cLoginAcctsConf();
            DBFeatureConfig txtConf = (DBFeatureConfig)ComponentRegistry.get("game-config");
            DBFeatureConfig audioConf = (DBFeatureConfig)ComponentRegistry.get("audio-config");
            DBFeatureConfig camConf = (DBFeatureConfig)ComponentRegistry.get("cam-config");
            DBFeatureConfig notifSenderConf = (DBFeatureConfig)ComponentRegistry.get("notifsender-config");
            DBFeatureConfig notifRecipConf = (DBFeatureConfig)ComponentRegistry.get("notifrecipient-config");
            DBFeatureConfig suffixConf = (DBFeatureConfig)ComponentRegistry.get("suffixpeer-config");
            DBFeatureConfig secSchemeConf = (DBFeatureConfig)ComponentRegistry.get("security-config");
            DBFeatureConfig permConf = (DBFeatureConfig)ComponentRegistry.get("permission-config");
            DBFeatureConfig contentPolicyConf = (DBFeatureConfig)ComponentRegistry.get("contentpolicy-config");
            DBFeatureConfig contentNotifConf = (DBFeatureConfig)ComponentRegistry.get("contentnotif-config");
            DBFeatureConfig reportConf = (DBFeatureConfig)ComponentRegistry.get("periodicreport-config");
            DBFeatureConfig presenceConf = (DBFeatureConfig)ComponentRegistry.get("presence-config");
            DBFeatureConfig socialConf = (DBFeatureConfig)ComponentRegistry.get("socialnetwork-config");
            // Supplies the isEnabled flag that drives the heading label, the status message and
            // the toggle caption below.
            DBFeatureConfig ftpConf = (DBFeatureConfig)ComponentRegistry.get("ftpserver-config");

            // Current template name, passed back through the toggle link's tpl parameter so the
            // toggle handler receives the page the request came from.
            string curTpl = conf.get("tpl").getString();

            // Looks up the proxy server record for type code 48; getProxyServer returns null both
            // when no record comes back and when the lookup throws.
            DBIProxyServer ps = getProxyServer(db, 48);
            // A null record yields empty strings, so the form still renders with blank FTP Server
            // and License fields instead of failing.
            string curFtp = (ps==null?"":ps.getRemoteHostname());
            string curFtpLic = (ps==null?"":ps.getAccounts());

            buf.Append("<font class=\"subheading\">Secure ftp configuration</font><br>");
            buf.Append("Specify FTP server to enable secure file upload and download. networkTwister needs to be deployed on both client and server side for transparent security. Each networkTwister instance can be configured as a value add on either either ftp client or ftp server end but not both.");
            buf.Append("<br><br>");

            // Enabled means this instance runs as the server-side end and disabled means
            // client-side. For example, enabled gives the heading label 'Server access', the
            // status message about server access, and the caption 'Protect client access', which
            // names the mode a click would switch to.
            bool ftpEnabled = ftpConf.isEnabled();
            string ftpStr = ftpEnabled?"Server access":"Client access";
            // One key shared by the three text lookups, the anchor name and the toggle link, so it
            // must match the helpers' branch strings exactly; they compare with case-sensitive
            // Equals, and a mismatch would show texts such as 'unknown-ftpserver'.
            string ftpFeature = "ftpserver";
            string ftpDesc = featureDesc(ftpFeature);
            string ftpStatusMsg = statusMsgDesc(ftpFeature, ftpEnabled);
            string ftpBtn = toggleBtn(ftpFeature, ftpEnabled);

            buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");

            // Named anchor using the feature key, so a URL ending in #ftpserver scrolls to this
            // block.
            buf.Append("<tr><td colspan=2><a name=\"");
            buf.Append(TypeConv.toString(ftpFeature));
            buf.Append("\"/><font class=\"subheading\">");
            buf.Append(TypeConv.toString(ftpDesc));
            // The heading reads description, colon, mode; with the ftpserver texts that is
            // 'Protect : Server access' or 'Protect : Client access'.
            buf.Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>");
            buf.Append(TypeConv.toString(ftpStr));
            buf.Append("</b></td></tr>");

            buf.Append("<tr><td colspan=2>");
            // The status message may contain markup and is appended as returned, not HTML-encoded.
            buf.Append(TypeConv.toString(ftpStatusMsg));
            buf.Append("</td></tr>");

            buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
            // The link requests the opposite state, and C# renders the negated bool as 'True' or
            // 'False'. An enabled feature therefore produces
            // /conflogstatus?status=False&feature=ftpserver&tpl= followed by the encoded template.
            // The template is URL-encoded because it is request-supplied query text.
            buf.Append(TypeConv.toString(htmlbtn(ftpBtn,"/conflogstatus?status="+!ftpEnabled+"&feature="+ftpFeature+"&tpl="+Helper.urlParamEncode(curTpl))));
            buf.Append("</td></tr>");

            buf.Append("</table>");
            buf.Append("<br>");

            buf.Append("<br>");


            // With no method attribute the browser submits the form by GET, so the host and
            // license arrive as query parameters named ftp and license.
            buf.Append("<form action=\"/updateftpconfig\">");
            buf.Append("<table>");
            // HtmlEncode keeps quotes, ampersands and angle brackets in the stored host from
            // closing the value attribute early or altering the page.
            buf.Append("<tr><td>FTP Server</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"ftp\" size=\"25\" value=\""+global::System.Net.WebUtility.HtmlEncode(curFtp)+"\"></td></tr>");
            // Applies the same encoding to the license string, which comes from the proxy record's
            // accounts value.
            buf.Append("<tr><td>networkTwister FTP Server License</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"license\" size=\"25\" value=\""+global::System.Net.WebUtility.HtmlEncode(curFtpLic)+"\"></td></tr>");
            buf.Append("<tr><td colspan=3><input type=submit value=\"Update\"></td></tr>");
            buf.Append("</table>");
            buf.Append("</form>");
        }

        /// <summary>
        /// Builds a one-row table that draws a button: a left cap image, a center cell whose
        /// background image fills behind the link, a right cap image, and a blank 5-pixel spacer
        /// cell. Both text and link are inserted as given, and the href value is unquoted, so link
        /// must contain no spaces or quote characters. The link built in processRequest meets this
        /// because its tpl part is URL-encoded.
        /// </summary>
        private string htmlbtn(string text, string link)
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            buf.Append("<tr>"); 
            buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>"); 
            // &#160; is a non-breaking space that pads the link text away from the end caps.
            buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
            buf.Append("<a href="+link+" class=\"button_link\">"+text+"</a>");
            buf.Append("&#160;</td>");
            buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            // The trailing blank image adds a fixed 5-pixel gap after the right cap.
            buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>"); 
            buf.Append("</tr>");
            buf.Append("</table>");
            return buf.ToString();
        }

        private string removebtn(string text, string link)
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            buf.Append("<tr>"); 
            buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>"); 
            buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
            buf.Append("<a href="+link+" class=\"button_link\" onClick=\"return confirmRemove()\">"+text+"</a>");
            buf.Append("&#160;</td>");
            buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>"); 
            buf.Append("</tr>");
            buf.Append("</table>");
            return buf.ToString();
        }

        /// <summary>
        /// Returns the button caption for a feature key. The caption names the action a click would
        /// take, so it states the opposite of the current state. Keys are tested in sequence with
        /// case-sensitive Equals and the first match wins. feature must not be null, since Equals
        /// is called on it. An unknown key such as 'foo' returns 'unknown-foo'.
        /// </summary>
        private string toggleBtn(string feature, bool enabled)
        {
            if(feature.Equals("log")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("alwayscountmsgs")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("indexer")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("txtreplace")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("ipacl")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("aliashostname")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("adminacctacl")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("permission")) {
                // The permission key adds 'IM' to the caption, and filetransfer, cam, audio, game
                // and periodicreport likewise name their feature, while most other keys use plain
                // Enable or Disable.
                return (enabled?"Disable IM":"Enable IM");
            } else if(feature.Equals("msnallow")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("aimallow")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("yimallow")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("contentpolicy")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("contentnotif")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("contentblock")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("filetransfer")) {
                return (enabled?"Disable File Transfer":"Allow File Transfer");
            } else if(feature.Equals("filetransferaudit")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("presence")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("socialnetwork")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("proxyd-socks4")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("ftpserver")) {
                return (enabled?"Protect client access":"Protect server access");
            } else if(feature.Equals("cam")) {
                return (enabled?"Disable Web Cam":"Enable Web Cam");
            } else if(feature.Equals("audio")) {
                return (enabled?"Disable Voice Chat":"Enable Voice Chat");
            } else if(feature.Equals("game")) {
                return (enabled?"Disable Games":"Enable Games");
            } else if(feature.Equals("notifsender")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("notifrecipient")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("periodicreport")) {
                return (enabled?"Disable email report":"Enable email report");
            } else if(feature.Equals("loginaccts")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("localiplock")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("proxy")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("upstreamproxy")) {
                // The upstreamproxy and security captions name the target connection or security
                // mode rather than Enable or Disable.
                return (enabled?"Direct Connection":"Proxy Server");
            } else if(feature.Equals("suffixpeer")) {
                return (enabled?"Disable":"Enable");
            } else if(feature.Equals("security")) {
                return (enabled?"Secure if recipient IM client accepts secured message":"Always Secure");
            }

            // Reached only when no key matched; the prefix makes an unrecognized key visible on
            // the page rather than leaving the button blank.
            return "unknown-"+feature;
        }

        /// <summary>
        /// Returns the heading text for a feature key regardless of its state. It uses the same
        /// sequential, case-sensitive matching and the same 'unknown-' fallback as toggleBtn, so a
        /// new feature key needs a branch here as well as in the other two lookups.
        /// </summary>
        private string featureDesc(string feature)
        {
            if(feature.Equals("log")) {
                return "Message archive";
            } else if(feature.Equals("adminacctacl")) {
                return "Access permissions for login account";
            } else if(feature.Equals("alwayscountmsgs")) {
                return "Always count exchanged messages";
            } else if(feature.Equals("indexer")) {
                return "Index each message and make it searchable";
            } else if(feature.Equals("txtreplace")) {
                return "Scan for and replace words in outgoing messages";
            } else if(feature.Equals("ipacl")) {
                return "Allow connections only from a controlled list of IP addresses";
            } else if(feature.Equals("aliashostname")) {
                return "Reports show internal user's machine name";
            } else if(feature.Equals("permission")) {
                return "IM Conversations";
            } else if(feature.Equals("msnallow")) {
                return "MSN IM Conversations";
            } else if(feature.Equals("aimallow")) {
                return "AOL and ICQ IM Conversations";
            } else if(feature.Equals("yimallow")) {
                return "Yahoo IM Conversations";
            } else if(feature.Equals("presence")) {
                return "Presence status logging";
            } else if(feature.Equals("socialnetwork")) {
                return "Social network or Connections tracking";
            } else if(feature.Equals("proxyd-socks4")) {
                return "Accept Socks4 Proxy connections";
            } else if(feature.Equals("ftpserver")) {
                return "Protect";
            } else if(feature.Equals("contentpolicy")) {
                return "User configurable security and message archiving";
            } else if(feature.Equals("contentnotif")) {
                return "Notification based on message content";
            } else if(feature.Equals("contentblock")) {
                return "Inspect and block message with objectionable content";
            } else if(feature.Equals("filetransfer")) {
                return "File Transfer";
            } else if(feature.Equals("filetransferaudit")) {
                return "File Transfer Auditing";
            } else if(feature.Equals("cam")) {
                return "Web Cam";
            } else if(feature.Equals("audio")) {
                return "Voice Chat";
            } else if(feature.Equals("game")) {
                return "Games";
            } else if(feature.Equals("notifsender")) {
                return "Notify logged in users about IM Session capability";
            } else if(feature.Equals("notifrecipient")) {
                return "Notify external contacts about unsecure IM Session";
            } else if(feature.Equals("suffixpeer")) {
                return "Contact name shows security status";
            } else if(feature.Equals("security")) {
                return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
            } else if(feature.Equals("periodicreport")) {
                return "Send email report of Instant messages exchanged";
            } else if(feature.Equals("loginaccts")) {
                return "Additional login accounts";
            } else if(feature.Equals("localiplock")) {
                return "Accept and manage IM from local machine only";
            } else if(feature.Equals("proxy")) {
                return "Inline service to secure and manage messaging";
            } else if(feature.Equals("upstreamproxy")) {
                return "Proxy server or direct internet conenction";
            }

            return "unknown-"+feature;
        }

        /// <summary>
        /// Returns the sentence describing what the current state means for a feature key. Unlike
        /// the other two lookups, these strings can carry inline HTML such as &lt;i&gt; tags.
        /// processRequest appends them unencoded, so any text added here must be valid markup.
        /// Matching and the 'unknown-' fallback follow toggleBtn.
        /// </summary>
        private string statusMsgDesc(string feature, bool enabled)
        {
            if(feature.Equals("log")) {
                return (enabled?"All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.":"IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.");
            } else if(feature.Equals("adminacctacl")) {
                return (enabled?"Login account can access all IM conversations, except those in the <i>Never</i> visible list":"Login account cannot access any IM conversation, except those in the <i>Always<i> visible list");
            } else if(feature.Equals("alwayscountmsgs")) {
                return (enabled?"Count of messages exchanged in a conversation increases even if messages are not archived.":"Count of messages in a conversation increases only if messages are archived.");
            } else if(feature.Equals("indexer")) {
                return (enabled?"Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted":"IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.");
            } else if(feature.Equals("txtreplace")) {
                return (enabled?"Each outgoing IM is scanned for specific words and text is replaced on match.":"Word replacement rules do not apply for outgoing messages.");
            } else if(feature.Equals("ipacl")) {
                return (enabled?"Incoming connections are only allowed from specific IP addresses.":"Incoming connections are allowed from all IP addresses.");
            } else if(feature.Equals("aliashostname")) {
                return (enabled?"Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.":"Reports do not have source machine information.");
            } else if(feature.Equals("permission")) {
                return (enabled?"All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.":"IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
            } else if(feature.Equals("msnallow")) {
                return (enabled?"All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.":"MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
            } else if(feature.Equals("aimallow")) {
                return (enabled?"All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.":"AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
            } else if(feature.Equals("yimallow")) {
                return (enabled?"All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.":"Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
            } else if(feature.Equals("presence")) {
                return (enabled?"Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.":"Presence status(Online/Offline/Away/Idle) is not logged.");
            } else if(feature.Equals("socialnetwork")) {
                return (enabled?"Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.":"Knowledge of connections or social network is not tracked. ");
            } else if(feature.Equals("proxyd-socks4")) {
                return (enabled?"IM applications can integrate with networkTwister SOCKS4 Proxy.":"Proxy connections are rejected.");
            } else if(feature.Equals("ftpserver")) {
                return (enabled?"Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.":"Access from your ftp client to server is audited and secured.");
            } else if(feature.Equals("contentpolicy")) {
                return (enabled?"Users can alter security and message archive policy for a conversation by sending 'special' messages.":"Users cannot alter the security or message archive policy.");
            } else if(feature.Equals("contentnotif")) {
                return (enabled?"Notify if users are exchanging messages with specified keywords.":"Content based notification is disabled.");
            } else if(feature.Equals("contentblock")) {
                return (enabled?"Block messages containing objectionable phrase.":"Do not block messages based on their content.");
            } else if(feature.Equals("filetransfer")) {
                return (enabled?"File Transfer is allowed, except if participant is in the <i>Never</i> allow list":"File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.");
            } else if(feature.Equals("filetransferaudit")) {
                return (enabled?"File Transfer Auditing is enabled":"File Transfer auditing is disabled");
            } else if(feature.Equals("cam")) {
                return (enabled?"Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.":"Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.");
            } else if(feature.Equals("audio")) {
                return (enabled?"Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.":"Voice Chat will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.");
            } else if(feature.Equals("game")) {
                return (enabled?"Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.":"Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.");
            } else if(feature.Equals("notifsender")) {
                return (enabled?"Users will be notified if IM conversations are either archived or logged":"Users will not be notified if IM Conversations are archived or logged");
            } else if(feature.Equals("notifrecipient")) {
                return (enabled?"Contacts will be notified if IM conversation is unsecure":"Contacts will not be notified if IM conversation is unsecure");
            } else if(feature.Equals("periodicreport")) {
                return (enabled?"Generate email report with Instant messages exchanged":"Do not send report of Instant messages");
            } else if(feature.Equals("loginaccts")) {
                return (enabled?"Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive":"Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.");
            } else if(feature.Equals("localiplock")) {
                return (enabled?"IM sessions from only local machine are accepted and managed":"IM Sessions from external machines are accepted and managed.");
            } else if(feature.Equals("proxy")) {
                return (enabled?"All IM communication goes through networkTwister. This allows administrators to apply IM policies":"IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.");
            } else if(feature.Equals("upstreamproxy")) {
                return (enabled?"Outgoing connections go through proxy server.":"Direct internet connection. No need to go through proxy server.");
            } else if(feature.Equals("suffixpeer")) {
                return (enabled?"Contact name has suffix '(security)' if messages are exchanged securely":"Contact name does not show security status");
            } else if(feature.Equals("security")) {
                return (enabled?"Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent":"Messsages are sent securely only if recipient can recieve secure messages");
            }
            return "unknown-"+feature;
        }

        /// <summary>
        /// Wraps db.getProxyServer so that a failed lookup does not abort page rendering: any
        /// exception is caught and discarded, and null is returned. Callers must therefore treat
        /// null as meaning either no record or a failed lookup, because the exception is neither
        /// logged nor rethrown.
        /// </summary>
        private DBIProxyServer getProxyServer(IMArchiveDB db, byte type)
        {
            DBIProxyServer ps = null;
            
            try
            {
                // type is passed through unchanged; processRequest supplies 48.
                ps = db.getProxyServer(type);
            }
            catch(Exception)
            {

            }

            return ps;
        }
    }
}
