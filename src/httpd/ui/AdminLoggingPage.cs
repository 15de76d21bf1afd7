/*
 * Renders the admin page for archiving and logging settings as HTML appended to the caller's
 * buffer. Four features (social network, presence, always-count, indexer) each get the same block:
 * a heading, the current state, an explanation and a toggle button. The log feature gets that
 * block plus more controls. Those are a form for adding participants to its Always/Never archive
 * lists, a table per list with remove links, and a group picker with a table of linked groups.
 * Three lookup methods turn a feature key and its enabled flag into the heading, the explanation
 * and the button label. processRequest joins them in a fixed order, with each toggle link sending
 * the opposite of the current state.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using dorsalin.framework;
using dorsalin.proxy;
using dorsalin.proxy.archive;
using dorsalin.db;
using dorsalin.util;

namespace dorsalin.httpd.ui
{
  /// <summary>
  /// Writes no page header or footer, only the body sections. The caller supplies the StringBuilder
  /// and owns whatever surrounds this output.
  /// </summary>
  public class AdminLoggingPage : BasePage
  {
    /// <summary>
    /// Makes one query-string value by running any object through Convert.ToString and
    /// percent-encoding the result. A null or empty result returns "" directly, so
    /// Uri.EscapeDataString is never given a null argument, which would throw
    /// ArgumentNullException.
    /// </summary>
    private static String urlParam(Object value)
    {
      String s = Convert.ToString(value);
      // Encoding stops spaces, ampersands and equals signs inside a value from splitting the
      // query. For example, "a b&c" becomes "a%20b%26c", which the receiving handler reads back as
      // one parameter.
      return String.IsNullOrEmpty(s) ? "" : Uri.EscapeDataString(s);
    }
    
    
    /// <summary>
    /// Draws an image-styled button as a one-row table of four cells: left cap image, a text cell
    /// filled by a background image, right cap image, and a spacer. The link is HTML-encoded for
    /// the href attribute, but the label text is inserted as given, so callers pass fixed labels.
    /// </summary>
    private String htmlbtn(String text, String link)
    {
      StringBuilder buf = new StringBuilder();
      buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
      buf.Append("<tr>");
      buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
      buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
      // HTML-encoding the href turns "&feature=" into "&amp;feature=", which is valid attribute
      // markup that the browser decodes back before following the link. Percent-encoding of
      // individual values is separate and must already be done by the caller through urlParam.
      buf.Append("<a href=\"" + WebUtility.HtmlEncode(link) + "\" class=\"button_link\">" + text + "</a>");
      buf.Append("&#160;</td>");
      buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
      // This trailing spacer cell keeps a 5-pixel gap after the button when buttons sit next to
      // other content.
      buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
      buf.Append("</tr>");
      buf.Append("</table>");
      return buf.ToString();
    }
    
    
    private String removebtn(String text, String link)
    {
      StringBuilder buf = new StringBuilder();
      buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
      buf.Append("<tr>");
      buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
      buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
      buf.Append("<a href=\"" + WebUtility.HtmlEncode(link) + "\" class=\"button_link\" onClick=\"return confirmRemove()\">" + text + "</a>");
      buf.Append("&#160;</td>");
      buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
      buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
      buf.Append("</tr>");
      buf.Append("</table>");
      return buf.ToString();
    }
    
    
    /// <summary>
    /// Returns the label for the toggle button, which names the action a click performs rather than
    /// the current state. So enabled=true yields "Disable" and enabled=false yields "Enable" for
    /// the generic features. Keys are matched case-sensitively with ordinal String.Equals, a null
    /// feature throws NullReferenceException, and any unmatched key returns "unknown-" plus the key
    /// so a missing mapping shows up on the page.
    /// </summary>
    private String toggleBtn(String feature, bool enabled)
    {
      if (feature.Equals("log"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("alwayscountmsgs"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("indexer"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("txtreplace"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("ipacl"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("aliashostname"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("adminacctacl"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("permission"))
      {
	// The permission block controls IM conversations as a whole, so its labels carry the word IM
	// instead of the bare Enable/Disable.
	if (!enabled) 
	  return ("Enable IM");
	else 
	  return ("Disable IM");
      }
      else if (feature.Equals("msnallow"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("aimallow"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("yimallow"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("contentpolicy"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("contentnotif"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("contentblock"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("filetransfer"))
      {
	// File transfer uses Allow wording when off, matching the Always/Never allow lists described
	// in statusMsgDesc for the same key.
	if (!enabled) 
	  return ("Allow File Transfer");
	else 
	  return ("Disable File Transfer");
      }
      else if (feature.Equals("filetransferaudit"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("presence"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("socialnetwork"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("proxyd-socks4"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("ftpserver"))
      {
	// For this key the flag picks between two protection modes rather than switching a feature
	// off. Both labels therefore name a mode: false offers server access protection and true
	// offers client access protection.
	if (!enabled) 
	  return ("Protect server access");
	else 
	  return ("Protect client access");
      }
      else if (feature.Equals("cam"))
      {
	if (!enabled) 
	  return ("Enable Web Cam");
	else 
	  return ("Disable Web Cam");
      }
      else if (feature.Equals("audio"))
      {
	if (!enabled) 
	  return ("Enable Voice Chat");
	else 
	  return ("Disable Voice Chat");
      }
      else if (feature.Equals("game"))
      {
	if (!enabled) 
	  return ("Enable Games");
	else 
	  return ("Disable Games");
      }
      else if (feature.Equals("notifsender"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("notifrecipient"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("periodicreport"))
      {
	if (!enabled) 
	  return ("Enable email report");
	else 
	  return ("Disable email report");
      }
      else if (feature.Equals("loginaccts"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("localiplock"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("proxy"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("upstreamproxy"))
      {
	// The label names the connection mode a click switches to. While the flag is false (direct
	// connection) the button reads "Proxy Server", and while it is true it reads "Direct
	// Connection".
	if (!enabled) 
	  return ("Proxy Server");
	else 
	  return ("Direct Connection");
      }
      else if (feature.Equals("suffixpeer"))
      {
	if (!enabled) 
	  return ("Enable");
	else 
	  return ("Disable");
      }
      else if (feature.Equals("security"))
      {
	// Both labels are security policies rather than on/off actions. While enabled, the button
	// offers the conditional policy that depends on the recipient's IM client.
	if (!enabled) 
	  return ("Always Secure");
	else 
	  return ("Secure if recipient IM client accepts secured message");
      }
      
      else return ("unknown-" + feature);
    }
    
    
    /// <summary>
    /// Returns the heading text for a feature, which depends only on the key and not on the enabled
    /// flag. processRequest shows it before the colon and the current state, and also reuses it to
    /// title the log rules form. An unmatched key returns "unknown-" plus the key, as in the other
    /// two lookups.
    /// </summary>
    private String featureDesc(String feature)
    {
      // Each key is compared for exact equality, so the order of these checks differs from
      // toggleBtn without changing any result.
      if (feature.Equals("log"))
	return ("Message archive");
      else if (feature.Equals("adminacctacl"))
	return ("Access permissions for login account");
      else if (feature.Equals("alwayscountmsgs"))
	return ("Always count exchanged messages");
      else if (feature.Equals("indexer"))
	return ("Index each message and make it searchable");
      else if (feature.Equals("txtreplace"))
	return ("Scan for and replace words in outgoing messages");
      else if (feature.Equals("ipacl"))
	return ("Allow connections only from a controlled list of IP addresses");
      else if (feature.Equals("aliashostname"))
	return ("Reports show internal user's machine name");
      else if (feature.Equals("permission"))
	return ("IM Conversations");
      else if (feature.Equals("msnallow"))
	return ("MSN IM Conversations");
      else if (feature.Equals("aimallow"))
	return ("AOL and ICQ IM Conversations");
      else if (feature.Equals("yimallow"))
	return ("Yahoo IM Conversations");
      else if (feature.Equals("presence"))
	return ("Presence status logging");
      else if (feature.Equals("socialnetwork"))
	return ("Social network or Connections tracking");
      else if (feature.Equals("proxyd-socks4"))
	return ("Accept Socks4 Proxy connections");
      else if (feature.Equals("ftpserver"))
	return ("Protect");
      else if (feature.Equals("contentpolicy"))
	return ("User configurable security and message archiving");
      else if (feature.Equals("contentnotif"))
	return ("Notification based on message content");
      else if (feature.Equals("contentblock"))
	return ("Inspect and block message with objectionable content");
      else if (feature.Equals("filetransfer"))
	return ("File Transfer");
      else if (feature.Equals("filetransferaudit"))
	return ("File Transfer Auditing");
      else if (feature.Equals("cam"))
	return ("Web Cam");
      else if (feature.Equals("audio"))
	return ("Voice Chat");
      else if (feature.Equals("game"))
	return ("Games");
      else if (feature.Equals("notifsender"))
	return ("Notify logged in users about IM Session capability");
      else if (feature.Equals("notifrecipient"))
	return ("Notify external contacts about unsecure IM Session");
      else if (feature.Equals("suffixpeer"))
	return ("Contact name shows security status");
      else if (feature.Equals("security"))
	return ("Always secure messages or secure only if recipient can accept secured messages in their IM client");
      else if (feature.Equals("periodicreport"))
	return ("Send email report of Instant messages exchanged");
      else if (feature.Equals("loginaccts"))
	return ("Additional login accounts");
      else if (feature.Equals("localiplock"))
	return ("Accept and manage IM from local machine only");
      else if (feature.Equals("proxy"))
	return ("Inline service to secure and manage messaging");
      else if (feature.Equals("upstreamproxy"))
	return ("Proxy server or direct internet conenction");
      
      else return ("unknown-" + feature);
    }
    
    
    /// <summary>
    /// Returns the explanation shown under each heading for the current state. Several texts
    /// contain markup such as &lt;i&gt;, and the caller appends them without HTML-encoding so the
    /// tags render. For the archive and allow features, false describes deny-by-default with an
    /// Always exception list, and true describes allow-by-default with a Never exception list.
    /// </summary>
    private String statusMsgDesc(String feature, bool enabled)
    {
      if (feature.Equals("log"))
      {
	// This pairing matches the log form and tables rendered later. Disabled archiving still
	// archives Always-list participants, and enabled archiving still skips Never-list
	// participants.
	if (!enabled) return ("IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.");
	else return ("All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.");
      }
      else if (feature.Equals("adminacctacl"))
      {
	if (!enabled) return ("Login account cannot access any IM conversation, except those in the <i>Always</i> visible list");
	else return ("Login account can access all IM conversations, except those in the <i>Never</i> visible list");
      }
      else if (feature.Equals("alwayscountmsgs"))
      {
	if (!enabled) return ("Count of messages in a conversation increases only if messages are archived.");
	else return ("Count of messages exchanged in a conversation increases even if messages are not archived.");
      }
      else if (feature.Equals("indexer"))
      {
	if (!enabled) return ("IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.");
	else return ("Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted");
      }
      else if (feature.Equals("txtreplace"))
      {
	if (!enabled) return ("Word replacement rules do not apply for outgoing messages.");
	else return ("Each outgoing IM is scanned for specific words and text is replaced on match.");
      }
      else if (feature.Equals("ipacl"))
      {
	if (!enabled) return ("Incoming connections are allowed from all IP addresses.");
	else return ("Incoming connections are only allowed from specific IP addresses.");
      }
      else if (feature.Equals("aliashostname"))
      {
	if (!enabled) return ("Reports do not have source machine information.");
	else return ("Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.");
      }
      else if (feature.Equals("permission"))
      {
	if (!enabled) return ("IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
	else return ("All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.");
      }
      else if (feature.Equals("msnallow"))
      {
	if (!enabled) return ("MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
	else return ("All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.");
      }
      else if (feature.Equals("aimallow"))
      {
	if (!enabled) return ("AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
	else return ("All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.");
      }
      else if (feature.Equals("yimallow"))
      {
	if (!enabled) return ("Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.");
	else return ("All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.");
      }
      else if (feature.Equals("presence"))
      {
	if (!enabled) return ("Presence status(Online/Offline/Away/Idle) is not logged.");
	else return ("Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.");
      }
      else if (feature.Equals("socialnetwork"))
      {
	if (!enabled) return ("Knowledge of connections or social network is not tracked. ");
	else return ("Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.");
      }
      else if (feature.Equals("proxyd-socks4"))
      {
	if (!enabled) return ("Proxy connections are rejected.");
	else return ("IM applications can integrate with networkTwister SOCKS4 Proxy.");
      } 
      else if (feature.Equals("ftpserver"))
      {
	// As in toggleBtn, the flag for this key chooses which side of the FTP connection is audited
	// and secured, rather than turning auditing off.
	if (!enabled) return ("Access from your ftp client to server is audited and secured.");
	else return ("Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.");
      }
      else if (feature.Equals("contentpolicy"))
      {
	if (!enabled) return ("Users cannot alter the security or message archive policy.");
	else return ("Users can alter security and message archive policy for a conversation by sending 'special' messages.");
      }
      else if (feature.Equals("contentnotif"))
      {
	if (!enabled) return ("Content based notification is disabled.");
	else return ("Notify if users are exchanging messages with specified keywords.");
      }
      else if (feature.Equals("contentblock"))
      {
	if (!enabled) return ("Do not block messages based on their content.");
	else return ("Block messages containing objectionable phrase.");
      }
      else if (feature.Equals("filetransfer"))
      {
	if (!enabled) return ("File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.");
	else return ("File Transfer is allowed, except if participant is in the <i>Never</i> allow list");
      }
      else if (feature.Equals("filetransferaudit"))
      {
	if (!enabled) return ("File Transfer auditing is disabled");
	else return ("File Transfer Auditing is enabled");
      }
      else if (feature.Equals("cam"))
      {
	if (!enabled) return ("Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.");
	else return ("Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.");
      }
      else if (feature.Equals("audio"))
      {
	if (!enabled) return ("Voice Chat will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.");
	else return ("Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.");
      }
      else if (feature.Equals("game"))
      {
	if (!enabled) return ("Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.");
	else return ("Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.");
      }
      else if (feature.Equals("notifsender"))
      {
	if (!enabled) return ("Users will not be notified if IM Conversations are archived or logged");
	else return ("Users will be notified if IM conversations are either archived or logged");
      }
      else if (feature.Equals("notifrecipient"))
      {
	if (!enabled) return ("Contacts will not be notified if IM conversation is unsecure");
	else return ("Contacts will be notified if IM conversation is unsecure");
      }
      
      else if (feature.Equals("periodicreport"))
      {
	if (!enabled) return ("Do not send report of Instant messages");
	else return ("Generate email report with Instant messages exchanged");
      }
      else if (feature.Equals("loginaccts"))
      {
	if (!enabled) return ("Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.");
	else return ("Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive");
      }
      else if (feature.Equals("localiplock"))
      {
	if (!enabled) return ("IM Sessions from external machines are accepted and managed.");
	else return ("IM sessions from only local machine are accepted and managed");
      }
      else if (feature.Equals("proxy"))
      {
	if (!enabled) return ("IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.");
	else return ("All IM communication goes through networkTwister. This allows administrators to apply IM policies");
      }
      else if (feature.Equals("upstreamproxy"))
      {
	// The flag reports whether outgoing connections go through a proxy server. False means a
	// direct internet connection.
	if (!enabled) return ("Direct internet connection. No need to go through proxy server.");
	else return ("Outgoing connections go through proxy server.");
      }
      else if (feature.Equals("suffixpeer"))
      {
	if (!enabled) return ("Contact name does not show security status");
	else return ("Contact name has suffix '(security)' if messages are exchanged securely");
      }
      else if (feature.Equals("security"))
      {
	// The two texts describe the two security policies that toggleBtn offers for the same key.
	if (!enabled) return ("Messsages are sent securely only if recipient can recieve secure messages");
	else return ("Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent");
      }
      
      else return ("unknown-" + feature);
    }
    
    
    /// <summary>
    /// Appends the page body in a fixed order: the social network, presence, always-count and
    /// indexer blocks, then the log block, the log rules form, the Always and Never tables, and
    /// finally the group picker and linked groups. Every toggle link carries status set to the
    /// negation of the current isEnabled. A bool concatenated into a string prints as "True" or
    /// "False", so an enabled feature links with status=False.
    /// </summary>
    public override void processRequest(IMArchiveDB db, String uri, String request, String user, Hashtable param, StringBuilder buf)
    {
      // Called before any database reads so that the group names and archive names read later in
      // this request are fetched with local encoding set.
      db.getDB().setLocalEncoding(true);
      
      // Wraps the raw request Hashtable so parameters can be read through get(name).getString().
      ConfigurationMap @params = new ConfigurationMap(param);
      // Each feature configuration is looked up by its registry name and cast to DBFeatureConfig.
      // A registered component of another type makes the cast throw InvalidCastException before
      // any output is written.
      DBFeatureConfig log_c = (DBFeatureConfig) ComponentRegistry.get("log-config");
      DBFeatureConfig filetransfer_c = (DBFeatureConfig) ComponentRegistry.get("filetransfer-config");
      // File transfer audit and login account settings come from helper calls rather than from
      // registry names.
      DBFeatureConfig filetransferaudit_c = cFTAuditConf();
      DBFeatureConfig logins_c = cLoginAcctsConf();
      DBFeatureConfig game_c = (DBFeatureConfig) ComponentRegistry.get("game-config");
      DBFeatureConfig audio_c = (DBFeatureConfig) ComponentRegistry.get("audio-config");
      DBFeatureConfig cam_c = (DBFeatureConfig) ComponentRegistry.get("cam-config");
      DBFeatureConfig notifsender_c = (DBFeatureConfig) ComponentRegistry.get("notifsender-config");
      DBFeatureConfig notifrecip_c = (DBFeatureConfig) ComponentRegistry.get("notifrecipient-config");
      DBFeatureConfig suffix_c = (DBFeatureConfig) ComponentRegistry.get("suffixpeer-config");
      DBFeatureConfig security_c = (DBFeatureConfig) ComponentRegistry.get("security-config");
      DBFeatureConfig perm_c = (DBFeatureConfig) ComponentRegistry.get("permission-config");
      DBFeatureConfig contentPolicy_c = (DBFeatureConfig) ComponentRegistry.get("contentpolicy-config");
      DBFeatureConfig contentNotif_c = (DBFeatureConfig) ComponentRegistry.get("contentnotif-config");
      DBFeatureConfig periodicReport_c = (DBFeatureConfig) ComponentRegistry.get("periodicreport-config");
      DBFeatureConfig presence_c = (DBFeatureConfig) ComponentRegistry.get("presence-config");
      DBFeatureConfig socialnetwork_c = (DBFeatureConfig) ComponentRegistry.get("socialnetwork-config");
      DBFeatureConfig proxyd_socks4_c = (DBFeatureConfig) ComponentRegistry.get("ftpserver-config");
      
      // The incoming tpl value is percent-encoded once and appended to every toggle link. A null
      // or empty value produces an empty "tpl=" parameter instead of failing.
      String nav_tpl = urlParam(@params.get("tpl").getString());

      //social network
      DBFeatureConfig config = socialnetwork_c;
      // Each block follows the same pattern: a display word from isEnabled, then the feature key,
      // then the three lookups keyed by it. All five locals are reassigned in every block so no
      // text carries over from the previous feature.
      String currStatus = config.isEnabled() ? "Enabled" : "Disabled";
      String feature = "socialnetwork";
      String status_desc = featureDesc(feature);
      String status_msg = this.statusMsgDesc(feature, config.isEnabled());
      String btn_txt = toggleBtn(feature, config.isEnabled());
      
      buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
      // The anchor is named after the feature key, so a URL fragment such as #socialnetwork jumps
      // straight to this block.
      buf.Append("<tr><td colspan=2><a name=\"" + TypeConv.toString(feature) + "\"/><font class=\"subheading\">" + TypeConv.toString(status_desc) + "&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>" + TypeConv.toString(currStatus) + "</b></td></tr>");
      // Appended unencoded so the <i> markup in the explanation renders as italics.
      buf.Append("<tr><td colspan=2>"+TypeConv.toString(status_msg)+ "</td></tr>");
      // Worked example: with the feature enabled and nav_tpl equal to "admin_logging", the link is
      // /conflogstatus?status=False&feature=socialnetwork&tpl=admin_logging. htmlbtn then
      // HTML-encodes each & into &amp; inside the href. The feature key needs no percent-encoding
      // because it is a fixed plain word.
      buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>" + TypeConv.toString(this.htmlbtn(btn_txt, "/conflogstatus?status=" + (!config.isEnabled()) + "&feature=" + feature + "&tpl=" + nav_tpl)) + "</td></tr>");
      buf.Append("</table>");
      buf.Append("<br>");

      
      //presence
      config = presence_c;
      // Same block layout as the one above, reusing the shared locals for the presence
      // configuration.
      currStatus = config.isEnabled() ? "Enabled" : "Disabled";
      feature = "presence";
      status_desc = featureDesc(feature);
      status_msg = this.statusMsgDesc(feature, config.isEnabled());
      btn_txt = toggleBtn(feature, config.isEnabled());
      
      buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
      buf.Append("<tr><td colspan=2><a name=\"" + TypeConv.toString(feature) + "\"/><font class=\"subheading\">" + TypeConv.toString(status_desc) + "&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>" + TypeConv.toString(currStatus) + "</b></td></tr>");
      buf.Append("<tr><td colspan=2>"+TypeConv.toString(status_msg)+ "</td></tr>");
      buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>" + TypeConv.toString(this.htmlbtn(btn_txt, "/conflogstatus?status=" + (!config.isEnabled()) + "&feature=" + feature + "&tpl=" + nav_tpl)) + "</td></tr>");
      buf.Append("</table>");
      buf.Append("<br>");


      //always count msgs
      config = cAlwaysCountMsgsConf();
      // The always-count configuration comes from a helper call instead of a registry entry, but
      // it is rendered with the same block layout.
      currStatus = config.isEnabled() ? "Enabled" : "Disabled";
      feature = "alwayscountmsgs";
      status_desc = featureDesc(feature);
      status_msg = this.statusMsgDesc(feature, config.isEnabled());
      btn_txt = toggleBtn(feature, config.isEnabled());
      
      buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
      buf.Append("<tr><td colspan=2><a name=\"" + TypeConv.toString(feature) + "\"/><font class=\"subheading\">" + TypeConv.toString(status_desc) + "&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>" + TypeConv.toString(currStatus) + "</b></td></tr>");
      buf.Append("<tr><td colspan=2>"+TypeConv.toString(status_msg)+ "</td></tr>");
      buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>" + TypeConv.toString(this.htmlbtn(btn_txt, "/conflogstatus?status=" + (!config.isEnabled()) + "&feature=" + feature + "&tpl=" + nav_tpl)) + "</td></tr>");
      buf.Append("</table>");
      buf.Append("<br>");

      //index messages
      config = cIndexerConf();
      // Indexer block, also obtained through a helper call. Its explanation mentions the
      // per-message indexing overhead when enabled.
      currStatus = config.isEnabled() ? "Enabled" : "Disabled";
      feature = "indexer";
      status_desc = featureDesc(feature);
      status_msg = this.statusMsgDesc(feature, config.isEnabled());
      btn_txt = toggleBtn(feature, config.isEnabled());
      
      buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
      buf.Append("<tr><td colspan=2><a name=\"" + TypeConv.toString(feature) + "\"/><font class=\"subheading\">" + TypeConv.toString(status_desc) + "&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>" + TypeConv.toString(currStatus) + "</b></td></tr>");
      buf.Append("<tr><td colspan=2>"+TypeConv.toString(status_msg)+ "</td></tr>");
      buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>" + TypeConv.toString(this.htmlbtn(btn_txt, "/conflogstatus?status=" + (!config.isEnabled()) + "&feature=" + feature + "&tpl=" + nav_tpl)) + "</td></tr>");
      buf.Append("</table>");
      buf.Append("<br>");

      //log
      config = log_c;
      // From here on config stays set to the log configuration. The group links query at the end
      // of the method reads config.getID(), so reassigning config between here and there would
      // list another feature's groups.
      currStatus = config.isEnabled() ? "Enabled" : "Disabled";
      feature = "log";
      status_desc = featureDesc(feature);
      status_msg = this.statusMsgDesc(feature, config.isEnabled());
      btn_txt = toggleBtn(feature, config.isEnabled());

      // Returns two lists. Index 0 is rendered under actionStr[0] ("Always") and index 1 under
      // actionStr[1] ("Never"), so the two arrays must keep matching positions.
      ArrayList[] alwAndNvrArr = config.getAlwaysAndNeverList();
      String[] actionStr = {"Always", "Never"};
      // The archive capability is used only to turn account identifiers into display names in the
      // list tables below.
      MsgArchive ma = LookupCapability.cArchive();
      
      buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
      buf.Append("<tr><td colspan=2><a name=\"" + TypeConv.toString(feature) + "\"/><font class=\"subheading\">" + TypeConv.toString(status_desc) + "&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>" + TypeConv.toString(currStatus) + "</b></td></tr>");
      buf.Append("<tr><td colspan=2>"+TypeConv.toString(status_msg)+ "</td></tr>");
      buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>" + TypeConv.toString(this.htmlbtn(btn_txt, "/conflogstatus?status=" + (!config.isEnabled()) + "&feature=" + feature + "&tpl=" + nav_tpl)) + "</td></tr>");
      buf.Append("</table>");
      buf.Append("<br>");
      
      // The form has no method attribute, so it submits as a GET to /confaddloglist. Its hidden
      // feature and tpl fields are fixed to log and admin_logging rather than taken from nav_tpl.
      buf.Append("<form action=\"/confaddloglist\" name=\"memberform\">");
      buf.Append("<input type=\"hidden\" name=\"feature\" value=\"log\">");
      buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_logging\">");
      buf.Append("<font class=\"subheading\">Rules to Control&nbsp;" + TypeConv.toString(status_desc) + "</font>");
      buf.Append("<br>");
      buf.Append("&nbsp;Specify participant of an IM Conversations that enables or disables logging for the Conversation.");
      buf.Append("<table cellpadding=\"1\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">");
      // The participant selection output goes to the same buffer between this table's opening tag
      // and the Action row. Its fields therefore sit inside this form and are submitted with it.
      call(db, "participantselect", request, user, param, buf);
      buf.Append("<tr><td>Action&nbsp;</td><td>:</td>");
      buf.Append("<td>");
      // The "always" field sends "true" to add the participant to the Always list and "false" to
      // add it to the Never list.
      buf.Append("<select name=\"always\">");
      buf.Append("<option value=\"true\">Always Archive conversations with this participant&nbsp;&nbsp;</option>");
      buf.Append("<option value=\"false\">Never Archive conversations with this participant&nbsp;&nbsp;</option>");
      buf.Append("</select>");
      buf.Append("</td>");
      buf.Append("</tr>");
      buf.Append("<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Submit\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>");
      buf.Append("</table>");
      buf.Append("</form>");

      // Runs exactly twice, once per list: i = 0 renders the Always table and i = 1 renders the
      // Never table.
      for (int i = 0; i < 2; ++i)
      {
	//display contacts
        buf.Append("<br>");
        buf.Append("<a name=\"" + TypeConv.toString(actionStr[i]) + "ogList\"/>\n");
        buf.Append("<font class=\"subheading\">IM Conversations with these participants are &nbsp;\n");
        buf.Append(TypeConv.toString(actionStr[i]) + "&nbsp;archived</font>");
        buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" width=\"60%\">");
        buf.Append("<tr bgcolor=\"#eeeeee\">");
        buf.Append("<td width=\"10%\"><b>IM</b></td><td><b>Participant</b></td><td><b>Action</b></td>");
        buf.Append("</tr>");
        // An empty list still produces the heading and the header row, just with no participant
        // rows.
        for (int j = 0; j < alwAndNvrArr[i].Count; ++j)
        {
          // Every list element is cast to AccountID, so an element of any other type throws
          // InvalidCastException partway through rendering.
          AccountID user_id = (AccountID) alwAndNvrArr[i][j];
          buf.Append("<tr>");
          // The protocol string selects the icon file, so a protocol value p displays
          // /webui/p.gif.
          buf.Append("<td><img src=\"/webui/" + TypeConv.toString(user_id.getProtocol()) + ".gif\" border=\"0\"></td>");
          // The display name is HTML-encoded because it comes from stored account data rather than
          // fixed page text.
          buf.Append("<td>" + WebUtility.HtmlEncode(TypeConv.toString(ma.getIDOrFriendlyName(user_id))) + "</td>");
	  // The remove link identifies the entry by protocol and user id, each percent-encoded by
	  // urlParam. A user id of "a b" therefore sends name=a%20b, after which htmlbtn HTML-encodes
	  // the ampersands for the href.
	  buf.Append("<td>" + TypeConv.toString(this.htmlbtn("Remove", "/confremoveloglist?protocol=" + urlParam(user_id.getProtocol()) + "&name=" + urlParam(user_id.getUserid()) + "&feature=log&tpl=admin_logging")) + "</td>");
          buf.Append("</tr>");
        }
        buf.Append("</table>");
      }
      
      //addGroupLink
      String caveat = "Conversations within these groups are Always archived";
      // These two values are shared by the hidden fields of the add form and by every remove link,
      // so adding and removing groups target the same feature and template.
      String parent = "log";
      String tpl = "admin_logging";

      buf.Append("<br><br>");
      buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
      buf.Append("<tr><td><font class=\"subheading\">" + TypeConv.toString(caveat) + "</td></tr>");
      buf.Append("<tr><td>");
      // A GET form whose selected group id, together with the hidden feature and tpl fields, goes
      // to /addintragroup.
      buf.Append("<form action=\"/addintragroup\">");
      buf.Append("<input type=\"hidden\" name=\"feature\" value=\"" + TypeConv.toString(parent) + "\">");
      buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"" + TypeConv.toString(tpl) + "\">");
      buf.Append("<table><tr>");
      buf.Append("<td>");
      //group dropdown
      buf.Append("<select name=\"id\">");
      // The comparator orders by name with the flag set to true. It is built once and reused so
      // the dropdown and the linked-group table sort the same way.
      ChainedComparator gecmptor = new DBGroupComparator().add("name", true);
      // Every group returned is offered in the dropdown, with no filtering against groups already
      // linked.
      DBGroup[] groups_arr = db.getGroups(gecmptor);
      for (int i=0; i < groups_arr.Length; ++i)
      {
        // Both the option value and the visible name are HTML-encoded, since group ids and names
        // come from the database.
        buf.Append("<option value=\"" + WebUtility.HtmlEncode(TypeConv.toString(groups_arr[i].getID())) + "\">" + WebUtility.HtmlEncode(TypeConv.toString(groups_arr[i].getName())) + "</option>");
      }
      buf.Append("</select>");
      buf.Append("</td>");
      buf.Append("<td><input type=\"submit\" value=\"Add group\"></td>");
      buf.Append("</tr>");
      buf.Append("</table>");
      buf.Append("</td></tr></table>");
      buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\">");
      // Header row for the table of groups already linked to the log feature, one row per linked
      // group.
      buf.Append("<tr bgcolor=\"#eeeeee\"><td width=\"10%\"><b>Group</b></td><td><b>Action</td></tr>");

      // Looks up the groups linked to the log configuration's id, because config still holds the
      // log configuration, sorted by the same comparator as the dropdown.
      DBGroup[] links = db.getGroupLinks(config.getID(), gecmptor);
      for (int i = 0; i < links.Length; ++i)
      {
	// Each row shows the encoded group name and a remove button that sends the group id,
	// percent-encoded, to /rmintragroup along with the same feature and tpl as the add form.
	buf.Append("<tr><td>" + WebUtility.HtmlEncode(TypeConv.toString(links[i].getName())) + "</td><td>" + 
	           TypeConv.toString(this.htmlbtn("Remove", "/rmintragroup?id=" + urlParam(links[i].getID()) + "&feature=" + parent + "&tpl=" + tpl)) + "</td></tr>");
      }
      // Closes the linked-group table. When no groups are linked, only the header row is shown.
      buf.Append("</table>");
      buf.Append("<br>");    
    }
  }
}
