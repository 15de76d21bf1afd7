/*
 * Renders the administrator's change-password form as HTML appended to a caller-supplied
 * StringBuilder. It also holds three private lookup helpers that turn a feature key into a
 * toggle-button label, a short feature title and a one-sentence status description. processRequest
 * is the entry point: it switches the database handle to local encoding, wraps the request
 * parameters, resolves a run of feature configurations from ComponentRegistry, makes two
 * configuration calls, and then writes a fixed form that posts three password fields to
 * /changepwd. The three helpers recognise the same set of feature keys, compare them
 * case-sensitively, and return "unknown-" plus the key when nothing matches.
 */
using System;
using System.IO;
using System.Text;

using dorsalin.framework;
using dorsalin.archive;
using dorsalin.db;

using System.Collections;
using System.Collections.Generic;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// Page class served through the BasePage contract; it declares no fields, so each request
	/// builds its output only from its arguments and the registry lookups.
	/// </summary>
	public class AdminChangepasswordPage : BasePage
	{
	/// <summary>
	/// Appends the form to buf without clearing it, so anything the caller already wrote stays in
	/// front of the form. The form markup does not depend on any parameter value, so every
	/// successful call appends the same HTML.
	/// </summary>
	public override void processRequest( dorsalin.db.IMArchiveDB db, string uri, string request, string user, System.Collections.Hashtable param, System.Text.StringBuilder buf)
	{
			// This is the first step of every request, so the local-encoding setting is already in
			// place for every lookup and call that follows in this method.
			db.getDB().setLocalEncoding(true);
			
			// Wraps the raw parameter Hashtable so individual values can be read by key, as is
			// done for "tpl" further down.
			ConfigurationMap config=new ConfigurationMap( param);

			// Each registry result is cast straight to DBFeatureConfig. If an object of another
			// type is registered under a key, the cast throws InvalidCastException and no form is
			// written. A null result passes the cast and simply stays null. All keys in this block
			// follow the "<feature>-config" pattern.
			DBFeatureConfig dbFtLog=(DBFeatureConfig) ComponentRegistry.get("log-config");
			DBFeatureConfig dbFtFt=(DBFeatureConfig) ComponentRegistry.get("filetransfer-config");
			// Two parameterless configuration calls run here, between the first two lookups and
			// the rest; any exception they raise ends the request before anything is appended to
			// buf.
			cFTAuditConf();
			cLoginAcctsConf();
			DBFeatureConfig dbGame=(DBFeatureConfig) ComponentRegistry.get("game-config");
			DBFeatureConfig dbAudio=(DBFeatureConfig) ComponentRegistry.get("audio-config");
			DBFeatureConfig dbWebCam=(DBFeatureConfig) ComponentRegistry.get("cam-config");
			DBFeatureConfig dbNotifSender=(DBFeatureConfig) ComponentRegistry.get("notifsender-config");
			DBFeatureConfig dbNotifRecipient=(DBFeatureConfig) ComponentRegistry.get("notifrecipient-config");

			DBFeatureConfig dbSuffixPeer=(DBFeatureConfig) ComponentRegistry.get("suffixpeer-config");
			DBFeatureConfig dbSecurity=(DBFeatureConfig) ComponentRegistry.get("security-config");
			DBFeatureConfig dbPermission=(DBFeatureConfig) ComponentRegistry.get("permission-config");
			
			DBFeatureConfig dbContentPolicy=(DBFeatureConfig) ComponentRegistry.get("contentpolicy-config");
			DBFeatureConfig dbContentNotif=(DBFeatureConfig) ComponentRegistry.get("contentnotif-config");
			DBFeatureConfig dbPeriodicReport=(DBFeatureConfig) ComponentRegistry.get("periodicreport-config");

			DBFeatureConfig dbPresenceLog=(DBFeatureConfig) ComponentRegistry.get("presence-config");
			DBFeatureConfig dbSocNet=(DBFeatureConfig) ComponentRegistry.get("socialnetwork-config");

			DBFeatureConfig dbFTPServer=(DBFeatureConfig) ComponentRegistry.get("ftpserver-config");
			
			// Reads the "tpl" request value as a string through ConfigurationMap; the form
			// appended below is the same whatever this value holds.
			string tpl=config.get("tpl").getString();
			
			// The browser submits the three password inputs as a POST to /changepwd under their
			// name attributes currpwd, newpwd and verifypwd, so whatever serves that path must
			// read exactly these names; renaming an input here breaks that pairing.
			buf.Append( "<form action=\"/changepwd\" method=\"POST\">");
			buf.Append( "<table cellpadding=2>");
			buf.Append( "<tr><td colspan=3><font class=\"heading\">Change Password</font></td></tr>");
			// type="password" masks typing, and value="" makes every field start empty on each
			// render, so no stored value is echoed into the page.
			buf.Append( "<tr><td>Currrent password&nbsp;</td><td>:</td><td><input size=30 type=\"password\" name=\"currpwd\" value=\"\"></td></td></tr>");
			buf.Append( "<tr><td>New password&nbsp;</td><td>:</td><td><input size=30 type=\"password\" name=\"newpwd\" value=\"\"></td></td></tr>");
			buf.Append( "<tr><td>Confirm new password&nbsp;</td><td>:</td><td><input size=30 type=\"password\" name=\"verifypwd\" value=\"\"></td></td></tr>");
			// The reset button only clears the inputs in the browser; nothing is sent until Update
			// is pressed.
			buf.Append( "<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Update\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>");
			buf.Append("<tr><td colspan=3>&nbsp;</td></tr>");
			// The note asks for the current password and both new-password fields, but this markup
			// has no required attributes or script, so the browser submits whatever is typed,
			// including empty fields.
			buf.Append("<tr><td colspan=3><font size=\"-1\"><b>Note: </b>Password is case sensitive. You must specify current password and enter desired password in both <i>New password</i> and <i>Confirm new password</i> text fields.</font></td></tr>");
			buf.Append("<tr><td colspan=3><font size=\"-1\"><b>Note: </b>You will be asked to re-login after successful password change.</font></td></tr>");
			
			// Closes the table and form opened by the first Appends; buf is written strictly in
			// sequence, so these closing tags must stay after every row.
			buf.Append("</table>");
			buf.Append("</form>");
	}
		
	/// <summary>
	/// Returns the label for a button that flips a feature. For most keys, enabled=false yields
	/// "Enable" and true yields "Disable", so the label names the action to take, not the current
	/// state. For example, toggleBtn("log", true) gives "Disable". A few keys use their own
	/// wording, and any unmatched key returns "unknown-" plus the key. Passing null throws
	/// NullReferenceException at the first Equals call.
	/// </summary>
	private string toggleBtn( string feature, bool enabled)
	{
		if( feature.Equals( "log"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "alwayscountmsgs"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "indexer"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "txtreplace"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		   
		
		if( feature.Equals( "ipacl"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		
		if( feature.Equals( "aliashostname"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		
		if( feature.Equals( "adminacctacl"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		// "permission" keeps the enable/disable pattern but adds "IM" to the label, matching its
		// short title "IM Conversations" in featureDesc.
		if( feature.Equals( "permission"))
		{
			if( !enabled)
				return "Enable IM";

			return "Disable IM";
		}
		if( feature.Equals( "msnallow"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "aimallow"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "yimallow"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "contentpolicy"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "contentnotif"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		
		if( feature.Equals( "contentblock"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "filetransfer"))
		{
			if( !enabled)
				return "Allow File Transfer";

			return "Disable File Transfer";
		}
		if( feature.Equals( "filetransferaudit"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "presence"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "socialnetwork"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		
		if( feature.Equals( "proxyd-socks4"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		// For "ftpserver" the two labels name protection modes rather than on/off: false gives
		// "Protect server access" and true gives "Protect client access".
		if( feature.Equals( "ftpserver"))
		{
			if( !enabled)
				return "Protect server access";

			return "Protect client access";
		}
		if( feature.Equals( "cam"))
		{
			if( !enabled)
				return "Enable Web Cam";

			return "Disable Web Cam";
		}
		if( feature.Equals( "audio"))
		{
			if( !enabled)
				return "Enable Voice Chat";

			return "Disable Voice Chat";
		}
		if( feature.Equals( "game"))
		{
			if( !enabled)
				return "Enable Games";

			return "Disable Games";
		}
		if( feature.Equals( "notifsender"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "notifrecipient"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "periodicreport"))
		{
			if( !enabled)
				return "Enable email report";

			return "Disable email report";
		}
		if( feature.Equals( "loginaccts"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}

		if( feature.Equals( "localiplock"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		if( feature.Equals( "proxy"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		// Here the label names the mode the button switches to. When the flag is false,
		// statusMsgDesc describes a direct connection, so the button reads "Proxy Server". When it
		// is true, the route goes through the proxy and the button reads "Direct Connection".
		if( feature.Equals( "upstreamproxy"))
		{
			if( !enabled)
				return "Proxy Server";

			return "Direct Connection";
		}
		if( feature.Equals( "suffixpeer"))
		{
			if( !enabled)
				return "Enable";

			return "Disable";
		}
		// Like upstreamproxy, both states are modes rather than on/off: false returns "Always
		// Secure", and true returns the conditional-security wording.
		if( feature.Equals( "security"))
		{
			if( !enabled)
				return "Always Secure";

			return "Secure if recipient IM client accepts secured message";
		}

		// Reached for any key not matched above; for example, "foo" yields "unknown-foo", which
		// appears visibly in the page instead of raising an exception.
		return "unknown-"+feature;
	}
	
	/// <summary>
	/// Maps a feature key to its short display title, regardless of state. It covers the same keys
	/// as toggleBtn and statusMsgDesc, so a new feature needs an entry in all three, or the missing
	/// one falls through to "unknown-". Check order does not matter, because every key is a
	/// distinct exact match.
	/// </summary>
	private string featureDesc(string feature){
		
		if( feature.Equals( "log"))
		{
			return "Message archive";
		}
		if( feature.Equals("adminacctacl"))
		{
			return "Access permissions for login account";
		}
		if( feature.Equals("alwayscountmsgs"))
		{
			return "Always count exchanged messages";
		}
		if( feature.Equals("indexer"))
		{
			return "Index each message and make it searchable";
		}
		if( feature.Equals("txtreplace"))
		{
			return "Scan for and replace words in outgoing messages";
		}
		
		if( feature.Equals( "ipacl"))
		{
			return "Allow connections only from a controlled list of IP addresses";
		}
		if( feature.Equals("aliashostname"))
		{
			return "Reports show internal user's machine name";
		}
		if( feature.Equals( "permission"))
		{
			return "IM Conversations";
		}
		if( feature.Equals( "msnallow"))
		{
			return "MSN IM Conversations";
		}
		if( feature.Equals( "aimallow"))
		{
			return "AOL and ICQ IM Conversations";
		}
		if( feature.Equals( "yimallow"))
		{
			return "Yahoo IM Conversations";
		}
		if( feature.Equals("presence"))
		{
			return "Presence status logging";
		}
		if( feature.Equals("socialnetwork"))
		{
			return "Social network or Connections tracking";
		}
		
		if( feature.Equals( "proxyd-socks4"))
		{
			return "Accept Socks4 Proxy connections";
		}
		if( feature.Equals( "ftpserver"))
		{
			// The "ftpserver" title is only "Protect"; the rest of the meaning comes from
			// toggleBtn's "Protect server access" and "Protect client access" labels.
			return "Protect";
		}
		if( feature.Equals( "contentpolicy"))
		{
			return "User configurable security and message archiving";
		}
		if( feature.Equals( "contentnotif"))
		{
			return "Notification based on message content";
		}
		if( feature.Equals( "contentblock"))
		{
			return "Inspect and block message with objectionable content";
		}
		if( feature.Equals( "filetransfer"))
		{
			return "File Transfer";
		}
		if( feature.Equals( "filetransferaudit"))
		{
			return "File Transfer Auditing";
		}
		if( feature.Equals( "cam"))
		{
			return "Web Cam";
		}
		if( feature.Equals( "audio"))
		{
			return "Voice Chat";
		}
		if( feature.Equals( "game"))
		{
			return "Games";
		}
		if( feature.Equals( "notifsender"))
		{
			return "Notify logged in users about IM Session capability";
		}
		if( feature.Equals( "notifrecipient"))
		{
			return "Notify external contacts about unsecure IM Session";
		}
		if( feature.Equals( "suffixpeer"))
		{
			return "Contact name shows security status";
		}
		if( feature.Equals( "security"))
		{
			return "Always secure messages or secure only if recipient can accept secured messages in their IM client";
		}
		if( feature.Equals( "periodicreport"))
		{
			return "Send email report of Instant messages exchanged";
		}
		if( feature.Equals( "loginaccts"))
		{
			return "Additional login accounts";
		}

		if( feature.Equals( "localiplock"))
		{
			return "Accept and manage IM from local machine only";
		}
		if( feature.Equals( "proxy"))
		{
			return "Inline service to secure and manage messaging";
		}
		if( feature.Equals( "upstreamproxy"))
		{
			return "Proxy server or direct internet conenction";
		}
		
		// Same fallback as toggleBtn, so a missing title shows up as "unknown-" plus the key
		// rather than an error.
		return "unknown-"+feature;
	}
	
	/// <summary>
	/// Returns the sentence for the state that enabled currently describes, unlike toggleBtn, whose
	/// label names the opposite action. Several sentences include &lt;i&gt; tags as HTML, so
	/// escaping the result before output would display the tags literally. Passing null throws
	/// NullReferenceException at the first Equals call.
	/// </summary>
	private string statusMsgDesc(string feature, bool enabled)
	{
		// List-based keys share one pattern: false means denied except for participants on the
		// Always list, and true means allowed except for those on the Never list. For example,
		// statusMsgDesc("log", false) says only conversations with an Always-list participant are
		// archived. The same pattern holds for adminacctacl, permission, msnallow, aimallow,
		// yimallow, filetransfer, cam, audio and game.
		if( feature.Equals( "log"))
		{
			if( !enabled)
				return	"IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";

			return	"All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List.";
		}
		if( feature.Equals( "adminacctacl"))
		{
			if( !enabled)
				return	"Login account cannot access any IM conversation, except those in the <i>Always</i> visible list";

			return	"Login account can access all IM conversations, except those in the <i>Never</i> visible list";
		}
		
		if( feature.Equals( "alwayscountmsgs"))
		{
			if( !enabled)
				return	"Count of messages in a conversation increases only if messages are archived.";

			return	"Count of messages exchanged in a conversation increases even if messages are not archived.";
		}
		if( feature.Equals( "indexer"))
		{
			if( !enabled)
				return	"IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.";

			return	"Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted";
		}
		if( feature.Equals( "txtreplace"))
		{
			if( !enabled)
				return	"Word replacement rules do not apply for outgoing messages.";

			return	"Each outgoing IM is scanned for specific words and text is replaced on match.";
		}
		
		if( feature.Equals( "ipacl"))
		{
			if( !enabled)
				return	"Incoming connections are allowed from all IP addresses.";

			return	"Incoming connections are only allowed from specific IP addresses.";
		}
		if( feature.Equals( "aliashostname"))
		{
			if( !enabled)
				return	"Reports do not have source machine information.";

			return	"Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections.";
		}
		if( feature.Equals( "permission"))
		{
			if( !enabled)
				return	"IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";

			return	"All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
		}
		if( feature.Equals( "msnallow"))
		{
			if( !enabled)
				return	"MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";

			return	"All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
		}
		if( feature.Equals( "aimallow"))
		{
			if( !enabled)
				return	"AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";

			return	"All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
		}
		if( feature.Equals( "yimallow"))
		{
			if( !enabled)
				return	"Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";

			return	"All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List.";
		}
		
		if( feature.Equals( "presence"))
		{
			if( !enabled)
				return	"Presence status(Online/Offline/Away/Idle) is not logged.";

			return	"Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged.";
		}
		if( feature.Equals( "socialnetwork"))
		{
			if( !enabled)
				return	"Knowledge of connections or social network is not tracked. ";

			return	"Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged.";
		}
		if( feature.Equals( "proxyd-socks4"))
		{
			if( !enabled)
				return "Proxy connections are rejected.";

			return "IM applications can integrate with networkTwister SOCKS4 Proxy.";
		}
		// For "ftpserver" the two sentences describe which side of FTP access is audited and
		// secured, rather than whether a feature is on.
		if( feature.Equals( "ftpserver"))
		{
			if( !enabled)
				return "Access from your ftp client to server is audited and secured.";

			return "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access.";
		}
		if( feature.Equals( "contentpolicy"))
		{
			if( !enabled)
				return "Users cannot alter the security or message archive policy.";

			return "Users can alter security and message archive policy for a conversation by sending 'special' messages.";
		}
		if( feature.Equals( "contentnotif"))
		{
			if( !enabled)
				return "Content based notification is disabled.";

			return "Notify if users are exchanging messages with specified keywords.";
		}
		if( feature.Equals( "contentblock"))
		{
			if( !enabled)
				return "Do not block messages based on their content.";

			return "Block messages containing objectionable phrase.";
		}
		if( feature.Equals( "filetransfer"))
		{
			if( !enabled)
				return "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list.";

			return "File Transfer is allowed, except if participant is in the <i>Never</i> allow list";
		}
		if( feature.Equals( "filetransferaudit"))
		{
			if( !enabled)
				return "File Transfer auditing is disabled";

			return "File Transfer Auditing is enabled";
		}
		if( feature.Equals( "cam"))
		{
			if( !enabled)
				return "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.";

			return "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List.";
		}
		if( feature.Equals( "audio"))
		{
			if( !enabled)
				return "Voice Chat will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";

			return "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List.";
		}
		if( feature.Equals( "game"))
		{
			if( !enabled)
				return "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.";

			return "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List.";
		}
		if( feature.Equals( "notifsender"))
		{
			if( !enabled)
				return "Users will not be notified if IM Conversations are archived or logged";

			return "Users will be notified if IM conversations are either archived or logged";
		}
		if( feature.Equals( "notifrecipient"))
		{
			if( !enabled)
				return "Contacts will not be notified if IM conversation is unsecure";

			return "Contacts will be notified if IM conversation is unsecure";
		}
		if( feature.Equals( "periodicreport"))
		{
			if( !enabled)
				return "Do not send report of Instant messages";

			return "Generate email report with Instant messages exchanged";
		}
		// When disabled, the text states that only the admin user may read archived messages; when
		// enabled, additional login accounts may be limited to a subset of the archive.
		if( feature.Equals( "loginaccts"))
		{
			if( !enabled)
				return "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.";

			return "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive";
		}
		
		if( feature.Equals( "localiplock"))
		{
			if( !enabled)
				return "IM Sessions from external machines are accepted and managed.";

			return "IM sessions from only local machine are accepted and managed";
		}
		if( feature.Equals( "proxy"))
		{
			if( !enabled)
				return "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.";

			return "All IM communication goes through networkTwister. This allows administrators to apply IM policies";
		}
		// False describes a direct connection and true describes the proxy route, the reverse of
		// what toggleBtn's label reads for the same flag, because that label names the mode the
		// button switches to.
		if( feature.Equals( "upstreamproxy"))
		{
			if( !enabled)
				return "Direct internet connection. No need to go through proxy server.";

			return "Outgoing connections go through proxy server.";
		}
		if( feature.Equals( "suffixpeer"))
		{
			if( !enabled)
				return "Contact name does not show security status";

			return "Contact name has suffix '(security)' if messages are exchanged securely";
		}
		// Both sentences describe secure-if-possible behaviour; the true text adds a link fallback
		// for recipients whose IM client cannot accept secured messages.
		if( feature.Equals( "security"))
		{
			if( !enabled)
				return "Messsages are sent securely only if recipient can recieve secure messages";

			return "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent";
		}
		
		// Same "unknown-" fallback as the other two helpers, so a key missing here is visible in
		// the rendered page rather than raising an exception.
		return "unknown-"+feature;
	}
	}
}
