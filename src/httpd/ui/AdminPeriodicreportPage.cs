/*
 * Renders the administration section for emailed periodic reports of instant message
 * conversations, writing HTML into the StringBuilder the caller passes in. processRequest reads
 * the feature's enabled flag, the stored report settings and the reported accounts from the
 * database. It then emits a status block with a toggle link, a table of accounts with per-row
 * links, a form to add an account, and a form for mail server, sender, subject prefix, frequency
 * and report hour. The private helpers toggleBtn, featureDesc and statusMsgDesc turn a feature key
 * string into display text, and htmlbtn wraps a label and a link in image-based button markup.
 * Changes are made by the separate request paths that these links and forms target.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Net;

using dorsalin.db;
using dorsalin.util;
using dorsalin.proxy;
using dorsalin.proxy.archive;
using dorsalin.framework;

/*
 Periodic email report configuration page.
 */
namespace dorsalin.httpd.ui
{
	/// <summary>
	/// Page handler whose output is appended to a shared buffer instead of being returned, so the
	/// caller owns the buffer and whatever surrounds the fragment written here.
	/// </summary>
	public class AdminPeriodicreportPage : BasePage
	{ 
		/// <summary>
		/// Builds the whole periodic report section in one pass, in the order it appears on screen.
		/// Every piece goes into buf, including the output of the nested call to the participant
		/// selector. The only request parameter read here is "tpl", which is carried forward in the
		/// toggle link. No value is returned; results exist only as appended HTML.
		/// </summary>
		public override void processRequest(IMArchiveDB db,
											string uri,
											String request,
											string user,
											Hashtable param,
											StringBuilder buf) 
		{
			// Done before any of the database reads below, so those reads run with this setting in
			// place.
			db.getDB().setLocalEncoding(true);
			// Wraps the raw request parameters so a single named value can be fetched below.
			ConfigurationMap map = new ConfigurationMap(param);
			DBFeatureConfig logfeature = (DBFeatureConfig)ComponentRegistry.get("log-config");
			DBFeatureConfig filefeature = (DBFeatureConfig)ComponentRegistry.get("filetransfer-config");
			cFTAuditConf();	

			cLoginAcctsConf();

			DBFeatureConfig gamefeature = (DBFeatureConfig)ComponentRegistry.get("game-config");
			DBFeatureConfig audiofeature = (DBFeatureConfig)ComponentRegistry.get("audio-config");
			DBFeatureConfig camfeature = (DBFeatureConfig)ComponentRegistry.get("cam-config");
			DBFeatureConfig notifsenderfeature = (DBFeatureConfig)ComponentRegistry.get("notifsender-config");
			DBFeatureConfig notifrecipientfeature = (DBFeatureConfig)ComponentRegistry.get("notifrecipient-config");
			DBFeatureConfig suffixpeerfeature = (DBFeatureConfig)ComponentRegistry.get("suffixpeer-config");
			DBFeatureConfig securityfeature = (DBFeatureConfig)ComponentRegistry.get("security-config");
			DBFeatureConfig permissionfeature = (DBFeatureConfig)ComponentRegistry.get("permission-config");
			DBFeatureConfig contentpolicyfeature = (DBFeatureConfig)ComponentRegistry.get("contentpolicy-config");
			DBFeatureConfig contentnotiffeature = (DBFeatureConfig)ComponentRegistry.get("contentnotif-config");
			DBFeatureConfig periodicreportfeature = (DBFeatureConfig)ComponentRegistry.get("periodicreport-config");
			DBFeatureConfig presencefeature = (DBFeatureConfig)ComponentRegistry.get("presence-config");
			DBFeatureConfig socialnetworkfeature = (DBFeatureConfig)ComponentRegistry.get("socialnetwork-config");
			DBFeatureConfig sockssvrfeature = (DBFeatureConfig)ComponentRegistry.get("ftpserver-config");

			// May be null: the toggle link below checks for null and emits an empty tpl value in
			// that case.
			String sortorder = map.get("tpl").getString();
			
			// Begin Periodic Report
			DBFeatureConfig periodicreportconf = periodicreportfeature;
			// This flag drives the status word, the status sentence and the toggle label, and its
			// negation becomes the status value requested by the toggle link.
			bool prenabled = periodicreportconf.isEnabled();
			String prstatusStr = prenabled ? "Enabled" : "Disabled";
			// The key must match one of the strings tested in toggleBtn, featureDesc and
			// statusMsgDesc. Any other key makes all three return "unknown-" followed by the key.
			string prfeature = "periodicreport";
			String prfeaturedesc = featureDesc(prfeature);
			String prfeaturestatusmsg = statusMsgDesc(prfeature, prenabled);
			String prtogglebtn = toggleBtn(prfeature, prenabled);

			// Stored report settings used only to prefill the configuration form further down.
			DBPeriodicReportNotif pr = db.getPeriodicReportNotif();
			// Accounts already set up for reporting. An empty array leaves the accounts table with
			// just its header row.
			DBPeriodicReportNotifUser[] reportusers = db.getPeriodicReportNotifUsers();
			// Used only to turn each account's protocol and user id into a display string for the
			// table.
			MsgArchive archive = LookupCapability.cArchive();

			buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
			// The anchor name is the feature key, so a link ending in #periodicreport scrolls to
			// this block.
			buf.Append("<tr><td colspan=2><a name=\"");buf.Append(TypeConv.toString(prfeature));buf.Append("\"/><font class=\"subheading\">");buf.Append(TypeConv.toString(prfeaturedesc));	
			buf.Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>");buf.Append(TypeConv.toString(prstatusStr));buf.Append("</b></td></tr>");
			// Not HTML-encoded, because statusMsgDesc can return markup such as <i> tags that is
			// meant to render.
			buf.Append("<tr><td colspan=2>");buf.Append(TypeConv.toString(prfeaturestatusmsg));buf.Append("</td></tr>");
			buf.Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>");
			// The link asks for the opposite of the current state. With prenabled true,
			// bool-to-string concatenation gives status=False, and with false it gives
			// status=True. The tpl value is escaped with Uri.EscapeDataString so characters like &
			// or = in it cannot split the query string; a null tpl becomes an empty value.
			buf.Append(TypeConv.toString(htmlbtn(prtogglebtn, "/conflogstatus?status=" + !prenabled + "&feature=" + prfeature+"&tpl="+(sortorder == null ? "" : Uri.EscapeDataString(sortorder)))));
			buf.Append("</td></tr>");
			buf.Append("</table>");

			// accts to report on
			buf.Append("<br>");buf.Append("<br>");
			buf.Append("<font class=\"subheading\">IM Accounts to report on</font><br>");
			buf.Append("Instant message conversations with these participants are sent as email report.");
			buf.Append("<table border=\"1\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\" bordercolor=\"lightgrey\">");
			buf.Append("<tr bgcolor=\"#eeeeee\"><td><b>Protocol</b></td><td><b>Account</b></td><td><b>Report recipient</b></td><td><b>Action</b></td></tr>");
			// One row per reported account, in the order the database returns them.
			for(int i = 0; i < reportusers.Length; i++) {
				DBPeriodicReportNotifUser u = reportusers[i];
				buf.Append("<tr>");
					// The protocol string is used as an image file name under /webui/, so each
					// protocol needs a matching .gif there. It is HTML-encoded because it sits
					// inside the src attribute.
					buf.Append("<td><img src=\"/webui/");buf.Append(WebUtility.HtmlEncode(TypeConv.toString(u.getProtocol())));buf.Append(".gif\" border=\"0\"></td>");
				// The display name comes from the archive rather than the stored user id, and is
				// HTML-encoded because it can contain arbitrary text.
				buf.Append("<td>");buf.Append(WebUtility.HtmlEncode(TypeConv.toString(archive.getIDAndFriendlyName(u.getProtocol(), u.getUserid(), false, true))));buf.Append("</td>");
				buf.Append("<td>");buf.Append(WebUtility.HtmlEncode(TypeConv.toString(u.getEmailTo())));buf.Append("</td>");
				buf.Append("<td align=left><table cellpadding=\"1\"><tr><td>");
					// Both row links carry only the row's database id, so the target request paths
					// must resolve everything else, such as protocol and recipient, from that id.
					buf.Append(TypeConv.toString(htmlbtn("Remove", "/rmacctperiodicreport?id="+u.getID())));
				buf.Append("</td><td>");
					buf.Append(TypeConv.toString(htmlbtn("Generate now", "/genperiodicreport?id="+u.getID())));
				buf.Append("</td></tr></table></td>");
				buf.Append("</tr>");
			}
			buf.Append("</table>");
			buf.Append("<br>");
			
			// The form has no method attribute, so the browser submits it with GET and its fields
			// arrive as query-string parameters of /addacctperiodicreport.
			buf.Append("<font class=\"subheading\">Add new IM account to report on</font>");
			buf.Append("<form action=\"/addacctperiodicreport\" name=\"memberform\">");
			buf.Append("<table>");
				// Passes the same buffer, so whatever the participantselect handler writes lands
				// inside this form's table, above the recipient row, and its fields are submitted
				// together with emailto.
				call(db, "participantselect", request, user, param, buf);
				// Always starts empty. The recipient is entered freshly for each account that is
				// added.
				buf.Append("<tr><td>Email Report recipient</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"emailto\" size=\"40\" value=\"\"></td></tr>");
				buf.Append("<tr><td colspan=3><input type=submit value=\"Add Account\"></td></tr>");
			buf.Append("</table>");
			buf.Append("</form>");

			buf.Append("<br><br>");
			buf.Append("<font class=\"subheading\">Email Report Configuration</font><br>");
			buf.Append("An email reports are sent with messages exachanged by specified IM Accounts. Please specify email server, from, subject prefix, frequency of report and time of report generation.");
			// Submits server, from, subject, freq, hour and hourzone to /periodicreportconf. Like
			// the add form, it uses GET by default.
			buf.Append("<form action=\"/periodicreportconf\">");
			buf.Append("<table>");
				buf.Append("<tr><td>Email Server</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"server\" size=\"25\" value=\"");
					// Stored values go into value="..." attributes. HtmlEncode turns quotes and
					// angle brackets into entities, so a stored value containing a double quote
					// cannot end the attribute early.
					buf.Append(WebUtility.HtmlEncode(TypeConv.toString(pr.getServer())));
				buf.Append("\"></td></tr>");
				buf.Append("<tr><td>From Address</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"from\" size=\"25\" value=\"");
					buf.Append(WebUtility.HtmlEncode(TypeConv.toString(pr.getFrom())));
				buf.Append("\"></td></tr>");
				buf.Append("<tr><td>Subject Prefix</td><td>&nbsp;&nbsp;</td><td><input type=\"text\" name=\"subject\" size=\"25\" value=\"");
					buf.Append(WebUtility.HtmlEncode(TypeConv.toString(pr.getSubject())));
				buf.Append("\"></td></tr>");
				buf.Append("<tr><td>Frequency in days</td><td>&nbsp;&nbsp;</td>");
				buf.Append("<td>");
					buf.Append("<select name=\"freq\">");
					// Offers 1 to 30 days and marks the stored frequency. A stored value outside
					// that range matches no option, and the browser then shows the first option,
					// 1, so saving without looking would store 1.
					int freq = pr.getFreq();
					for(int i = 1; i <= 30; i++) {
						// The option markup emits no closing </option>, which HTML allows because
						// the next <option> or </select> closes it.
						string selected = i == freq ? "SELECTED" : "";
						buf.Append("<option value=\"");
						buf.Append(TypeConv.toString(i));
						buf.Append("\"");
						buf.Append(TypeConv.toString(selected));
						buf.Append(">");
						buf.Append(TypeConv.toString(i));
					}
					buf.Append("</select>");
				buf.Append("</td>");
				buf.Append("</tr>");
				buf.Append("<tr><td>Time of report generation</td><td>&nbsp;&nbsp;</td>");
				buf.Append("<td>");
					buf.Append("<select name=\"hour\">");
						// The stored hour is a 0–23 value. Clamping keeps a bad stored value from
						// marking no AM/PM choice; for example, 30 becomes 23 and -4 becomes 0.
						int hour = pr.getReportHour();
						if(hour > 23) hour = 23;
						if(hour < 0) hour = 0;
						// The 24-hour value is shown as a 12-hour number plus an AM/PM select. For
						// example, 15 gives AM not selected and PM selected, with option 3 marked.
						// 0 gives AM with option 0, and 12 gives PM with option 0.
						string hourzone_AM_selected = (hour < 12) ? "SELECTED" : "";
						string hourzone_PM_selected = (hour >= 12) ? "SELECTED" : "";
						// The options run from 0 to 12, but hour % 12 is at most 11, so option 12
						// is never preselected. The selected number is the hour modulo 12.
						for(int i = 0; i <= 12; i++) {
							// Compares against hour % 12, so the same option is marked for an hour
							// and the hour twelve later, for example both 3 and 15 mark option 3.
							// The hourzone select tells them apart.
							string selected = i == hour % 12? "SELECTED" : "";
							buf.Append("<option value=\"");
							buf.Append(TypeConv.toString(i));
							buf.Append("\"");
							buf.Append(TypeConv.toString(selected));
							buf.Append(">");
							buf.Append(TypeConv.toString(i));
						}
					buf.Append("</select>");
					buf.Append("&nbsp;&nbsp;");
					// Value 0 means AM and 1 means PM. Whatever reads the form has to combine this
					// with the hour select to rebuild a 0–23 hour: 3 with value 1 stands for 15,
					// and 0 with value 1 stands for 12.
					buf.Append("<select name=\"hourzone\">");
						buf.Append("<option value=\"0\"");buf.Append(TypeConv.toString(hourzone_AM_selected));buf.Append("> AM");
						buf.Append("<option value=\"1\"");buf.Append(TypeConv.toString(hourzone_PM_selected));buf.Append("> PM");
					buf.Append("</select>");
				buf.Append("</td></tr>");						
				buf.Append("<tr><td colspan=3><input type=submit value=\"Update Report Configuration\"></td></tr>");
			buf.Append("</table>");
			buf.Append("</form>");
			// End Periodic Report
		}

