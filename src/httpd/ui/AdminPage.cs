/*
 * Renders the administration menu as an HTML fragment appended to a caller-supplied StringBuilder.
 * processRequest reads protocol flags from the request parameters through ConfigurationMap, then
 * writes a table of rows that each link to a page chosen by the tpl query parameter. Most rows
 * appear only when the user is "admin", and the secure email, secure ftp and login accounts rows
 * have further conditions. A Change Password row is written for every user. An export/import block
 * is written inside an HTML comment; htmlbtn builds the image-framed button used there, and
 * removebtn builds the same button with a confirmation handler.
 */
namespace dorsalin.httpd.ui {
using System;
using System.Text;
using System.Collections;
using dorsalin.util;
using dorsalin.framework;
using dorsalin.httpd;

public class AdminPage : BasePage {

/// <summary>
/// Writes only into buf and returns nothing, so any markup already in buf stays ahead of this
/// page's output.
/// </summary>
public override void processRequest(dorsalin.db.IMArchiveDB db,
				    string uri, string request,
				    string user, Hashtable param,
				    StringBuilder buf) {

  db.getDB().setLocalEncoding(true);
  // Each flag is looked up by key in the parameter table passed to the request, so menu rows
  // depend on the submitted parameters rather than on the database.
  ConfigurationMap cmap= new ConfigurationMap(param);
  bool            smtp = cmap.get("smtpenabled").getBoolean();
  bool             pop = cmap.get("pop3enabled").getBoolean();
  bool             ftp = cmap.get("ftpenabled").getBoolean();
  // Email is on if either mail protocol is on; for example, smtpenabled false and pop3enabled true
  // gives email true, so the Secure email row is shown.
  bool           email = smtp||pop;

  /* title */
  buf.Append("<font class=\"heading\">Administration</font>");
  buf.Append("<br><br>");
  buf.Append("<table cellpadding=2 border=0>");
  // The string comparison is exact and case-sensitive, and "admin".Equals(null) returns false
  // without throwing. A user such as "Admin", or a null user, therefore skips this whole block and
  // sees only the Change Password row.
  if("admin".Equals(user)) {
         // The IM Protocols row is sent inside an HTML comment, so it reaches the client but the
         // browser does not display it.
         buf.Append("<!--");
         buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_protocols\">"+
		    "IM Protocols</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Select IM protocols that you would "+
		    "like to manage.</td></tr>");      
         buf.Append("-->");
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_userdir\">"+
		    "IM Account alias</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Define nicknames "+
		    "for IM accounts.</td></tr>");
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_groups\">"+
		    "IM Account groups</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Aggregate IM accounts into groups.</td></tr>");
         buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_logging\">"+
		    "Configure archive</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Enable or disable Instant Messaging"+
		    " globally or on a per user basis.</td></tr>");
         buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_permission\">"+
		    "IM permissions</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Enable or disable Instant Messaging"+
		    " globally or on a per user basis.</td></tr>");
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_securitypolicy\">"+
		    "Security policy</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Define how messages are secured. You "+
		    "can either secure messages based on the recipients' "+
		    "capability or force secure communication for"+
		    " every IM conversation.</td></tr>");
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_controlpolicy\">"+
		    "Content policy</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Enable or disable a user's ability"+
		    " to alter security and logging policies on a per "+
		    "conversation basis.</td></tr>");
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_featurecontrol\">"+
		    "File transfer</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Allow or disallow IM file transfers globally or on "+
		    "a per user basis. You can also use this option to ban specific file types "+
		    "from being transferred.</td></tr>");
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_capabilitynotif\">"+
		    "Capability notification</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Notify IM users that their conversations are "+
		    "being logged and secured by networkTwister. You can "+
		    "also use this option to inform external users about the "+
		    "security status of their message.</td></tr>");
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_contentnotif\">"+
		    "Content notification</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Monitor message content for specific "+
		    "keywords. If there is a match, an email notification can "+
		    "be sent to a recipient.</td></tr>");
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_contentblock\">"+
		    "Content block</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Monitor message content for objectionable "+
		    "content. If there is a match, block message.</td></tr>");
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_txtreplace\">"+
		    "Word replacement</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Replace words in outgoing messages. This may be "+
		    "used to create a dictionary for shorthand expansion.</td></tr>");
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_periodicreport\">"+
		    "Periodic report</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Generate and send periodic email reports "+
		    "of messages exchanged by specific IM users.</td></tr>");
	 // Depends on the combined smtp/pop flag computed above, not on either protocol alone.
	 if(email) {
	     buf.Append("<tr><td valign=\"top\">"+
			"<a href=\"/?tpl=admin_email\">"+
			"Secure email</a></td>"+
			"<td valign=\"top\">&nbsp;:&nbsp;</td>"+
			"<td valign=\"top\">Specify Email servers and accounts"+
			" that need to be secured.</td></tr>");
	 }
	 // Shown only when the ftpenabled parameter reads as true.
	 if(ftp) {
	     buf.Append("<tr><td valign=\"top\">"+
			"<a href=\"/?tpl=admin_ftp\">"+
			"Secure ftp</a></td>"+
			"<td valign=\"top\">&nbsp;:&nbsp;</td>"+
			"<td valign=\"top\">Specify FTP Server to secure communication"+
			" with.</td></tr>");
	 }
         // Unlike the protocol rows, this row is gated by the enabled state returned from
         // cLoginAcctsConf(), not by the request parameters.
         if(cLoginAcctsConf().isEnabled()) {
             buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_usermgmt\">"+
		    "Login accounts</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Create and manage accounts. Assign "+
		    "access priveledges.</td></tr>");
         }
	 buf.Append("<tr><td valign=\"top\">"+
		    "<a href=\"/?tpl=admin_deployment\">"+
		    "Network Deployment</a></td>"+
		    "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
		    "<td valign=\"top\">Manage network deployment.</td></tr>");
  }
  // Outside the admin check, so every user, admin or not, gets this row.
  buf.Append("<tr><td valign=\"top\">"+
	     "<a href=\"/?tpl=admin_changepassword\">"+
	     "Change Password</a></td>"+
	     "<td valign=\"top\">&nbsp;:&nbsp;</td>"+
	     "<td valign=\"top\">Change your password frequently to maintain"+
	     " security and protect IM policies.</td></tr>");
  // Closes the menu table opened before the admin check, so both admin and non-admin output
  // produce a balanced table.
  buf.Append("</table>");
  buf.Append("<br>");

  /* export/import */
  buf.Append("<!--");
  // Everything from here to the end of the method sits inside the HTML comment opened on the
  // previous line, so the export/import controls are sent but not displayed.
  buf.Append("<hr><br>");
  buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
  buf.Append("<tr><td><font class=\"subheading\">"+
	     "Export/Import policy configuration</font></td></tr>");
  buf.Append("<tr><td>");
  // The export button is a plain link to /policy.xml built by htmlbtn; no form is involved.
  buf.Append
    (TypeConv.toString
     (htmlbtn("Export policy",
	      "/policy.xml")));
  buf.Append("</td></tr>");
  buf.Append("<tr><td>");
  // Multipart encoding is needed to upload the file field named content. The hidden tpl=admin
  // field and the do=Import policy submit value travel with it to /importpolicy.
  buf.Append("<form action=\"/importpolicy\" "+
	     " enctype=\"multipart/form-data\" method=\"POST\">");
  buf.Append("<input type=\"hidden\" name=\"tpl\" value=\"admin\">");
  buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\"><tr>");
  buf.Append("<td>File</td>");
  buf.Append("<td><input type=\"file\" name=\"content\"></td>");
  buf.Append("<td><input type=submit name=\"do\" value=\"Import policy\"></td>");
  buf.Append("</tr></table>");
  // Closes the outer export/import table opened above the form.
  buf.Append("</table>");
  buf.Append("<br>");
  buf.Append("-->");
}

/// <summary>
/// Builds a one-row table in which a left cap image, a cell with a stretched background holding the
/// link, and a right cap image form the button. text and link are inserted exactly as given.
/// </summary>
private string htmlbtn(string text,string link) {
    StringBuilder buf= new StringBuilder();

    buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
    buf.Append("<tr>");
    buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>");
    buf.Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;");
    buf.Append("<a href="+link+" class=\"button_link\">"+text+"</a>");
    buf.Append("&#160;</td>");
    buf.Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>");
    // A 5-pixel blank spacer cell keeps a gap after the right cap, so adjacent buttons don't
    // touch.
    buf.Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>");
    buf.Append("</tr>");
    buf.Append("</table>");

    return buf.ToString();
}

/// <summary>
/// Produces the same markup as htmlbtn, except that the anchor's onClick returns confirmRemove(). A
/// false return cancels the navigation, so the page must supply a confirmRemove script function.
/// </summary>
private string removebtn(string text,string link) {
    StringBuilder buf= new StringBuilder();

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
}
}
