/*
 * Holds the admin handlers for user accounts, the IM protocol settings form and the proxy port
 * lists. The three commands read request parameters through a ConfigurationMap, make their change
 * through shared components (the authenticator, the port whitelist config, the archive
 * properties), and then stop by throwing a RedirectException. That redirect targets "/?tpl=" plus
 * the requested template name. The protocols page writes nothing to the database. It only reads
 * three feature flags and appends an HTML form whose checkbox names match the protocol keys.
 */
using System;
using System.Collections;
using System.Text;
using System.Net.Sockets;

using dorsalin.util;
using dorsalin.proxy;
using dorsalin.proxy.indexer;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.proxy.core;
using dorsalin.proxy.io;
using dorsalin.proxy.security;
using dorsalin.proxy.im;


namespace dorsalin.httpd.ui
{
   public class AdminRemoveAcctCmd: BaseCmd
   {
      public override bool isAdminCmd() { return true; }

		public override void processRequest(string uri, String request, String user, Hashtable param, Connection output)
		{
         ConfigurationMap cFull = new ConfigurationMap(param);
			// When no "tpl" parameter is sent, the redirect falls back to the admin_usermgmt
			// template.
			String tpl = cFull.get("tpl", "admin_usermgmt").getString();

         // Each "recvid" value is removed in turn, so several accounts can be deleted in one
         // request. An empty array removes nothing but still redirects.
         String[] uids = cFull.getStringValues("recvid");
         for (int i=0; i<uids.Length; i++)
         {
            cAuthenticator().removeUser(uids[i]);
         }

         // Nothing is written to output; the thrown redirect is the command's only response.
         throw new RedirectException("/?tpl=" + tpl);
      }
   }

   public class AdminResetPasswordCmd: BaseCmd
   {
		public override bool isAdminCmd() { return true; }

      public override void processRequest(string uri, String request, String user, Hashtable param, Connection output)
      {
         ConfigurationMap cFull = new ConfigurationMap(param); 
         String uid = cFull.get("userid").getString();
         String newPwd = cFull.get("newpwd").getString();
         String verifyPwd = cFull.get("verifypwd").getString();
         String tpl = cFull.get("tpl", "admin_usermgmt").getString();

         // A mismatch between the two password fields skips setPassword without any message, and
         // the request still redirects normally.
         if (newPwd.Equals(verifyPwd))
         {
            cAuthenticator().setPassword(uid,newPwd);
         }

         throw new RedirectException("/?tpl=" + tpl);
      }

   }

   public class AdminProtocolsPage : BasePage
   {
      public override void processRequest(IMArchiveDB db, String uri, String request, String user, 
                                   Hashtable param, StringBuilder buf)
      {
         db.getDB().setLocalEncoding(true);

         ConfigurationMap cFull = new ConfigurationMap(param); 

         // Each component is fetched by name and cast. If the registered object is not a
         // DBFeatureConfig, the cast throws InvalidCastException before any HTML is appended.
         DBFeatureConfig aim 
            = (DBFeatureConfig)(ComponentRegistry.get("aimallow-config"));
         DBFeatureConfig yim 
            = (DBFeatureConfig)(ComponentRegistry.get("yimallow-config"));
         DBFeatureConfig msn 
            = (DBFeatureConfig)(ComponentRegistry.get("msnallow-config"));

         // The marker is spliced just before the input tag's closing '>'. For example, if only MSN
         // is enabled, only that checkbox renders pre-checked.
         String aimChecked = (aim.isEnabled())? "CHECKED" : "";
         String yimChecked = (yim.isEnabled())? "CHECKED" : "";
         String msnChecked = (msn.isEnabled())? "CHECKED" : "";

         buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">");
         // Browsers send a checkbox only when it is ticked. The handler therefore receives "true"
         // for ticked protocols and nothing at all for the rest.
         buf.Append("<form action=\"/enableprotocols\">");
         buf.Append("<tr><td colspan=3><font class=\"subheading\">Select IM Protocols to Manage</font></td></tr>");
         buf.Append("<tr><td colspan=3>At least one protocol should be enabled</td></tr>");
         buf.Append("<tr><td><B>Protocol</b></td><td>;&nbsp;&nbsp;&nbsp;</td><td><b>Enabled</b></td></tr>");
         buf.Append("<tr><td>AOL and ICQ Messaging</td><td>;&nbsp;:&nbsp;</td><td><INPUT TYPE=CHECKBOX NAME=\"aim\" VALUE=\"true\"");
         buf.Append(TypeConv.toString(aimChecked));
         buf.Append("></td></tr>");
         buf.Append("<tr><td>MSN Messenger</td><td>;&nbsp;:&nbsp;</td><td><INPUT TYPE=CHECKBOX NAME=\"msn\" VALUE=\"true\"");
         buf.Append(TypeConv.toString(msnChecked));
         buf.Append("></td></tr>"); 
         buf.Append("<tr><td>Yahoo Messenger</td><td>;&nbsp;:&nbsp;</td><td><INPUT TYPE=CHECKBOX NAME=\"yim\" VALUE=\"true\"");
         buf.Append(TypeConv.toString(yimChecked));
         buf.Append("></td></tr>");  
         buf.Append("<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Submit\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>");
         buf.Append("</table>"); 
         buf.Append("</form>"); 
      }
   }

   public class AdminProxydPortConf: BaseCmd
   {
      public override bool isAdminCmd() { return true; }

      public override void processRequest(string uri, String request, String user, Hashtable param, Connection output)
      {
         ConfigurationMap cFull = new ConfigurationMap(param); 

         bool whiteListChecked 
            = cFull.get("whitelist", "").getBoolean();

         String[] configNames = new String[2];
         configNames[0] = Constants.ALLOWED_PROXYD_PORTS_NAME;
         configNames[1] = Constants.BANNED_PROXYD_PORTS_NAME;

         // The whitelist switch is set from the request before either port list is stored.
         cProxyPortWhiteListConf().setEnabled(whiteListChecked);

         // Both the allowed and banned lists are written on every submit. A parameter missing from
         // the request overwrites its property with an empty string.
         for (int i=0; i<configNames.Length; i++)
         {
            String configName = configNames[i];
            String ports = cFull.get(configName, "").getString();

            LookupCapability.cArchive().setProperty(configName, ports);
         }

         // When no "tpl" parameter is sent, the redirect falls back to the admin_deployment
         // template.
         String tpl = cFull.get("tpl", "admin_deployment").getString();

			throw new RedirectException("/?tpl=" + tpl);
      }

   }

}