		/// <summary>
		/// Returns a small one-row table that draws a button from left, centre and right images,
		/// with the label as a link. The link and text are inserted exactly as given, and the href
		/// value is not wrapped in quotes, so a link containing a space would be cut at that space.
		/// </summary>
		private String htmlbtn(String text, String link) 
		{
			StringBuilder buf = new StringBuilder();
			buf.Append(  "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">"); 
			buf.Append(   "<tr>");
			buf.Append(     "<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			buf.Append(     "<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			buf.Append(       "<a href=" + link + " class=\"button_link\">" + text + "</a>");
			buf.Append(     "&#160;</td>");
			buf.Append(     "<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			// A blank spacer image that keeps a 5-pixel gap after the button's right edge.
			buf.Append(     "<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			buf.Append(   "</tr>");
			buf.Append("</table>");
			return buf.ToString();
		}

		/// <summary>
		/// Same button markup as htmlbtn, except the link's onClick returns the result of the page
		/// script function confirmRemove. Under standard browser behaviour, the link is followed
		/// only when that function does not return false.
		/// </summary>
		private string removebtn(String text, String link) 
		{
			StringBuilder buf = new StringBuilder();
			buf.Append(  "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">"); 
			buf.Append(   "<tr>");
			buf.Append(     "<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
			buf.Append(     "<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
			buf.Append(       "<a href=" + link + " class=\"button_link\" onClick=\"return confirmRemove()\">" + text + "</a>");
			buf.Append(     "&#160;</td>");
			buf.Append(     "<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
			buf.Append(     "<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
			buf.Append(   "</tr>");
			buf.Append("</table>");
			return buf.ToString();
		}

		/// <summary>
		/// Maps a feature key to the label of its toggle button. The label names the action the
		/// click performs, so a disabled feature gets the enabling label. Keys are tested in
		/// sequence with case-sensitive Equals and the first match returns. An unmatched key yields
		/// "unknown-" plus the key. A null key throws, because Equals is called on it.
		/// </summary>
		private String toggleBtn(String feature, bool enabled) 
		{
			if (feature.Equals("log")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}				
			if (feature.Equals("alwayscountmsgs")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}				
			if (feature.Equals("indexer")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}

			if (feature.Equals("txtreplace")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}

			if (feature.Equals("ipacl")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}				
			if (feature.Equals("aliashostname")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}
			if (feature.Equals("adminacctacl")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}			
			if (feature.Equals("permission")) {
				if ( !enabled ) {
					return "Enable IM";
				}
				else {
					return "Disable IM";
				}
			}
			if (feature.Equals("msnallow")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}
			if (feature.Equals("aimallow")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}
			if (feature.Equals("yimallow")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}

			if (feature.Equals("contentpolicy")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}
			if (feature.Equals("contentnotif")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}
			if (feature.Equals("contentblock")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}			
			if (feature.Equals("filetransfer")) {
				if ( !enabled ) {
					return "Allow File Transfer";
				}
				else {
					return "Disable File Transfer";
				}
			}
			if (feature.Equals("filetransferaudit")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}
			if (feature.Equals("presence")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}		
			if (feature.Equals("socialnetwork")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}			
			if (feature.Equals("proxyd-socks4")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}
			// Here the two labels name two protection modes rather than on and off: false shows
			// "Protect server access" and true shows "Protect client access".
			if (feature.Equals("ftpserver")) {
				if ( !enabled ) {
					return "Protect server access";
				}
				else {
					return "Protect client access";
				}
			}			
			if (feature.Equals("cam")) {
				if ( !enabled ) {
					return "Enable Web Cam";
				}
				else {
					return "Disable Web Cam";
				}
			}
			if (feature.Equals("audio")) {
				if ( !enabled ) {
					return "Enable Voice Chat";
				}
				else {
					return "Disable Voice Chat";
				}
			}
			if (feature.Equals("game")) {
				if ( !enabled ) {
					return "Enable Games";
				}
				else {
					return "Disable Games";
				}
			}

			if (feature.Equals("notifsender")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}
			if (feature.Equals("notifrecipient")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}

			// The branch this page uses. For example, with the feature enabled the button reads
			// "Disable email report".
			if (feature.Equals("periodicreport")) {
				if ( !enabled ) {
					return "Enable email report";
				}
				else {
					return "Disable email report";
				}
			}

			if (feature.Equals("loginaccts")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}
			if (feature.Equals("localiplock")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}

			if (feature.Equals("proxy")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}		
			// The labels name the connection mode the click selects: while disabled the button
			// offers "Proxy Server", and while enabled it offers "Direct Connection".
			if (feature.Equals("upstreamproxy")) {
				if ( !enabled ) {
					return "Proxy Server";
				}
				else {
					return "Direct Connection";
				}
			}

			if (feature.Equals("suffixpeer")) {
				if ( !enabled ) {
					return "Enable";
				}
				else {
					return "Disable";
				}
			}	

			// As with upstreamproxy, the labels describe the two security modes, not a plain
			// on/off switch.
			if (feature.Equals("security")) {
				if ( !enabled ) {
					return "Always Secure";
				}
				else {
					return "Secure if recipient IM client accepts secured message";
				}
			}

			// Callers get a visible placeholder instead of an exception, so a misspelled key shows
			// up on the page as text.
			return "unknown-"+feature;
		}

		/// <summary>
		/// Maps a feature key to the heading text shown beside its anchor. It uses the same
		/// first-match, case-sensitive Equals chain and "unknown-" fallback as toggleBtn, but has
		/// no enabled parameter because the heading does not depend on state.
		/// </summary>
		private String featureDesc(String feature) 
		{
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
			// The heading this page shows for its own feature key.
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
		}

		/// <summary>
		/// Maps a feature key and its current state to a sentence describing what that state means.
		/// Several sentences contain &lt;i&gt; markup, which processRequest appends without
		/// encoding so the markup renders. Unknown keys fall through to the "unknown-" string, as
		/// in the other two mappers.
		/// </summary>
		private String statusMsgDesc(String feature, bool enabled) 
		{ 
			if (feature.Equals("log")) {
				if ( !enabled ) {
					return "IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";
				}
				else {
					return "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.";
				}
			}			
			if (feature.Equals("adminacctacl")) {
				if ( !enabled ) {
					// The second <i> tag is not a closing tag, so everything after "Always" in
					// this sentence renders in italics.
					return "Login account cannot access any IM conversation, except those in the <i>Always<i> visible list";
				}
				else {
					return "Login account can access all IM conversations, except those in the <i>Never</i> visible list";
				}
			}			
			if (feature.Equals("alwayscountmsgs")) {
				if ( !enabled ) {
					return "Count of messages in a conversation increases only if messages are archived.";
				}
				else {
					return "Count of messages exchanged in a conversation increases even if messages are not archived.";
				}
			}			
			if (feature.Equals("indexer")) {
				if ( !enabled ) {
					return "IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.";
				}
				else {
					return "Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted";
				}
			}
			if (feature.Equals("txtreplace")) {
				if ( !enabled ) {
					return "Word replacement rules do not apply for outgoing messages.";
				}
				else {
					return "Each outgoing IM is scanned for specific words and text is replaced on match.";
				}
			}
			if (feature.Equals("ipacl")) {
				if ( !enabled ) {
					return "Incoming connections are allowed from all IP addresses.";
				}
				else {
					return "Incoming connections are only allowed from specific IP addresses.";
				}
			}	
			if (feature.Equals("aliashostname")) {
				if ( !enabled ) {
					return "Reports do not have source machine information.";
				}
				else {
					return "Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.";
				}
			}			
			if (feature.Equals("permission")) {
				if ( !enabled ) {
					return "IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				}
				else {
					return "All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
				}
			}
			if (feature.Equals("msnallow")) {
				if ( !enabled ) {
					return "MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				}
				else {
					return "All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
				}
			}
			if (feature.Equals("aimallow")) {
				if ( !enabled ) {
					return "AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				}
				else {
					return "All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
				}
			}
			if (feature.Equals("yimallow")) {
				if ( !enabled ) {
					return "Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
				}
				else {
					return "All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
				}
			}
			if (feature.Equals("presence")) {
				if ( !enabled ) {
					return "Presence status(Online/Offline/Away/Idle) is not logged.";
				}
				else {
					return "Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.";
				}
			}
			if (feature.Equals("socialnetwork")) {
				if ( !enabled ) {
					return "Knowledge of connections or social network is not tracked. ";
				}
				else {
					return "Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.";
				}
			}			
			if (feature.Equals("proxyd-socks4")) {
				if ( !enabled ) {
					return "Proxy connections are rejected.";
				}
				else {
					return "IM applications can integrate with networkTwister SOCKS4 Proxy.";
				}
			}			
			// The two states name the server-side and client-side protection modes, matching the
			// ftpserver labels in toggleBtn.
			if (feature.Equals("ftpserver")) {
				if ( !enabled ) {
					return "Access from your ftp client to server is audited and secured.";
				}
				else {
					return "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.";
				}
			}			
			if (feature.Equals("contentpolicy")) {
				if ( !enabled ) {
					return "Users cannot alter the security or message archive policy.";
				}
				else {
					return "Users can alter security and message archive policy for a conversation by sending 'special' messages.";
				}
			}
			if (feature.Equals("contentnotif")) {
				if ( !enabled ) {
					return "Content based notification is disabled.";
				}
				else {
					return "Notify if users are exchanging messages with specified keywords.";
				}
			}
			if (feature.Equals("contentblock")) {
				if ( !enabled ) {
					return "Do not block messages based on their content.";
				}
				else {
					return "Block messages containing objectionable phrase.";
				}
			}
			if (feature.Equals("filetransfer")) {
				if ( !enabled ) {
					return "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.";
				}
				else {
					return "File Transfer is allowed, except if participant is in the <i>Never</i> allow list";
				}
			}
			if (feature.Equals("filetransferaudit")) {
				if ( !enabled ) {
					return "File Transfer auditing is disabled";
				}
				else {
					return "File Transfer Auditing is enabled";
				}
			}	
			if (feature.Equals("cam")) {
				if ( !enabled ) {
					return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.";
				}
				else {
					return "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.";
				}
			}
			if (feature.Equals("audio")) {
				if ( !enabled ) {
					return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";
				}
				else {
					return "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.";
				}
			}
			if (feature.Equals("game")) {
				if ( !enabled ) {
					return "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.";
				}
				else {
					return "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.";
				}
			}

			if (feature.Equals("notifsender")) {
				if ( !enabled ) {
					return "Users will not be notified if IM Conversations are archived or logged";
				}
				else {
					return "Users will be notified if IM conversations are either archived or logged";
				}
			}
			if (feature.Equals("notifrecipient")) {
				if ( !enabled ) {
					return "Contacts will not be notified if IM conversation is unsecure";
				}
				else {
					return "Contacts will be notified if IM conversation is unsecure";
				}
			}

			// The sentence this page shows under its heading: "Do not send report of Instant
			// messages" when disabled, and the generate sentence when enabled.
			if (feature.Equals("periodicreport")) {
				if ( !enabled ) {
					return "Do not send report of Instant messages";
				}
				else {
					return "Generate email report with Instant messages exchanged";
				}
			}

			if (feature.Equals("loginaccts")) {
				if ( !enabled ) {
					return "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.";
				}
				else {
					return "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive";
				}
			}
			if (feature.Equals("localiplock")) {
				if ( !enabled ) {
					return "IM Sessions from external machines are accepted and managed.";
				}
				else {
					return "IM sessions from only local machine are accepted and managed";
				}
			}


			if (feature.Equals("proxy")) {
				if ( !enabled ) {
					return "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.";
				}
				else {
					return "All IM communication goes through networkTwister. This allows administrators to apply IM policies";
				}
			}
			if (feature.Equals("upstreamproxy")) {
				if ( !enabled ) {
					return "Direct internet connection. No need to go through proxy server.";
				}
				else {
					return "Outgoing connections go through proxy server.";
				}
			}
			
			if (feature.Equals("suffixpeer")) {
				if ( !enabled ) {
					return "Contact name does not show security status";
				}
				else {
					return "Contact name has suffix '(security)' if messages are exchanged securely";
				}
			}

			if (feature.Equals("security")) {
				if ( !enabled ) {
					return "Messsages are sent securely only if recipient can recieve secure messages";
				}
				else {
					return "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent";
				}
			}

			// Reached for any key not listed above. The returned text goes into the page
			// unencoded.
			return "unknown-"+feature;		
		}
	}
}
