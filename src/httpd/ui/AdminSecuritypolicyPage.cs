/*
 * Renders the admin page for the "security" feature into the supplied StringBuilder. The page has
 * a status header with a button that flips the feature's enabled flag, and a form that adds a
 * participant rule. Two tables follow, one for each of the config's two participant lists, with a
 * remove button on each row. A group form and table come last, inside an HTML comment.
 * processRequest reads the security config from ComponentRegistry once and derives every status
 * string and link from its enabled flag, and its link buttons all come from htmlbtn. The remaining
 * private helpers map a feature key to UI text by exact string match.
 */
using System;
using dorsalin.util;

using dorsalin.db;
using dorsalin.proxy;
using dorsalin.proxy.archive;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// Page handler built on BasePage. It writes output only by appending to the buffer it is
	/// given. The links and forms it emits send changes to other handlers (/conflogstatus,
	/// /confaddloglist, /confremoveloglist, /addintragroup, /rmintragroup) rather than applying
	/// them here.
	/// </summary>
	public class AdminSecuritypolicyPage : BasePage
	{
       
        /// <summary>
        /// Only reads configuration and writes markup; param supplies the tpl value that is echoed
        /// into the toggle link. A registry entry of another type throws InvalidCastException at
        /// its cast. A missing security-config entry makes isEnabled throw. Both happen before
        /// anything is appended to buf, so a failure leaves the buffer untouched.
        /// </summary>
        public override void  processRequest(IMArchiveDB db, string uri, string request, string user, System.Collections.Hashtable param, System.Text.StringBuilder buf)
        {
            db.getDB().setLocalEncoding(true);
            
            // Wraps the raw parameter table so tpl can be read as a typed value below.
            ConfigurationMap pmap = new ConfigurationMap(param);
            
            DBFeatureConfig curLogConfig = (DBFeatureConfig) ComponentRegistry.get("log-config");
            DBFeatureConfig curFTConfig = (DBFeatureConfig) ComponentRegistry.get("filetransfer-config");
            cFTAuditConf();
            cLoginAcctsConf();

            DBFeatureConfig curGameConfig = (DBFeatureConfig) ComponentRegistry.get("game-config");
            DBFeatureConfig curAudioConfig = (DBFeatureConfig) ComponentRegistry.get("audio-config");
            DBFeatureConfig curCamConfig = (DBFeatureConfig) ComponentRegistry.get("cam-config");
            
            DBFeatureConfig curNotifSenderConfig = (DBFeatureConfig) ComponentRegistry.get("notifsender-config");
            DBFeatureConfig curNotifRecipientConfig = (DBFeatureConfig) ComponentRegistry.get("notifrecipient-config");
            DBFeatureConfig curSuffixPeerConfig = (DBFeatureConfig) ComponentRegistry.get("suffixpeer-config");
            DBFeatureConfig curSecurityConfig = (DBFeatureConfig) ComponentRegistry.get("security-config");

            DBFeatureConfig curPermConfig = (DBFeatureConfig) ComponentRegistry.get("permission-config");
            DBFeatureConfig curContentConfig = (DBFeatureConfig) ComponentRegistry.get("contentpolicy-config");
            DBFeatureConfig curContentNotifConfig = (DBFeatureConfig) ComponentRegistry.get("contentnotif-config");
	        DBFeatureConfig curReportGenConfig = (DBFeatureConfig) ComponentRegistry.get("periodicreport-config");

            DBFeatureConfig curPresenceConfig = (DBFeatureConfig) ComponentRegistry.get("presence-config");
            DBFeatureConfig curSocialNetConfig = (DBFeatureConfig) ComponentRegistry.get("socialnetwork-config");


            DBFeatureConfig ftpConfig = (DBFeatureConfig) ComponentRegistry.get("ftpserver-config");
            
            // tpl is read without a default. It is URL-encoded into the toggle link below, so a
            // template name containing & or spaces stays a single query value.
            string curTPL = pmap.get("tpl").getString();
            
            DBFeatureConfig cConf;
            string curStatus;
            string featureTitle;
            string statusMsg;
            string opStatus;
            bool cEnabled;
            System.Collections.ArrayList[] alwaysNeverList;
		    // Headings for the two listing tables, indexed like alwaysNeverList. Entry 0 labels
		    // the first list and entry 1 the second, and the loop further down pairs them purely
		    // by position.
		    string[] lText = new string[2];
			lText[0]="always secured";
			lText[1]="secured if possible";
            
            // Every status string below comes from one enabled flag read once, so header,
            // explanation and toggle link always agree. Example: with enabled true, curStatus is
            // "Always secure" and opStatus is "Secure as per recipient capability"; with enabled
            // false the pair is reversed. opStatus names the state the button switches to, not the
            // current one.
            cConf = curSecurityConfig;
            cEnabled = cConf.isEnabled();
            curStatus = cEnabled? "Always secure" : "Secure as per recipient capability";
            featureTitle = "Secure messages as per recipient capability or force secure message exchange";
            statusMsg = cEnabled? "Messages are sent securely if recipient can recieve secure messages in their IM client, otherwise a link to communicate via secure web interface is sent" : "Messages are secured only if recipient has the capabilty to recieve secure messages";
            opStatus = cEnabled? "Secure as per recipient capability" : "Always secure";
            // Must hold at least two lists, since indexes 0 and 1 are read in the loop below, and
            // every item must be an AccountID. Fewer lists throw IndexOutOfRangeException, a null
            // list throws NullReferenceException, and any other item type throws
            // InvalidCastException at the cast.
            alwaysNeverList = cConf.getAlwaysAndNeverList();
            
            // Header block: title with current status, the explanation for that status, a fixed
            // note, then a row holding the toggle button. Full-width rows use colspan 2 so the
            // last row can split into label and button.
            buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
            buf.Append("<tr><td colspan=2><font class=\"subheading\">");
            buf.Append(TypeConv.toString(featureTitle));
            buf.Append("</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>");
            buf.Append(TypeConv.toString(curStatus));                                  
            buf.Append("</b>&nbsp;&nbsp;&nbsp;<font size=\"-2\"><i>(MSN and AOL only)</i></font></td></tr>");            
            buf.Append("<tr><td colspan=2>");
            buf.Append(TypeConv.toString(statusMsg));
            buf.Append("</td></tr>");
            buf.Append("<tr><td colspan=2><b>Note</b>: For 'always secure' policy, if the external recipient does not have networkTwister installed, a link is sent to enable secure communication via web interface. Secure messages are relayed to your IM client through a delegate IM account whose name starts with 'DorsaLinSecure'. You may need to add this delegate IM Account to your contact list to enable secure message exchange.</td></tr>");
            buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
            // The link carries the opposite of the current flag; C# writes bools as
            // "True"/"False". Example: with enabled true and tpl admin_securitypolicy, the query
            // is status=False&feature=security&tpl=admin_securitypolicy. tpl is URL-encoded here,
            // and htmlbtn then attribute-encodes the whole link, so the & separators appear as
            // &amp; in the markup and the browser decodes them back.
            buf.Append(TypeConv.toString(htmlbtn(opStatus, "/conflogstatus?status=" + (!cEnabled) + "&feature=" + "security" + "&tpl=" + System.Web.HttpUtility.UrlEncode(curTPL))));
            buf.Append("</td></tr>");
            buf.Append("</table>");
            
            buf.Append("<br>");
            buf.Append("<br>");
            
            // The form submits feature=security, a fixed tpl of admin_securitypolicy, the
            // participant fields written by participantselect and the chosen always value to
            // /confaddloglist. The tpl here is a literal, not the tpl read from the request.
            buf.Append("<form action=\"/confaddloglist\" name=\"memberform\">");
            buf.Append("<input type=\"hidden\" name=\"feature\" value=\"" + "security" + "\">");
            buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_securitypolicy\">");
            buf.Append("<font class=\"subheading\">Rules to Control Security Policy</font>");
            buf.Append("<br>");
            buf.Append("&nbsp;&nbsp;Specify participant of an IM Conversations and security policy for the Conversation.");
            buf.Append("<table cellpadding=\"1\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">");
            // Passes this same buf, so whatever participantselect writes lands inside this
            // three-column table, after its opening tag and before the Action row. It has to emit
            // table rows for the markup to nest correctly.
            call(db, "participantselect", request, user, param, buf);
            buf.Append("<tr><td>Action&nbsp;</td><td>:</td>");
            buf.Append("<td>");
            // always is posted as the string "true" or "false". The "false" option comes first, so
            // it is selected by default and the reset button returns to it.
            buf.Append("<select name=\"always\">");
            buf.Append("<option value=\"false\">Secure only if participants can exchange messages securely</option>");
            buf.Append("<option value=\"true\">Force secure message exchange&nbsp;&nbsp;</option>");
            buf.Append("</select>");
            buf.Append("</td>");
            buf.Append("</tr>");
            // Submit and reset share one row spanning all three columns of the rule table (label,
            // colon, control).
            buf.Append("<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Submit\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>");
            buf.Append("</table>");
            buf.Append("</form>");
                                              
            // Two passes, one per list. Pass 0 renders alwaysNeverList[0] under "always secured"
            // and pass 1 renders alwaysNeverList[1] under "secured if possible". An empty list
            // still gets its heading and header row, just with no data rows.
            for (int i = 0; i < 2; i++)
            {
                buf.Append("<br>");
                buf.Append("<font class=\"subheading\">IM Conversations with these participants are &nbsp;");
                buf.Append(TypeConv.toString(lText[i]));
                buf.Append("</font>");
                buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\">");
                buf.Append("<tr bgcolor=\"#eeeeee\">");
                buf.Append("<td width=\"10%\"><b>IM</b></td><td><b>Participant</b></td><td><b>Action</b></td>");
                buf.Append("</tr>");
                // Fetched once per list and reused for every row to turn an AccountID into the
                // name shown in the Participant column.
                MsgArchive msgArchiveEntry = LookupCapability.cArchive();
                
                // Rows follow the list's own order. Nothing here sorts or removes duplicates, so
                // an account present twice in a list gets two rows.
                for (int j = 0; j < alwaysNeverList[i].Count; j++)
                {
                    AccountID userEntry = (AccountID) alwaysNeverList[i][j];
                    buf.Append("<tr>");
                    // The protocol value selects the icon file by name. For example, a protocol of
                    // msn loads /webui/msn.gif.
                    buf.Append("<td><img src=\"/webui/" + TypeConv.toString(userEntry.getProtocol()) + ".gif\" border=\"0\"></td>");
                    buf.Append("<td>");
                    // The displayed name is whatever getIDOrFriendlyName returns, HTML-encoded so
                    // that characters such as < or & in a friendly name show literally instead of
                    // altering the cell markup.
                    buf.Append(System.Web.HttpUtility.HtmlEncode(TypeConv.toString(msgArchiveEntry.getIDOrFriendlyName(userEntry))));
                    buf.Append("</td>");
                    buf.Append("<td>");
                    // The remove link identifies the entry only by protocol, user id and
                    // feature=security, and the same form of link is built in both passes. So the
                    // request to /confremoveloglist does not say which of the two lists the row
                    // came from.
                    buf.Append(TypeConv.toString(htmlbtn("Remove", "/confremoveloglist?protocol=" + userEntry.getProtocol() + "&name=" + userEntry.getUserid() + "&feature=" + "security" + "&tpl=admin_securitypolicy")));
                    buf.Append("</td>");
                    buf.Append("</tr>");
                }
                buf.Append("</table>");
            }
            
            // Everything appended from here to the closing marker at the end of the method is
            // inside an HTML comment. The group form and table are in the response but a browser
            // does not render them.
            buf.Append("<!--");
            // These values are shared by the add form and the remove links below, so feature and
            // template stay the same for adding and removing a group.
            string title="Conversations within these groups are Always secure";
            string feature="security";
            string tplid="admin_securitypolicy";
            cConf = curSecurityConfig;
            buf.Append("<br><br>");
            buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
            buf.Append("<tr><td><font class=\"subheading\">" + TypeConv.toString(title) + "</td></tr>");
            buf.Append("<tr><td>");
            buf.Append("<form action=\"/addintragroup\">");
            buf.Append("<input type=\"hidden\" name=\"feature\" value=\"" + TypeConv.toString(feature) + "\">");
            buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"" + TypeConv.toString(tplid) + "\">");
            buf.Append("<table><tr>");
            buf.Append("<td>");
            buf.Append("<select name=\"id\">");
            // Built once and reused for both group queries, so the dropdown and the linked-group
            // table come out in the same name order.
            ChainedComparator sortByGroupname = new DBGroupComparator().add("name", true);
            // Every group in the database becomes an option whose value is its ID. The form posts
            // that ID as id, with feature and tpl, to /addintragroup.
            DBGroup[] groupList = db.getGroups(sortByGroupname);
            for (int i = 0; i < groupList.Length; i++)
            {
                buf.Append("<option value=\"" + TypeConv.toString(groupList[i].getID()) + "\">" + TypeConv.toString(groupList[i].getName()) + "</option>");
            }
            buf.Append("</select>");
            buf.Append("</td>");
            buf.Append("<td><input type=\"submit\" value=\"Add group\"></td>");
            buf.Append("</tr>");
            buf.Append("</table>");
            buf.Append("</td></tr></table>");
            
            buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\">");
            buf.Append("<tr bgcolor=\"#eeeeee\"><td width=\"10%\"><b>Group</b></td><td><b>Action</td></tr>");
            // Only groups linked to the security config's ID are listed. Each row's remove link
            // sends that group's ID with the same feature and tpl to /rmintragroup.
            DBGroup[] list = db.getGroupLinks(cConf.getID(), sortByGroupname);
            for (int i = 0; i < list.Length; i++)
            {
                buf.Append("<tr><td>");
                buf.Append(TypeConv.toString(list[i].getName()));
                buf.Append("</td><td>");
                buf.Append(TypeConv.toString(htmlbtn("Remove", "/rmintragroup?id=" + list[i].getID() + "&feature=" + feature + "&tpl=" + tplid)));
                buf.Append("</td></tr>");
            }
            buf.Append("</table>");
            buf.Append("<br>");
            // Closes the HTML comment opened before the group section; anything appended after
            // this line would render again.
            buf.Append("-->");
        }

        /// <summary>
        /// Builds a link styled as a button from a left-edge image, a repeated centre fill and a
        /// right-edge image, plus a blank spacer cell, all inside its own one-row table so it fits
        /// in a table cell. The link is attribute-encoded, so a?x=1&amp;y=2 is written as
        /// a?x=1&amp;amp;y=2. The text is inserted as given, and the callers here pass plain
        /// labels.
        /// </summary>
        private string htmlbtn(string text, string link)
        {
            System.Text.StringBuilder stringToReturn = new System.Text.StringBuilder();


            // Zero padding and spacing keep the three image cells flush, so the edges join the
            // centre fill seamlessly.
            stringToReturn.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            stringToReturn.Append("<tr>");
            stringToReturn.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
            stringToReturn.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;"
                                + "<a href=\"" + System.Web.HttpUtility.HtmlAttributeEncode(link) + "\" class=\"button_link\">" + text + "</a>"
                                + "&#160;</td>");
            
            stringToReturn.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            // A fixed 5-pixel blank cell after the right edge separates this button from whatever
            // follows it in the same row.
            stringToReturn.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
            stringToReturn.Append("</tr>");
            stringToReturn.Append("</table>");
            return stringToReturn.ToString();
        }
        /// <summary>
        /// Same markup as htmlbtn, except the anchor's onClick returns confirmRemove(). A false
        /// result from that script cancels the browser's navigation, so the link is followed only
        /// when it returns true. The page that includes this output must define confirmRemove.
        /// </summary>
        private string removebtn(string text, string link)
        {
            System.Text.StringBuilder stringToReturn = new System.Text.StringBuilder();
            stringToReturn.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            stringToReturn.Append("<tr>");
            stringToReturn.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
            stringToReturn.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;" + 
            "<a href=\"" + System.Web.HttpUtility.HtmlAttributeEncode(link) + "\" class=\"button_link\" onClick=\"return confirmRemove()\">"
                               + text + "</a>"+ "&#160;</td>");
            stringToReturn.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
            stringToReturn.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
            stringToReturn.Append("</tr>");
            stringToReturn.Append("</table>");
            return stringToReturn.ToString();
        }
        
        /// <summary>
        /// Maps a feature key and its current enabled flag to the label for the button that flips
        /// it. The label names the action, so enabled false mostly yields an enable-style label and
        /// true a disable-style one. Keys are checked in order with exact, case-sensitive Equals.
        /// Any key matching none, including null, returns "unknown-" plus the key: "Log" gives
        /// "unknown-Log" and null gives "unknown-".
        /// </summary>
        private string toggleBtn(string feature, bool enabled)
        {
            if ("log".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("alwayscountmsgs".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("indexer".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("txtreplace".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("ipacl".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("aliashostname".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("adminacctacl".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("permission".Equals(feature))
            {
                // permission, filetransfer, cam, audio, game and periodicreport use
                // feature-specific wording instead of the plain Enable/Disable pair, so the label
                // says what is being switched.
                if (!enabled)
                    return "Enable IM";
                else
                    return "Disable IM";
            }
            else if ("msnallow".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("aimallow".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("yimallow".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("contentpolicy".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("contentnotif".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("contentblock".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("filetransfer".Equals(feature))
            {
                if (!enabled)
                    return "Allow File Transfer";
                else
                    return "Disable File Transfer";
            }
            else if ("filetransferaudit".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("presence".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("socialnetwork".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("proxyd-socks4".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("ftpserver".Equals(feature))
            {
                // For ftpserver the labels name modes rather than on and off. false offers
                // "Protect server access" and true offers "Protect client access".
                if (!enabled)
                    return "Protect server access";
                else
                    return "Protect client access";
            }
            else if ("cam".Equals(feature))
            {
                if (!enabled)
                    return "Enable Web Cam";
                else
                    return "Disable Web Cam";
            }
            else if ("audio".Equals(feature))
            {
                if (!enabled)
                    return "Enable Voice Chat";
                else
                    return "Disable Voice Chat";
            }
            else if ("game".Equals(feature))
            {
                if (!enabled)
                    return "Enable Games";
                else
                    return "Disable Games";
            }
            else if ("notifsender".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("notifrecipient".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("periodicreport".Equals(feature))
            {
                if (!enabled)
                    return "Enable email report";
                else
                    return "Disable email report";
            }
            else if ("loginaccts".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("localiplock".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("proxy".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            }
            else if ("upstreamproxy".Equals(feature))
            {
                // For upstreamproxy, false offers "Proxy Server" and true offers "Direct
                // Connection". So enabled here corresponds to traffic going through the upstream
                // proxy, matching the statusMsgDesc text for true.
                if (!enabled)
                    return "Proxy Server";
                else
                    return "Direct Connection";
            }
            else if ("suffixpeer".Equals(feature))
            {
                if (!enabled)
                    return "Enable";
                else
                    return "Disable";
            } else if ("security".Equals(feature))
            {
                // These labels differ in wording from the opStatus strings processRequest builds
                // for the same feature, so editing one set does not change the other.
                if (!enabled)
                    return "Always Secure";
                else
                    return "Secure if recipient IM client accepts secured message";
            }
            else
                return "unknown-" + feature;
        }
        /// <summary>
        /// Returns a fixed title for a feature key, whatever its state. Matching uses the same
        /// exact, case-sensitive comparison as toggleBtn, in a different key order. Any unmatched
        /// key, including null, returns "unknown-" plus the key.
        /// </summary>
        private string featureDesc(string feature)
        {
            if ("log".Equals(feature))
                return "Message archive";
            else if ("adminacctacl".Equals(feature))
                return "Access permissions for login account";
            else if ("alwayscountmsgs".Equals(feature))
                return "Always count exchanged messages";
            else if ("indexer".Equals(feature))
                return "Index each message and make it searchable";
            else if ("txtreplace".Equals(feature))
                return "Scan for and replace words in outgoing messages";
            else if ("ipacl".Equals(feature))
                return "Allow connections only from a controlled list of IP addresses";
            else if ("aliashostname".Equals(feature))
                return "Reports show internal user's machine name";
            else if ("permission".Equals(feature))
                return "IM Conversations";
            else if ("msnallow".Equals(feature))
                return "MSN IM Conversations";
            else if ("aimallow".Equals(feature))
                return "AOL and ICQ IM Conversations";
            else if ("yimallow".Equals(feature))
                return "Yahoo IM Conversations";
            else if ("presence".Equals(feature))
                return "Presence status logging";
            else if ("socialnetwork".Equals(feature))
                return "Social network or Connections tracking";
            else if ("proxyd-socks4".Equals(feature))
                return "Accept Socks4 Proxy connections";
            else if ("ftpserver".Equals(feature))
                return "Protect";
            else if ("contentpolicy".Equals(feature))
                return "User configurable security and message archiving";
            else if ("contentnotif".Equals(feature))
                return "Notification based on message content";
            else if ("contentblock".Equals(feature))
                return "Inspect and block message with objectionable content";
            else if ("filetransfer".Equals(feature))
                return "File Transfer";
            else if ("filetransferaudit".Equals(feature))
                return "File Transfer Auditing";
            else if ("cam".Equals(feature))
                return "Web Cam";
            else if ("audio".Equals(feature))
                return "Voice Chat";
            else if ("game".Equals(feature))
                return "Games";
            else if ("notifsender".Equals(feature))
                return "Notify logged in users about IM Session capability";
            else if ("notifrecipient".Equals(feature))
                return "Notify external contacts about unsecure IM Session";
            else if ("suffixpeer".Equals(feature))
                return "Contact name shows security status";
            else if ("security".Equals(feature))
                return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
            else if ("periodicreport".Equals(feature))
                return "Send email report of Instant messages exchanged";
            else if ("loginaccts".Equals(feature))
                return "Additional login accounts";
            else if ("localiplock".Equals(feature))
                return "Accept and manage IM from local machine only";
            else if ("proxy".Equals(feature))
                return "Inline service to secure and manage messaging";
            else if ("upstreamproxy".Equals(feature))
                return "Proxy server or direct internet conenction";

            else
                return "unknown-" + feature;
        }
        /// <summary>
        /// Returns the sentence that describes what the feature currently does for the given flag;
        /// toggleBtn instead names the action that would change it. Several results contain
        /// &lt;i&gt; markup, so they must be appended without HTML encoding to render as intended.
        /// Unmatched keys return "unknown-" plus the key.
        /// </summary>
        private string statusMsgDesc(string feature, bool enabled)
        {
            if ("log".Equals(feature))
            {
                // For list-based features the pair describes a default with an exception list.
                // false means off except for participants on the Always list, and true means on
                // except for those on the Never list.
                if (!enabled)
                    return "IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";
                else
                    return "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.";
            }
            else if ("adminacctacl".Equals(feature))
            {
                if (!enabled)
                    return "Login account cannot access any IM conversation, except those in the <i>Always<i> visible list";
                else
                    return "Login account can access all IM conversations, except those in the <i>Never</i> visible list";
            }
            else if ("alwayscountmsgs".Equals(feature))
            {
                if (!enabled)
                    return "Count of messages in a conversation increases only if messages are archived.";
                else
                    return "Count of messages exchanged in a conversation increases even if messages are not archived.";
            }
            else if ("indexer".Equals(feature))
            {
                if (!enabled)
                    return "IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.";
                else
                    return "Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted";
            }
            else if ("txtreplace".Equals(feature))
            {
                if (!enabled)
                    return "Word replacement rules do not apply for outgoing messages.";
                else
                    return "Each outgoing IM is scanned for specific words and text is replaced on match.";
            }
            else if ("ipacl".Equals(feature))
            {
                if (!enabled)
                    return "Incoming connections are allowed from all IP addresses.";
                else
                    return "Incoming connections are only allowed from specific IP addresses.";
            }
            else if ("aliashostname".Equals(feature))
            {
                if (!enabled)
                    return "Reports do not have source machine information.";
                else
                    return
                        "Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.";
            }
            else if ("permission".Equals(feature))
            {
                if (!enabled)
                    return "IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                else
                    return "All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
            }
            else if ("msnallow".Equals(feature))
            {
                if (!enabled)
                    return "MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                else
                    return "All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
            }
            else if ("aimallow".Equals(feature))
            {
                if (!enabled)
                    return "AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                else
                    return "All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
            }
            else if ("yimallow".Equals(feature))
            {
                if (!enabled)
                    return "Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                else
                    return "All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
            }
            else if ("presence".Equals(feature))
            {
                if (!enabled)
                    return "Presence status(Online/Offline/Away/Idle) is not logged.";
                else
                    return "Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.";
            }
            else if ("socialnetwork".Equals(feature))
            {
                if (!enabled)
                    return "Knowledge of connections or social network is not tracked. ";
                else
                    return
                        "Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.";
            }
            else if ("proxyd-socks4".Equals(feature))
            {
                // proxyd-socks4, ftpserver, proxy and upstreamproxy describe connection handling
                // rather than message policy, but follow the same false/true pairing as the rest.
                if (!enabled)
                    return "Proxy connections are rejected.";
                else
                    return "IM applications can integrate with networkTwister SOCKS4 Proxy.";
            }
            else if ("ftpserver".Equals(feature))
            {
                if (!enabled)
                    return "Access from your ftp client to server is audited and secured.";
                else
                    return "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.";
            }
            else if ("contentpolicy".Equals(feature))
            {
                if (!enabled)
                    return "Users cannot alter the security or message archive policy.";
                else
                    return "Users can alter security and message archive policy for a conversation by sending 'special' messages.";
            }
            else if ("contentnotif".Equals(feature))
            {
                if (!enabled)
                    return "Content based notification is disabled.";
                else
                    return "Notify if users are exchanging messages with specified keywords.";
            }
            else if ("contentblock".Equals(feature))
            {
                if (!enabled)
                    return "Do not block messages based on their content.";
                else
                    return "Block messages containing objectionable phrase.";
            }
            else if ("filetransfer".Equals(feature))
            {
                if (!enabled)
                    return "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.";
                else
                    return "File Transfer is allowed, except if participant is in the <i>Never</i> allow list";
            }
            else if ("filetransferaudit".Equals(feature))
            {
                if (!enabled)
                    return "File Transfer auditing is disabled";
                else
                    return "File Transfer Auditing is enabled";
            }
            else if ("cam".Equals(feature))
            {
                if (!enabled)
                    return
                        "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.";
                else
                    return
                        "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.";
            }
            else if ("audio".Equals(feature))
            {
                if (!enabled)
                    return
                        "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";
                else
                    return
                        "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.";
            }
            else if ("game".Equals(feature))
            {
                if (!enabled)
                    return
                        "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.";
                else
                    return
                        "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.";
            }
            else if ("notifsender".Equals(feature))
            {
                if (!enabled)
                    return "Users will not be notified if IM Conversations are archived or logged";
                else
                    return "Users will be notified if IM conversations are either archived or logged";
            }
            else if ("notifrecipient".Equals(feature))
            {
                if (!enabled)
                    return "Contacts will not be notified if IM conversation is unsecure";
                else
                    return "Contacts will be notified if IM conversation is unsecure";
            }
            else if ("periodicreport".Equals(feature))
            {
                if (!enabled)
                    return "Do not send report of Instant messages";
                else
                    return "Generate email report with Instant messages exchanged";
            }
            else if ("loginaccts".Equals(feature))
            {
                if (!enabled)
                    return
                        "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.";
                else
                    return
                        "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive";
            }
            else if ("localiplock".Equals(feature))
            {
                if (!enabled)
                    return "IM Sessions from external machines are accepted and managed.";
                else
                    return "IM sessions from only local machine are accepted and managed";
            }
            else if ("proxy".Equals(feature))
            {
                if (!enabled)
                    return
                        "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.";
                else
                    return "All IM communication goes through networkTwister. This allows administrators to apply IM policies";
            }
            else if ("upstreamproxy".Equals(feature))
            {
                if (!enabled)
                    return "Direct internet connection. No need to go through proxy server.";
                else
                    return "Outgoing connections go through proxy server.";
            }
            else if ("suffixpeer".Equals(feature))
            {
                if (!enabled)
                    return "Contact name does not show security status";
                else
                    return "Contact name has suffix '(security)' if messages are exchanged securely";
            }
            else if ("security".Equals(feature))
            {
                if (!enabled)
                    return "Messsages are sent securely only if recipient can recieve secure messages";
                else
                    return
                        "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent";
            }
            else
                return "unknown-" + feature;
        }
	}
}
