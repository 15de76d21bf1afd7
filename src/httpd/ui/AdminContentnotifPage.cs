/*
 * Renders the admin HTML fragment for content-based notification: a status header with a toggle
 * button, a table of keyword rules with a Remove link per rule, a form to add a rule, and a form
 * holding the email delivery settings. processRequest reads the feature's enabled flag from the
 * "contentnotif-config" entry in ComponentRegistry, and reads the email settings and serialized
 * rules from db.getEmailNotif(). It then appends markup to the caller's StringBuilder in page
 * order. toggleBtn, featureDesc and statusMsgDesc map a feature key to display text, and htmlbtn
 * wraps a label and link in an image-framed button table. Changes leave the page as GET requests
 * to /conflogstatus, /contentnotifrule and /contentnotifemail.
 */
namespace dorsalin.httpd.ui {

using System.Collections;
using System.Net;
using System.Text;


using dorsalin.db;
using dorsalin.framework;

using DBEmailNotif = dorsalin.db.DBEmailNotif;
using ContentNotifRuleColl = dorsalin.proxy.archive.ContentNotifRuleColl;
using ContentNotifRule = dorsalin.proxy.archive.ContentNotifRule;

using Buffer = dorsalin.util.Buffer;
using Helper = dorsalin.util.Helper;
using TypeConv = dorsalin.util.TypeConv;

/// <summary>
/// Handles one admin page request by appending HTML to a buffer the caller supplies. The class
/// holds no fields, so each call works only from the db handle, the request parameters and the
/// component registry.
/// </summary>
public class AdminContentnotifPage : BasePage {

/// <summary>
/// Output is appended, not returned: buf may already hold markup, and this method only adds to its
/// end. The fragment has no html or body wrapper, so the caller places it inside a larger page. Its
/// inputs are param (for tpl), db for the stored notification settings and the registry for the
/// enabled flag.
/// </summary>
public override void processRequest(IMArchiveDB db,
                           string uri,
                           string request,
                           string user,
                           Hashtable param,
                           StringBuilder buf)
{
        // This is set on the underlying database object before getEmailNotif reads the stored
        // settings further down, so that read happens with the setting in force.
        db.getDB().setLocalEncoding(true);

        // Wraps the raw request parameters so that tpl can be read by name below.
        ConfigurationMap confMap = new ConfigurationMap(param);

        // determine feature configurations

        DBFeatureConfig logTc = (DBFeatureConfig) ComponentRegistry.get("log-config");
        DBFeatureConfig fileTransferTc = (DBFeatureConfig) ComponentRegistry.get("filetransfer-config");

        DBFeatureConfig fileTransferAuditTc = cFTAuditConf();

        DBFeatureConfig loginAccts = cLoginAcctsConf();
        
        DBFeatureConfig gameTc = (DBFeatureConfig) ComponentRegistry.get("game-config");
        DBFeatureConfig audioTc = (DBFeatureConfig) ComponentRegistry.get("audio-config");
        DBFeatureConfig camTc = (DBFeatureConfig) ComponentRegistry.get("cam-config");
        DBFeatureConfig notifSenderTc = (DBFeatureConfig) ComponentRegistry.get("notifsender-config");
        DBFeatureConfig notifRecipTc = (DBFeatureConfig) ComponentRegistry.get("notifrecipient-config");
        DBFeatureConfig suffixPeerTc = (DBFeatureConfig) ComponentRegistry.get("suffixpeer-config");
        DBFeatureConfig securityTc = (DBFeatureConfig) ComponentRegistry.get("security-config");
        DBFeatureConfig permissionTc = (DBFeatureConfig) ComponentRegistry.get("permission-config");
        DBFeatureConfig contentPolicyTc = (DBFeatureConfig) ComponentRegistry.get("contentpolicy-config"); 
        DBFeatureConfig contentNotifTc = (DBFeatureConfig) ComponentRegistry.get("contentnotif-config"); 
        DBFeatureConfig periodicReportTc = (DBFeatureConfig) ComponentRegistry.get("periodicreport-config"); 

        DBFeatureConfig presenceTc = (DBFeatureConfig) ComponentRegistry.get("presence-config");
        DBFeatureConfig socialNetworkTc = (DBFeatureConfig) ComponentRegistry.get("socialnetwork-config");

        DBFeatureConfig ftpServerTc = (DBFeatureConfig) ComponentRegistry.get("ftpserver-config");

        // process this request
        string tpl = confMap.get("tpl").getString();

        // Only the content notification config drives this page. tc is the alias the status lines
        // read, so pointing the page at another feature means changing tc and the feature key
        // together.
        DBFeatureConfig tc = contentNotifTc;
        bool enabled = tc.isEnabled();
        // stat is the plain status word shown in bold after the heading.
        string stat = enabled? "Enabled" : "Disabled";
        // This key must match the "contentnotif" branches in toggleBtn, featureDesc and
        // statusMsgDesc, or all three return "unknown-" text. It also serves as the anchor name
        // and as the feature parameter of the toggle link.
        string feature = "contentnotif";
        string featurehdr = featureDesc(feature);
        string statusmsg = statusMsgDesc(feature, enabled);
        // Worked example: when the feature is enabled, stat is "Enabled", statusmsg is "Notify if
        // users are exchanging messages with specified keywords." and the button label is
        // "Disable". When it is disabled they are "Disabled", "Content based notification is
        // disabled." and "Enable".
        string desc = toggleBtn(feature, enabled);

        // fetch current values for this config
        DBEmailNotif email = db.getEmailNotif();

        // The stored frequency unit is a one-letter code. The three comparisons are exact and case
        // sensitive, so at most one of minsel, hrssel and daysel becomes "SELECTED". A value such
        // as "M" or "" matches none of them, and the browser then shows the first option, Minutes.
        // getFreqqual must not return null, because Equals is called on its result.
        string freqquallabel = email.getFreqqual();
        string minsel = freqquallabel.Equals("m")? "SELECTED" : "";
        string hrssel = freqquallabel.Equals("h")? "SELECTED" : "";
        string daysel = freqquallabel.Equals("d")? "SELECTED" : "";

        // parse rules
        Buffer tmpbuf = Buffer.wrap(Helper.getBytes(email.getRules()));
        // The stored rules come back from getEmailNotif as one string. That string is turned into
        // bytes, wrapped in a Buffer and parsed by ContentNotifRuleColl.read into named rules.
        ContentNotifRuleColl rulecoll = new ContentNotifRuleColl();
        rulecoll.read(tmpbuf);
        // The order of this array sets the row order of the rules table. Each name is looked up
        // again in the loop below.
        string[] rulenames = rulecoll.getRuleNames();

        // Header block: an anchor named after the feature key so the section can be reached by URL
        // fragment, then the feature title with its current status word, the explanatory sentence
        // and the toggle button.
        buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
        buf.Append("<tr><td colspan=2><a name=\"");
        buf.Append(TypeConv.toString(feature));
        buf.Append("\"/><font class=\"subheading\">");
        buf.Append(TypeConv.toString(featurehdr));
        buf.Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>");
        buf.Append(TypeConv.toString(stat));
        buf.Append("</b></td></tr>");
        buf.Append("<tr><td colspan=2>");
        // statusmsg is appended without HTML encoding, because statusMsgDesc texts for several
        // features carry <i> markup that is meant to render.
        buf.Append(TypeConv.toString(statusmsg));
        buf.Append("</td></tr>");
        // The status parameter comes from concatenating a bool, which in C# gives "True" or
        // "False". With enabled true, the href reads
        // /conflogstatus?status=False&amp;feature=contentnotif&amp;tpl= followed by tpl as
        // received. tpl is echoed back so the toggle returns to the same template, and it is not
        // URL-encoded here.
        buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
        // The link carries the opposite of the current state, so following it always flips the
        // feature rather than setting a fixed value. The whole URL goes through htmlbtn, which
        // HTML-encodes it, so the '&' separators come out as "&amp;" in the href.
        buf.Append(TypeConv.toString(htmlbtn(desc, "/conflogstatus?status=" + (!enabled) + "&feature=" + feature + "&tpl=" + tpl)));
        buf.Append("</td></tr>");
        buf.Append("</table>");

        buf.Append("<br>");
        buf.Append("<br>");

        buf.Append("<font class=\"subheading\">Notification rules</font><br>");
        // The page text says a match on any one rule triggers a notification. This page only lists
        // and edits rules; it does not evaluate them.
        buf.Append("A notification is sent if messages in a conversation matches any one of following rules.");
        // The table has one row per parsed rule and three columns. With no stored rules, only the
        // grey heading row is emitted.
        buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\" bordercolor=\"lightgrey\">");
        buf.Append("<tr bgcolor=\"#eeeeee\"><td><b>Identifier</b></td><td><b>Keywords</b></td><td><b>Action</b></td></tr>");
        for (int ctr = 0; ctr < rulenames.Length; ++ctr) {
                // Each name comes from getRuleNames of the same collection, so the lookup uses a
                // name that read() has just produced.
                ContentNotifRule r = rulecoll.getRule(rulenames[ctr]);
                buf.Append("<tr><td nowrap>");
                // Rule names and keywords come from stored data, so they are HTML-encoded before
                // they go into the cell; a name such as a<b shows as literal text.
                buf.Append(WebUtility.HtmlEncode(TypeConv.toString(r.getName())));
                buf.Append("</td><td>");
                // Helper.join turns the keyword list into one display string, and the whole joined
                // string is encoded, separators included.
                buf.Append(WebUtility.HtmlEncode(TypeConv.toString(Helper.join(r.getKeywords()))));
                buf.Append("</td><td align=left>");
                // The name is URL-parameter encoded first so it travels as a single query value,
                // and htmlbtn then HTML-encodes the whole link for the href attribute. This row
                // uses htmlbtn, so the link has no confirmRemove handler and a click sends the
                // remove request straight away.
                buf.Append(TypeConv.toString(htmlbtn("Remove", "/contentnotifrule?action=remove&name=" + Helper.urlParamEncode(r.getName()))));
                buf.Append("</td></tr>");
        }
        buf.Append("</table>");

        buf.Append("<br>");

        buf.Append("<font class=\"subheading\">Add new rule</font>");
        // The form has no method attribute, so the browser submits it by GET. It sends name and
        // keywords as query parameters to /contentnotifrule with no action parameter, unlike the
        // Remove links.
        buf.Append("<form action=\"/contentnotifrule\">");
        buf.Append("<table>");
        // The field name "name" becomes the query key the browser sends. Both inputs start empty
        // on every render.
        buf.Append("<tr><td>Rule identifier (single word)</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"name\" size=\"20\" value=\"\"></td></tr>");
        buf.Append("<tr><td>Keywords</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"keywords\" size=\"40\" value=\"\"></td></tr>");
        buf.Append("<tr><td colspan=3><input type=submit value=\"Add Rule\"></td></tr>");
        buf.Append("</table>");
        buf.Append("</form>");

        buf.Append("<br><br>");


        buf.Append("<font class=\"subheading\">Notification mechanism</font><br>");
        buf.Append("An email notification is sent if there is rule match. Please specify email server, from, to, subject and frequency of notification message.");
        // This form is also submitted by GET. The field names server, from, to, subject, freq and
        // freqqual are the query keys sent to /contentnotifemail.
        buf.Append("<form action=\"/contentnotifemail\">");
        buf.Append("<table>");
        // Each current value is HTML-encoded before it goes inside a double-quoted value
        // attribute. WebUtility.HtmlEncode turns a double quote into &quot;, so a subject
        // containing quotes cannot end the attribute early.
        buf.Append("<tr><td>Email Server</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"server\" size=\"25\" value=\"");
        buf.Append(WebUtility.HtmlEncode(TypeConv.toString(email.getServer())));
        buf.Append("\"></td></tr>");
        buf.Append("<tr><td>From Address</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"from\" size=\"25\" value=\"");
        buf.Append(WebUtility.HtmlEncode(TypeConv.toString(email.getFrom())));
        buf.Append("\"></td></tr>");
        buf.Append("<tr><td>To Address</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"to\" size=\"25\" value=\"");
        buf.Append(WebUtility.HtmlEncode(TypeConv.toString(email.getTo())));
        buf.Append("\"></td></tr>");
        buf.Append("<tr><td>Subject</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"subject\" size=\"25\" value=\"");
        buf.Append(WebUtility.HtmlEncode(TypeConv.toString(email.getSubject())));
        buf.Append("\"></td></tr>");
        buf.Append("<tr><td>Frequency</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"freq\" size=\"10\" value=\"");
        // freq is shown as stored and paired with the unit selector below; for example, 15 with
        // Minutes.
        buf.Append(WebUtility.HtmlEncode(TypeConv.toString(email.getFreq())));
        buf.Append("\">&nbsp;&nbsp;");
        buf.Append("<select name=\"freqqual\">");
        // Each option gets its marker directly after the closing quote of its value. With freqqual
        // "h", the output is <option value="h"SELECTED> Hours, and the other two options get an
        // empty string. The option elements are left unclosed, which HTML allows.
        buf.Append("<option value=\"m\"");
        buf.Append(TypeConv.toString(minsel));
        buf.Append("> Minutes");
        buf.Append("<option value=\"h\"");
        buf.Append(TypeConv.toString(hrssel));
        buf.Append("> Hours");
        buf.Append("<option value=\"d\"");
        buf.Append(TypeConv.toString(daysel));
        buf.Append("> Days");
        buf.Append("</select>");
        buf.Append("</td></tr>");
        buf.Append("<tr><td colspan=3><input type=submit value=\"Update notification\"></td></tr>");
        buf.Append("</table>");
        buf.Append("</form>");
}


/// <summary>
/// Builds a one-row table that draws a button from a left-edge image, a tiled centre image and a
/// right-edge image, plus a spacer cell; the link sits in the centre cell. link is HTML-encoded for
/// the href, but text is inserted as-is, so text is treated as markup and callers pass fixed
/// labels. The image paths are relative (./webui/...), so they resolve against the URL of the page
/// that shows the button.
/// </summary>
string htmlbtn(string text, string link) {
        StringBuilder buf = new StringBuilder();
        buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
        buf.Append("<tr>");
        buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
        buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
        buf.Append("<a href=\""+WebUtility.HtmlEncode(link)+"\" class=\"button_link\">"+text+"</a>");
        buf.Append("&#160;</td>");
        buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
        buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
        buf.Append("</tr>");
        buf.Append("</table>");
        return buf.ToString();

}


/// <summary>
/// Produces the same markup as htmlbtn, except that the anchor has onClick="return
/// confirmRemove()". The browser cancels navigation when that handler returns false. Like htmlbtn,
/// it encodes link but not text.
/// </summary>
string removebtn(string text, string link) {
        StringBuilder buf = new StringBuilder();
        buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
        buf.Append("<tr>");
        buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
        buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
        buf.Append("<a href=\""+WebUtility.HtmlEncode(link)+"\" class=\"button_link\" onClick=\"return confirmRemove()\">"+text+"</a>");
        buf.Append("&#160;</td>");
        buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
        buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
        buf.Append("</tr>");
        buf.Append("</table>");
        return buf.ToString();
}


/// <summary>
/// Returns the label for the button that flips a feature: the label names the action a click
/// performs, not the current state. Keys are compared with exact, case-sensitive equality in a
/// fixed sequence, and the first match returns. Most keys give "Enable" when off and "Disable" when
/// on, while some use their own wording. An unknown key yields "unknown-" plus the key, for example
/// "unknown-foo". A null feature throws, because Equals is called on it.
/// </summary>
string toggleBtn(string feature, bool enabled) {


        if (feature.Equals("log")) {
                if (!enabled) {
                        return "Enable";
                } else {
                        return "Disable";
                }
        } 


        if (feature.Equals("alwayscountmsgs")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }

        if (feature.Equals("indexer")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }

        if (feature.Equals("txtreplace")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }

        
        if (feature.Equals("ipacl")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }


        if (feature.Equals("aliashostname")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }


        if (feature.Equals("adminacctacl")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }


        if (feature.Equals("permission")) {
                if (enabled) {
                        // permission is the plain on/off toggle whose label mentions IM: "Disable
                        // IM" or "Enable IM".
                        return "Disable IM";
                } else {
                        return "Enable IM";
                }
        }

        if (feature.Equals("msnallow")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }


        if (feature.Equals("aimallow")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }


        if (feature.Equals("yimallow")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }


        if (feature.Equals("contentpolicy")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }
        

        if (feature.Equals("contentnotif")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }

        
        if (feature.Equals("contentblock")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }
        

        if (feature.Equals("filetransfer")) {
                if (!enabled) {
                        return "Allow File Transfer";
                } else {
                        return "Disable File Transfer";
                }
        }
        

        if (feature.Equals("filetransferaudit")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }


        if (feature.Equals("presence")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        } 


        if (feature.Equals("socialnetwork")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }
        

        if (feature.Equals("proxyd-socks4")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }


        if (feature.Equals("ftpserver")) {
                // For ftpserver, both labels name a protection mode rather than on or off: off
                // shows "Protect server access" and on shows "Protect client access".
                if (!enabled) {
                        return "Protect server access";
                } else {
                        return "Protect client access";
                }
        }


        if (feature.Equals("cam")) {
                if (!enabled) {
                        return "Enable Web Cam";
                } else {
                        return "Disable Web Cam";
                }
        }


        if (feature.Equals("audio")) {
                if (!enabled) {
                        return "Enable Voice Chat";
                } else {
                        return "Disable Voice Chat";
                }
        }


        if (feature.Equals("game")) {
                if (!enabled) {
                        return "Enable Games";
                } else {
                        return "Disable Games";
                }
        }


        if (feature.Equals("notifsender")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }


        if (feature.Equals("notifrecipient")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }

        if (feature.Equals("periodicreport")) {
                if (!enabled) {
                        return "Enable email report";
                } else {
                        return "Disable email report";
                }
        }


        if (feature.Equals("loginaccts")) {
                if (!enabled) {
                        return "Enable";
                } else {
                        return "Disable";
                }
        }


        if (feature.Equals("localiplock")) {
                if (!enabled) {
                        return "Enable";
                } else {
                        return "Disable";
                }
        }


        if (feature.Equals("proxy")) {
                if (!enabled) {
                        return "Enable";
                } else {
                        return "Disable";
                }
        }


        if (feature.Equals("upstreamproxy")) {
                // Here enabled means outgoing traffic goes through a proxy server, as
                // statusMsgDesc describes. The label names the mode a click switches to, so on
                // shows "Direct Connection".
                if (!enabled) {
                        return "Proxy Server";
                } else {
                        return "Direct Connection";
                }
        }


        if (feature.Equals("suffixpeer")) {
                if (enabled) {
                        return "Disable";
                } else {
                        return "Enable";
                }
        }

        if (feature.Equals("security")) {
                // As with upstreamproxy, the label names the other mode: off shows "Always
                // Secure", and on shows the conditional wording.
                if (!enabled) {
                        return "Always Secure";
                } else {
                        return "Secure if recipient IM client accepts secured message";
                }
        }


        // Reached only when no key above matched, so a new feature needs its own branch here as
        // well as in featureDesc and statusMsgDesc.
        return "unknown-"+feature;

} // toggleBtn


/// <summary>
/// Maps a feature key to the heading shown before the status word. It uses the same exact-match
/// chain and "unknown-" fallback as toggleBtn, and it ignores the enabled state. For "contentnotif"
/// it returns "Notification based on message content". The result is appended without HTML
/// encoding, so it is written as markup.
/// </summary>
string featureDesc(string feature) {


        if (feature.Equals("log")) {
                return "Message archive";
        } 


        if (feature.Equals("adminacctacl")) {
                return "Access permissions for login account";
        } 


        if (feature.Equals("alwayscountmsgs")) {
                return "Always count exchanged messages";
        } 


        if (feature.Equals("indexer")) {
                return "Index each message and make it searchable";
        }


        if (feature.Equals("txtreplace")) {
                return "Scan for and replace words in outgoing messages";
        }


        if (feature.Equals("ipacl")) {
                return "Allow connections only from a controlled list of IP addresses";
        }


        if (feature.Equals("aliashostname")) {
                return "Reports show internal user's machine name";
        }


        if (feature.Equals("permission")) {
                return "IM Conversations";
        } 


        if (feature.Equals("msnallow")) {
                return "MSN IM Conversations";
        } 


        if (feature.Equals("aimallow")) {
                return "AOL and ICQ IM Conversations";
        } 


        if (feature.Equals("yimallow")) {
                return "Yahoo IM Conversations";
        } 


        if (feature.Equals("presence")) {
                return "Presence status logging";
        } 


        if (feature.Equals("socialnetwork")) {
                return "Social network or Connections tracking";
        }


        if (feature.Equals("proxyd-socks4")) {
                return "Accept Socks4 Proxy connections";
        }


        // ftpserver gets only the word "Protect". In the header format processRequest uses, this
        // reads as "Protect : Enabled".
        if (feature.Equals("ftpserver")) {
                return "Protect";
        } 


        if (feature.Equals("contentpolicy")) {
               return "User configurable security and message archiving";
        }


        if (feature.Equals("contentnotif")) {
               return "Notification based on message content";
        }


        if (feature.Equals("contentblock")) {
               return "Inspect and block message with objectionable content";
        }


        if (feature.Equals("filetransfer")) {
               return "File Transfer";
        }


        if (feature.Equals("filetransferaudit")) {
               return "File Transfer Auditing";
        }


        if (feature.Equals("cam")) {
               return "Web Cam";
        }


        if (feature.Equals("audio")) {
               return "Voice Chat";
        }


        if (feature.Equals("game")) {
               return "Games";
        }


        if (feature.Equals("notifsender")) {
                return "Notify logged in users about IM Session capability";
        } 
        



        if (feature.Equals("notifrecipient")) {
                return "Notify external contacts about unsecure IM Session";
        }


        if (feature.Equals("suffixpeer")) {
                return "Contact name shows security status";
        } 


        if (feature.Equals("security")) {
                return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
        }


        if (feature.Equals("periodicreport")) {
                return "Send email report of Instant messages exchanged";
        } 


        if (feature.Equals("loginaccts")) {
                return "Additional login accounts";
        } 


        if (feature.Equals("localiplock")) {
                return "Accept and manage IM from local machine only";
        } 


        if (feature.Equals("proxy")) {
                return "Inline service to secure and manage messaging";
        } 


        if (feature.Equals("upstreamproxy")) {
                return "Proxy server or direct internet conenction";
        } 


        return "unknown-"+feature;

} // featureDesc


/// <summary>
/// Returns the sentence that explains what the current state means, chosen by key and enabled flag.
/// Keys are checked in sequence with exact equality, and unknown keys give "unknown-" plus the key.
/// Several texts embed &lt;i&gt; tags and are meant to be inserted as HTML, which is why
/// processRequest appends the result unencoded. Many texts describe a default with an exception
/// list: off means blocked or not archived unless a participant is on an Always list, and on means
/// allowed unless a participant is on a Never list.
/// </summary>
string statusMsgDesc(string feature, bool enabled) {


        if (feature.Equals("log")) {
                if (!enabled) {
                        return "IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";
                } else {
                        return "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.";
                }
        } 

        if (feature.Equals("adminacctacl")) {
                if (!enabled) {
                        return "Login account cannot access any IM conversation, except those in the <i>Always<i> visible list";
                } else {
                        return "Login account can access all IM conversations, except those in the <i>Never</i> visible list";
                }
        } 


        if (feature.Equals("alwayscountmsgs")) {
                if (!enabled) {
                        return "Count of messages in a conversation increases only if messages are archived.";
                } else {
                        return "Count of messages exchanged in a conversation increases even if messages are not archived.";
                }
        } 


        if (feature.Equals("indexer")) {
                if (!enabled) {
                        return "IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.";
                } else {
                        return "Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted";
                }
        }

        if (feature.Equals("txtreplace")) {
                if (!enabled) {
                        return "Word replacement rules do not apply for outgoing messages.";
                } else {
                        return "Each outgoing IM is scanned for specific words and text is replaced on match.";
                }
        }


        if (feature.Equals("ipacl")) {
                if (!enabled) {
                        return "Incoming connections are allowed from all IP addresses.";
                } else {
                        return "Incoming connections are only allowed from specific IP addresses.";
                }
        }

        
        if (feature.Equals("aliashostname")) {
                if (!enabled) {
                        return "Reports do not have source machine information.";
                } else {
                        return "Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.";
                }
        }
        

        if (feature.Equals("permission")) {
                if (!enabled) {
                        return "IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                } else {
                        return "All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
                }
        } 


        if (feature.Equals("msnallow")) {
                if (!enabled) {
                        return "MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                } else {
                        return "All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
                }
        } 


        if (feature.Equals("aimallow")) {
                if (!enabled) {
                        return "AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                } else {
                        return "All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
                }
        } 


        if (feature.Equals("yimallow")) {
                if (!enabled) {
                        return "Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
                } else {
                        return "All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
                }
        } 


        if (feature.Equals("presence")) {
                if (!enabled) {
                        return "Presence status(Online/Offline/Away/Idle) is not logged.";
                } else {
                        return "Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.";
                }
        } 


        if (feature.Equals("socialnetwork")) {
                if (!enabled) {
                        return "Knowledge of connections or social network is not tracked. ";
                } else {
                        return "Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.";
                }
        }


        if (feature.Equals("proxyd-socks4")) {
                if (!enabled) {
                        return "Proxy connections are rejected.";
                } else {
                        return "IM applications can integrate with networkTwister SOCKS4 Proxy.";
                }
        }


        if (feature.Equals("ftpserver")) {
                if (!enabled) {
                        return "Access from your ftp client to server is audited and secured.";
                } else {
                        return "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.";
                }
        } 


        if (feature.Equals("contentpolicy")) {
                if (!enabled) {
                        return "Users cannot alter the security or message archive policy.";
                } else {
                        return "Users can alter security and message archive policy for a conversation by sending 'special' messages.";
                }
        }
        

        // This is the branch processRequest reaches, since it always passes the literal
        // "contentnotif".
        if (feature.Equals("contentnotif")) {
                if (!enabled) {
                        return "Content based notification is disabled.";
                } else {
                        return "Notify if users are exchanging messages with specified keywords.";
                }
        }
        

        if (feature.Equals("contentblock")) {
                if (!enabled) {
                        return "Do not block messages based on their content.";
                } else {
                        return "Block messages containing objectionable phrase.";
                }
        }


        if (feature.Equals("filetransfer")) {
                if (!enabled) {
                        return "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.";
                } else {
                        return "File Transfer is allowed, except if participant is in the <i>Never</i> allow list";
                }
        }
        

        if (feature.Equals("filetransferaudit")) {
                if (!enabled) {
                        return "File Transfer auditing is disabled";
                } else {
                        return "File Transfer Auditing is enabled";
                }
        }


        if (feature.Equals("cam")) {
                if (!enabled) {
                        return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.";
                } else {
                        return "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.";
                }
        }


        if (feature.Equals("audio")) {
                if (!enabled) {
                        return "Voice Chat will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";
                } else {
                        return "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.";
                }
        }


        if (feature.Equals("game")) {
                if (!enabled) {
                        return "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.";
                } else {
                        return "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.";
                }
        }


        if (feature.Equals("notifsender")) {
                if (!enabled) {
                        return "Users will not be notified if IM Conversations are archived or logged";
                } else {
                        return "Users will be notified if IM conversations are either archived or logged";
                }
        }
        


        if (feature.Equals("notifrecipient")) {
                if (!enabled) {
                        return "Contacts will not be notified if IM conversation is unsecure";
                } else {
                        return "Contacts will be notified if IM conversation is unsecure";
                }
        }


        if (feature.Equals("periodicreport")) {
                if (!enabled) {
                        return "Do not send report of Instant messages";
                } else {
                        return "Generate email report with Instant messages exchanged";
                }
        }


        if (feature.Equals("loginaccts")) {
                if (!enabled) {
                        return "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.";
                } else {
                        return "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive";
                }
        } 


        if (feature.Equals("localiplock")) {
                if (!enabled) {
                        return "IM Sessions from external machines are accepted and managed.";
                } else {
                        return "IM sessions from only local machine are accepted and managed";
                }
        } 


        if (feature.Equals("proxy")) {
                if (!enabled) {
                        return "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.";
                } else {
                        return "All IM communication goes through networkTwister. This allows administrators to apply IM policies";
                }
        } 

        // Here enabled means outgoing connections go through a proxy server. These texts match the
        // inverted labels toggleBtn gives for the same key.
        if (feature.Equals("upstreamproxy")) {
                if (!enabled) {
                        return "Direct internet connection. No need to go through proxy server.";
                } else {
                        return "Outgoing connections go through proxy server.";
                }
        } 


        if (feature.Equals("suffixpeer")) {
                if (!enabled) {
                        return "Contact name does not show security status";
                } else {
                        return "Contact name has suffix '(security)' if messages are exchanged securely";
                }
        } 

        if (feature.Equals("security")) {
                if (!enabled) {
                        return "Messsages are sent securely only if recipient can recieve secure messages";
                } else {
                        return "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent";
                }
        }


        // Same fallback form as in toggleBtn and featureDesc, so a key missing from all three
        // shows "unknown-" text in each place.
        return "unknown-"+feature;



} // statusMsgDesc

} // class AdminContentnotifPage

} // namespace dorsalin.httpd.ui
