/*
 * Builds the administrator's network deployment page as HTML appended to the caller's buffer.
 * processRequest reads request parameters through a ConfigurationMap, fetches current feature
 * settings, and writes one section per setting. Each section is either a status row whose toggle
 * button links to /conflogstatus, or a form posting to its own handler; most forms carry a hidden
 * tpl of admin_deployment. featureDesc, statusMsgDesc and toggleBtn turn a feature key into a
 * heading, an explanation and a button label, so a key used by a section needs an entry in all
 * three. The connectivity test runs while the page renders: the testconn parameter picks shared
 * TestConn probes through getTestConnections, and each probe opens and closes a real connection.
 */
using System;
using System.Text;
using System.Collections;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.util;
using dorsalin.proxy;
using dorsalin.proxy.core;

namespace dorsalin.httpd.ui {

/// <summary>
/// The page keeps no per-request fields. Every call rebuilds the whole page from the settings as
/// they are at that moment, so the statuses, stored port lists and proxy details shown are read
/// afresh on each render.
/// </summary>
public class AdminDeploymentPage : BasePage {
	/// <summary>
	/// One reachability probe for a host and port, described by a label for the results
	/// table. Instances are shared statics, so they must hold no per-request state.
	/// </summary>
	public class TestConn : LookupCapability
	{
		/// <summary>
		/// Host and port are fixed when the probe is constructed. For the static probes below, that
		/// happens once, when the class is first used, so a later edit to those settings isn't seen
		/// by these instances.
		/// </summary>
		private String m_host;
		private int    m_port;
		/// <summary>
		/// The same text labels the probe's option in the test form and its row in the results
		/// table.
		/// </summary>
		private String m_desc;
		public TestConn(String host, int port, String desc)
		{
			m_host = host;
			m_port = port;
			m_desc = desc;
		}
		/// <summary>
		/// A probe of the server a setting names: the host and port children of a component's
		/// configuration.
		/// </summary>
		public TestConn(String component, String hostKey, String portKey, String desc)
			: this(GlobalConfig.getConfiguration("").getChild(component).getChild(hostKey).getValue().getString(),
			       GlobalConfig.getConfiguration("").getChild(component).getChild(portKey).getValue().getInt(), desc)
		{
		}
		/// <summary>
		/// Reports reachability of m_host:m_port by opening a connection and closing it straight
		/// away, returning true on success. The route is chosen on every call: through the
		/// configured outgoing proxy when it is enabled, otherwise a direct socket.
		/// </summary>
		public bool test()
		{
			// The setting is read at call time, so the same static probe follows the
			// outgoing-proxy toggle without being rebuilt.
			if (cUpstreamProxy().isEnabled())
			{
				dorsalin.net.Connection conn = cUpstreamProxy().connect(m_host, m_port);
				// A connection object that exists but is already closed counts as a failure, just
				// like a null result.
				if (conn != null && !conn.isClosed())
				{
					// Closing on success means the probe holds no connection once it has reported.
					conn.close();
					return true;
				}
				// The failing branch also closes a non-null connection, so neither outcome keeps
				// it.
				if (conn != null)
					conn.close();
				return false;
			}
			else
			{
				// On the direct route, success means only that Helper.newSocket returned a
				// non-null socket for this host and port.
				return dorsalin.util.Helper.newSocket(m_host, m_port, this, true) != null;
			}
		}
		public String desc()
		{
			return m_desc;
		}
	}

	/// <summary>
	/// These four probes are shared by every request and are what getTestConnections hands out; the
	/// option values in the test form must match the keys it accepts. They probe the servers the
	/// settings name: each IM relay's upstream and the KD client's primary server.
	/// </summary>
	private static TestConn testconnMSN  = new TestConn("proxy-msn", "host", "port", "MSN Messenger");
	private static TestConn testconnAOL  = new TestConn("proxy-aim", "host", "port", "AOL Messenger");
	private static TestConn testconnYAHOO= new TestConn("proxy-yim", "host", "port", "Yahoo Messenger");
	/// <summary>
	/// This probe takes its target from the primary-host and primary-port keys, while the three
	/// relay probes use host and port under their own component.
	/// </summary>
	private static TestConn testconnHTTPS= new TestConn("kd-client", "primary-host", "primary-port", "HTTPS - Secure web access");

	/// <summary>
	/// Controls both the language link in the anchor list and the language form. While it is false,
	/// neither is written and s_lang is never read.
	/// </summary>
	private static bool LANG = false;
	/// <summary>
	/// In each entry, getName supplies the submitted option value. getValue supplies both the
	/// visible text and the string compared with the stored property.
	/// </summary>
	private static NameValue[] s_lang = new NameValue[0];
	/// <summary>
	/// Writes the page in a fixed order: heading, anchor links, login accounts, optional language,
	/// inline or passive inspection, SOCKS4 server and port lists, outgoing proxy, connection test,
	/// optional IP groups, then policies. Of the parameters, db is used only to set local encoding,
	/// and every choice comes from param or stored configuration; uri, request and user aren't
	/// read.
	/// </summary>
	public override void processRequest(dorsalin.db.IMArchiveDB db,
			String uri, String request, String user, Hashtable param, StringBuilder buf) {
		// Applied to the archive database's connection before the page reads any stored properties
		// through the archive.
		db.getDB().setLocalEncoding(true);
		// Wraps the request parameters so lookups return typed values and can supply a default, as
		// in get("hosting", "false").
		ConfigurationMap cmap = new ConfigurationMap(param);

		// Each configuration is fetched from the registry by key and cast to DBFeatureConfig. A
		// key registered with another type makes the cast throw InvalidCastException before any
		// HTML is written.
		DBFeatureConfig logconf      = (DBFeatureConfig) ComponentRegistry.get("log-config");
		DBFeatureConfig ftlogconf    = (DBFeatureConfig) ComponentRegistry.get("filetransfer-config");
		DBFeatureConfig ftauditconf  = cFTAuditConf();
		DBFeatureConfig loginacctsconf = cLoginAcctsConf();
		DBFeatureConfig gameconf     = (DBFeatureConfig) ComponentRegistry.get("game-config");
		DBFeatureConfig audioconf    = (DBFeatureConfig) ComponentRegistry.get("audio-config");
		DBFeatureConfig camconf      = (DBFeatureConfig) ComponentRegistry.get("cam-config");

		DBFeatureConfig notifsenderconf   = (DBFeatureConfig) ComponentRegistry.get("notifsender-config");
		DBFeatureConfig notifrecipientconf= (DBFeatureConfig) ComponentRegistry.get("notifrecipient-config");
		DBFeatureConfig suffixpeerconf    = (DBFeatureConfig) ComponentRegistry.get("suffixpeer-config");
		DBFeatureConfig securityconf  = (DBFeatureConfig) ComponentRegistry.get("security-config");

		DBFeatureConfig permissionconf = (DBFeatureConfig) ComponentRegistry.get("permission-config");

		DBFeatureConfig contentpolicyconf = (DBFeatureConfig) ComponentRegistry.get("contentpolicy-config");
		DBFeatureConfig contentnotifconf  = (DBFeatureConfig) ComponentRegistry.get("contentnotif-config");
		DBFeatureConfig reportconf        = (DBFeatureConfig) ComponentRegistry.get("periodicreport-config");

		DBFeatureConfig presenceconf   = (DBFeatureConfig) ComponentRegistry.get("presence-config");
		DBFeatureConfig socialnetworkconf  = (DBFeatureConfig) ComponentRegistry.get("socialnetwork-config");
		DBFeatureConfig ftpserverconf  = (DBFeatureConfig) ComponentRegistry.get("ftpserver-config");

		// tpl is percent-encoded before it is concatenated into toggle links. That way characters
		// such as &, spaces or quotes can't split the /conflogstatus query string or end the
		// unquoted href that htmlbtn writes. A null tpl becomes an empty value.
		String tpl = cmap.get("tpl").getString();
		tpl = tpl == null ? "" : Uri.EscapeDataString(tpl);

		// The IP group section and its link appear when the request says hosting=true or when the
		// IP access list is already enabled. Once that list is on, the section stays visible
		// without the parameter.
		bool dohosting = cmap.get("hosting", "false").getBoolean() ||
			cIPACLConf().isEnabled();

		// Page heading and introductory sentence, written before the anchor list.
		buf .Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">")
		    .Append("<tr><td><font class=\"heading\">Network deployment&nbsp;</font></td></tr>")
		    .Append("<tr><td>Allow multiple accounts to view messages. Configure passive inspection and auditing vs actively manage IM. Allow incoming proxy connections or outgtoing conections through proxy servers.</td></tr>")
		    .Append("</table>")
		    .Append("<br>");

		// Links (basic)
		buf.Append("<table>")
		   .Append("<tr><td><a href=\"#loginaccts\">Additional login accounts</a></td></tr>");

		// The language link is written only under the same flag as the language form, so the
		// anchor it points at always exists.
		if (LANG) {
		  buf.Append("<tr><td><a href=\"#lang\">Language setting</a></td></tr>");
		}

		// Each href here targets the anchor name a later section writes, and for the status
		// sections that name is the feature key. The #proxy link is written even when the
		// inspection section is skipped because no sniffer exists.
		buf.Append("<tr><td><a href=\"#proxy\">Inline vs. passive inspection</a></td></tr>")
		    .Append("<tr><td><a href=\"#proxyd-socks4\">Configure as Socks4 proxy server</a></td></tr>")
		    .Append("<tr><td><a href=\"#upstreamproxy\">Configure outgoing proxy servers</a></td></tr>")
		    .Append("<tr><td><a href=\"#testconn\">Test connectivity</a></td></tr>");

		// The #ipgroup anchor is written only by the IP group section, which uses the same
		// dohosting test.
		if (dohosting) {
			buf .Append("<tr><td><a href=\"#ipgroup\">IP Groups</a></td></tr>");
		}

		buf.Append("<tr><td><a href=\"#policies\">Import/Export policies</a></td></tr>")
		   .Append("</table>")	
	           .Append("<hr>")
                   .Append("<br>");

		// Multi-user access

		{
		// Every toggle section uses one pattern. It reads isEnabled, takes the heading,
		// explanation and button text from the three lookups with the same key, and links to
		// /conflogstatus with the opposite status. Example: with loginaccts enabled, !status is
		// false, so the link carries status=False&feature=loginaccts and the button reads Disable.
		DBFeatureConfig c = loginacctsconf;
		bool status = c.isEnabled();
		String status_s = status ? "Enabled": "Disabled";

		// The key also serves as the anchor name, which is why the link list points at
		// #loginaccts.
		String feature  = "loginaccts";
		String desc     = featureDesc (feature);
		String desc1    = statusMsgDesc (feature, status);
		String desc2    = toggleBtn (feature, status);


		buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">")
		   .Append("<tr><td colspan=2><a name=\"").Append(TypeConv.toString(feature)).Append("\"/><font class=\"subheading\">")
		   .Append(TypeConv.toString(desc)).Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>").Append(TypeConv.toString(status_s))
		   .Append("</b></td></tr>")
		   .Append("<tr><td colspan=2>").Append(TypeConv.toString(desc1)).Append("</td></tr>")
		   .Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>")
		   .Append(TypeConv.toString(htmlbtn(desc2, "/conflogstatus?status=" + (!status) + "&feature=" + feature + "&tpl=" + tpl)))
		   .Append("</td></tr>")
		   .Append("</table>")
                   .Append("<br>");
		}

		// LANG 
		if (LANG) {
		// The language form reads and posts the property named by SNIFFER_INTERFACE_IDX_NAME, the
		// same property that the network interface form below reads and posts.
		String NAME = Constants.SNIFFER_INTERFACE_IDX_NAME;
		String value = LookupCapability.cArchive().getProperty(NAME);
		buf .Append("<br><hr><br>")
	       	    .Append("<form action=\"/setproperty\">")
		    .Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_deployment\">")
		    .Append("<input type=\"hidden\" name=\"name\" value=\"").Append(TypeConv.toString(NAME)).Append("\">")
		    .Append("<table border=\"0\" cellpadding=\"2\" cellspacing=\"2\">")
		    .Append("<tr><td colspan=3><a name=\"lang\"/><font class=\"subheading\">Update language</font></td></tr>")
		    .Append("<tr><td>Select language for reports</td><td>&nbsp;:&nbsp;</td><td>")
		    .Append("<select name=\"value\">");
			// One option is written per s_lang entry; with an empty array the select has no
			// options.
			for (int i=0; i<s_lang.Length; i++) {
			String name = s_lang[i].getName();
			String val  = s_lang[i].getValue();
			// An option is marked when its shown text equals the stored property exactly, with
			// case counted.
			String SEL  = val.Equals(value) ? " SELECTED" : " ";
			buf.Append("<option value=\"").Append(TypeConv.toString(name)).Append("\"")
			   .Append(TypeConv.toString(SEL))
			   .Append(">").Append(TypeConv.toString(val)).Append("</option>");
			}

		buf .Append("</select>")
		    .Append("</td></tr>")
		    .Append("<tr><td colspan=3>&nbsp;&nbsp;<input type=submit name=\"do\" value=\"Set language\"></td></tr>")
		    .Append("</table>")
		    .Append("</form>");
		}

		// Sniffer

		buf.Append("<br><hr><br>");

		// Without a sniffer component the whole inspection section, including the interface
		// picker, is skipped and the SOCKS4 section follows the separator.
		if (cSniffer() != null) {
		// The status shown here is the proxy feature. Its texts describe enabled as inline
		// handling of all IM traffic and disabled as passive inspection of network traffic.
		DBFeatureConfig c = cProxyConf();
		bool status = c.isEnabled();
		String status_s = status ? "Enabled": "Disabled";

		String feature  = "proxy";
		String desc     = featureDesc (feature);
		String desc1    = statusMsgDesc (feature, status);
		String desc2    = toggleBtn (feature, status);


		buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">")
		   .Append("<tr><td colspan=2><a name=\"").Append(TypeConv.toString(feature)).Append("\"/><font class=\"subheading\">")
		   .Append(TypeConv.toString(desc)).Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>").Append(TypeConv.toString(status_s))
		   .Append("</b></td></tr>")
		   .Append("<tr><td colspan=2>").Append(TypeConv.toString(desc1)).Append("</td></tr>")
		   .Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>")
		   .Append(TypeConv.toString(htmlbtn(desc2, "/conflogstatus?status=" + (!status) + "&feature=" + feature + "&tpl=" + tpl)))
		   .Append("</td></tr>")
		   .Append("</table>")
                   .Append("<br>");

		// The interface picker is shown only in passive mode, the one mode where traffic is
		// captured from an adapter.
		if (!c.isEnabled()) {
		// Adapter names are listed in the order getAdapters returns them, and only their position
		// is stored.
		string[] interfaces = cSniffer().getAdapters();

		String NAME = Constants.SNIFFER_INTERFACE_IDX_NAME;
		String value = LookupCapability.cArchive().getProperty(NAME);

		buf .Append("<form action=\"/setproperty\">")
		    .Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_deployment\">")
		    .Append("<input type=\"hidden\" name=\"name\" value=\"").Append(TypeConv.toString(NAME)).Append("\">")
		    .Append("<table>")
		    .Append("<tr><td><font class=\"subheading\">Select Network Interface for inspection</font></td></tr>")
		    .Append("<tr><td>")
		    .Append("<select name=\"value\">");
			// Options are submitted by position, so the stored property is an index string. With a
			// stored "1" and adapters [A, B, C], the check value.Equals(i + "") marks only B as
			// SELECTED. If getAdapters later returns the adapters in another order, the same
			// stored index selects a different adapter.
			for (int i=0; i<interfaces.Length; i++) {
			String SEL = value.Equals(i + "") ? " SELECTED" : "";
			buf.Append("<option value=\"").Append(TypeConv.toString(i)).Append("\"")
			   .Append(TypeConv.toString(SEL))
			   .Append(">").Append(TypeConv.toString(interfaces[i])).Append("</option>");
			}

		buf .Append("</select>")
		    .Append("</td></tr>");

		// The red warning appears when no adapters were found, or when the request passes
		// pcaplink=true, which shows it whatever the adapter count.
		if (interfaces.Length == 0 || cmap.get("pcaplink","false").getBoolean()) {
		buf.Append("<tr><td><font color=\"red\">No Adapters found! Please make sure you have the latest released Packet Capture library installed</font>&nbsp;<a href=\"http://www.vendor.example/winpcaplink.shtml\"><font size=\"-1\">(click here)</font></a></td></tr>");
		}

		buf .Append("<tr><td><input type=\"submit\" value=\"Submit\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>")
		    .Append("</table>")
		    .Append("</form>");
		}
		}
		// /SNIFFER


		// SOCKS4 Server

		buf.Append("<br>")
		   .Append("<hr>")
		   .Append("<br>");

		{
		// Same toggle pattern as above, using the proxyd-socks4 key for the anchor and all three
		// lookups.
		DBFeatureConfig c = cSocks4ProxydConf();
		bool status = c.isEnabled();
		String status_s = status ? "Enabled": "Disabled";

		String feature  = "proxyd-socks4";
		String desc     = featureDesc (feature);
		String desc1    = statusMsgDesc (feature, status);
		String desc2    = toggleBtn (feature, status);


		buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">")
		   .Append("<tr><td colspan=2><a name=\"").Append(TypeConv.toString(feature)).Append("\"/><font class=\"subheading\">")
		   .Append(TypeConv.toString(desc)).Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>").Append(TypeConv.toString(status_s))
		   .Append("</b></td></tr>")
		   .Append("<tr><td colspan=2>").Append(TypeConv.toString(desc1)).Append("</td></tr>")
		   .Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>")
		   .Append(TypeConv.toString(htmlbtn(desc2, "/conflogstatus?status=" + (!status) + "&feature=" + feature + "&tpl=" + tpl)))
		   .Append("</td></tr>")
		   .Append("</table>")
                   .Append("<br>");

		buf.Append("<br>");
		// Two stored port lists are shown side by side: banned ports for the deny-listed mode and
		// allowed ports for the allow-only mode. Both text fields are filled with their stored
		// values whichever mode is active.
		String NAME     = Constants.BANNED_PROXYD_PORTS_NAME;
		String value    = LookupCapability.cArchive().getProperty(NAME);

		String NAME_POS = Constants.ALLOWED_PROXYD_PORTS_NAME;
		String pos_value= LookupCapability.cArchive().getProperty(NAME_POS);

		// Exactly one radio button is CHECKED, chosen by the port whitelist feature. Example: with
		// the whitelist enabled, the value="true" radio is checked and the allowed-ports list is
		// the one that applies.
		bool  whitelist   = cProxyPortWhiteListConf().isEnabled();
		String checked_whitelist = whitelist ? " CHECKED" : "";
		String checked_blacklist = whitelist ? "" : " CHECKED";
		// The form sends whitelist as true or false plus both list fields, named by their property
		// constants, to /adminproxydportconf. The hidden name field carries the banned-list
		// constant.
		buf .Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">")
		    .Append("<form action=\"/adminproxydportconf\">")
		    .Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_deployment\">")
		    .Append("<input type=\"hidden\" name=\"name\" value=\"").Append(TypeConv.toString(NAME)).Append("\">")
		    .Append("<tr><td colspan=5><font class=\"subheading\">Outgoing connections to ports</font></td></tr>")
		    .Append("<tr><td><INPUT TYPE=\"radio\" NAME=\"whitelist\" VALUE=\"true\"").Append(TypeConv.toString(checked_whitelist)).Append("></td><td>&nbsp;</td><td>Allow only outgoing connections to ports</td><td>&nbsp;:&nbsp;</td><td><input size=30 type=\"text\" name=\"").Append(TypeConv.toString(NAME_POS)).Append("\" value=\"").Append(TypeConv.toString(pos_value)).Append("\"></td></tr>")
		    .Append("<tr><td><INPUT TYPE=\"radio\" NAME=\"whitelist\" VALUE=\"false\"").Append(TypeConv.toString(checked_blacklist)).Append("></td><td>&nbsp;</td><td>Allow all connections, except to ports</td><td>&nbsp;:&nbsp;</td><td><input size=30 type=\"text\" name=\"").Append(TypeConv.toString(NAME)).Append("\" value=\"").Append(TypeConv.toString(value)).Append("\"></td></tr>")
		    .Append("<tr><td colspan=5>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Submit\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>")
		    .Append("</form>")
		    .Append("</table>");
		}
		// /SOCKS4


		// Upstream Proxy

		buf.Append("<br>")
		   .Append("<hr>")
		   .Append("<br>");

		// Unlike the other sections, the status reads Proxy Server or Direct Connection, and the
		// button names the mode a click switches to.
		if (true) {
		UpstreamProxyConf c = LookupCapability.cUpstreamProxy();
		bool status = c.isEnabled();
		String status_s = status ? "Proxy Server" : "Direct Connection";
		String feature  = "upstreamproxy";
		String desc     = featureDesc (feature);
		String desc1    = statusMsgDesc (feature, status);
		String desc2    = toggleBtn (feature, status);


		buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">")
		   .Append("<tr><td colspan=2><a name=\"").Append(TypeConv.toString(feature)).Append("\"/><font class=\"subheading\">")
		   .Append(TypeConv.toString(desc)).Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>").Append(TypeConv.toString(status_s))
		   .Append("</b></td></tr>")
		   .Append("<tr><td colspan=2>").Append(TypeConv.toString(desc1)).Append("</td></tr>")
		   .Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>")
		   .Append(TypeConv.toString(htmlbtn(desc2, "/conflogstatus?status=" + (!status) + "&feature=" + feature + "&tpl=" + tpl)))
		   .Append("</td></tr>")
		   .Append("</table>")
                   .Append("<br>");


		// Server details are shown only in proxy mode. In direct mode only the status row and the
		// toggle appear.
		if (status) {
		// Each type flag marks its own option. If none is true, the browser shows the first
		// option, SOCKS Version 4, as the current choice.
		String sel1 = c.isSocks4Enabled() ? "SELECTED" : "";
		String sel2 = c.isSocks5Enabled() ? "SELECTED" : "";
		String sel3 = c.isHttpProxyEnabled() ? "SELECTED" : "";
		// The form is filled from the stored outgoing proxy settings, including the password
		// field. Unlike the other forms, it has no tpl field.
		buf.Append("<form action=\"/adminproxyconf\">")
		   .Append("<table cellpadding=1 cellspacing=1>")
		   .Append("<tr><td>Type</td><td>&nbsp;:&nbsp;</td>")
		   .Append("<td>")
		   .Append("<select name=\"type\">")
		   .Append("<option value=\"socks4\"").Append(TypeConv.toString(sel1)).Append(">SOCKS Version 4</option>")
		   .Append("<option value=\"socks5\"").Append(TypeConv.toString(sel2)).Append(">SOCKS Version 5</option>")
		   .Append("<option value=\"http\"").Append(TypeConv.toString(sel3)).Append(">HTTP Proxy</option>")
		   .Append("</select>")
		   .Append("</td>")
		   .Append("</tr>")
		   .Append("<tr><td>Server</td><td>&nbsp;:&nbsp;</td><td><input size=30 type=\"text\" name=\"server\" value=\"")
		   .Append(TypeConv.toString(LookupCapability.cUpstreamProxy().getServer())).Append("\"></td></tr>")
		   .Append("<tr><td>Port</td><td>&nbsp;:&nbsp;</td><td><input size=30 type=\"text\" name=\"port\" value=\"")
		   .Append(TypeConv.toString(LookupCapability.cUpstreamProxy().getPort())).Append("\"></td></tr>")
		   .Append("<tr><td>User ID</td><td>&nbsp;:&nbsp;</td><td><input size=30 type=\"text\" name=\"userid\" value=\"")
		   .Append(TypeConv.toString(LookupCapability.cUpstreamProxy().getUserID())).Append("\"></td></tr>")
		   .Append("<tr><td>Password</td><td>&nbsp;:&nbsp;</td><td><input size=30 type=\"password\" name=\"password\" value=\"")
		   .Append(TypeConv.toString(LookupCapability.cUpstreamProxy().getPassword())).Append("\"></td></tr>")
		   .Append("<!--")
		   .Append("<tr><td>Realm</td><td>&nbsp;:&nbsp;</td><td><input size=30 type=\"text\" name=\"realm\" value=\"")
		   .Append(TypeConv.toString(LookupCapability.cUpstreamProxy().getRealm())).Append("\"></td></tr>")
		   .Append("-->")
		   .Append("<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Update\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>")
		   .Append("</table>")
		   .Append("</form>");

		buf.Append("<br>");
		}
		}
		// /Upstream Proxy

		{
		// Submitting sends tpl=admin_deployment and the chosen testconn key as query parameters to
		// /. The results table below is built only on a request that carries such a key.
		buf.Append("<br><hr><br>")
	       	   .Append("<form action=\"/\">")
		   .Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_deployment\">")
		   .Append("<table border=\"0\" cellpadding=\"2\" cellspacing=\"2\">")
		   .Append("<tr><td colspan=3><a name=\"testconn\"/><font class=\"subheading\">Test connection</font></td></tr>")
		   .Append("<tr><td colspan=3>Test necessary network connectivity</td></tr>")
		   .Append("<tr>")
		   .Append("<td>Type</td><td>&nbsp;:&nbsp;</td>")
		   .Append("<td>")
		   .Append("<select name=\"testconn\">")
		   .Append("<option value=\"all\">All Services</option>")
		   .Append("<option value=\"msn\">").Append(TypeConv.toString(testconnMSN.desc())).Append("</option>")
		   .Append("<option value=\"aol\">").Append(TypeConv.toString(testconnAOL.desc())).Append("</option>")
		   .Append("<option value=\"yahoo\">").Append(TypeConv.toString(testconnYAHOO.desc())).Append("</option>")
		   .Append("<option value=\"https\">").Append(TypeConv.toString(testconnHTTPS.desc())).Append("</option>")
		   .Append("</select>")
		   .Append("</td>")
		   .Append("</tr>")
		   .Append("<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Test\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>")
		   .Append("</table>")
		   .Append("</form>");


		// The key is lowercased before matching, so MSN and msn select the same probe. A missing
		// parameter defaults to an empty string, which matches nothing, so an ordinary page view
		// runs no probes.
		TestConn[] conns = getTestConnections(cmap.get("testconn","")
							.getString().ToLower());

		// An empty array leaves out the results table entirely rather than writing an empty one.
		if (conns.Length > 0) {
		buf.Append("<br>");
		buf.Append("<table>");
		buf.Append("<tr><td colspan=3><b><i>Test Connection Results</i></b></td></tr>");
		// Probes run one after another while the page is being written, so the response isn't
		// finished until every attempt returns. Choosing all means four connection attempts in
		// sequence.
		for (int i=0; i<conns.Length; i++) {
		buf.Append("<tr><td><i>").Append(TypeConv.toString(conns[i].desc()))
		   .Append("</i></td><td>&nbsp;<i>:</i>&nbsp;</td><td><i>")
		   .Append(TypeConv.toString(conns[i].test() ? "Available" : "Failed"))
		   .Append("</i></td></tr>");
		}
		buf.Append("</table>");
		}

		}

		// IP Groupings and ACL

		if (dohosting) {
		// Same toggle pattern for the ipacl key. The link list points at #ipgroup, written by the
		// table after this one, not at this section's #ipacl anchor.
		DBFeatureConfig c = cIPACLConf();
		bool   status = c.isEnabled();
		String status_s = status ? "Enabled": "Disabled";
		String feature  = "ipacl";
		String desc     = featureDesc (feature);
		String desc1    = statusMsgDesc (feature, status);
		String desc2    = toggleBtn (feature, status);

		buf.Append("<br><hr><br>");
		buf.Append("<table border=\"0\" cellpadding=\"1\" cellspacing=\"1\" width=\"100%\">")
		   .Append("<tr><td colspan=2><a name=\"").Append(TypeConv.toString(feature)).Append("\"/><font class=\"subheading\">")
		   .Append(TypeConv.toString(desc)).Append("&nbsp;</font>&nbsp;&nbsp;:&nbsp;&nbsp;<b>")
		   .Append(TypeConv.toString(status_s)).Append("</b></td></tr>")
		   .Append("<tr><td colspan=2>").Append(TypeConv.toString(desc1)).Append("</td></tr>")
		   .Append("<tr><td>Toggle status&nbsp;&nbsp;:&nbsp;&nbsp;</td><td align=left>")
		   .Append(TypeConv.toString(htmlbtn(desc2, "/conflogstatus?status=" + (!status) + "&feature=" + feature + "&tpl=" + tpl)))
		   .Append("</td></tr>")
		   .Append("</table>")
                   .Append("<br>");

		buf.Append("<br>");
		// The textarea shows the current content of groupip.props under the registry location,
		// read again on each render, and the edited text is posted to /updategroupip. The button
		// above links to /ipgroupaccts.txt, the listing of IM accounts associated with IP groups.
		buf.Append("<table border=\"0\" cellpadding=\"4\" cellspacing=\"4\" width=\"100%\">")
		   .Append("<tr><td><a name=\"ipgroup\"/><font class=\"subheading\">IP Groups and IM accounts</font></td></tr>")
		   .Append("<tr><td>")
		   .Append(TypeConv.toString(htmlbtn("IM accounts associated with IP groups", "/ipgroupaccts.txt")))
		   .Append("</td></tr>")
		   .Append("<tr><td>")
		   .Append("<form action=\"/updategroupip\"  method=\"POST\">")
		   .Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_deployment\">")
		   .Append("<textarea name=\"groupip\" rows=10 cols=80>")
		   .Append(TypeConv.toString(dorsalin.util.Helper.getFileData(
			dorsalin.framework.ComponentRegistry.getLocation(), "groupip.props", this)))
		   .Append("</textarea>")
		   .Append("<br>&nbsp;&nbsp;<input type=submit name=\"do\" value=\"Update IP groups\">")
		   .Append("</form>")
		   .Append("</td></tr>")
		   .Append("</table>");
		}

		// Policies
		buf.Append("<br><hr><br>");
		// The import textarea always starts empty. Existing policies are reached only through the
		// /policy.xml link, and pasted text is posted to /importpolicy.
		buf.Append("<table border=\"0\" cellpadding=\"4\" cellspacing=\"4\" width=\"100%\">")
		   .Append("<tr><td><a name=\"policies\"/><font class=\"subheading\">View or import policies</font></td></tr>")
		   .Append("<tr><td>View existing policies or bulk update policies</td></tr>")
		   .Append("<tr><td>")
		   .Append(TypeConv.toString(htmlbtn("Existing policies", "/policy.xml")))
		   .Append("</td></tr>")
		   .Append("<tr><td>")
		   .Append("<form action=\"/importpolicy\"  method=\"POST\">")
		   .Append("<input type=\"hidden\" name=\"tpl\" value=\"admin_deployment\">")
		   .Append("<textarea name=\"policy\" rows=8 cols=60></textarea>")
		   .Append("<br>&nbsp;&nbsp;<input type=submit name=\"do\" value=\"Import policy\">")
		   .Append("</form>")
		   .Append("</td></tr>")
		   .Append("</table>");

		buf.Append("<br>");

	}

	/// <summary>
	/// Maps an already lowercased key to probes. all gives the four shared probes in a fixed order;
	/// "yim" and "yahoo" select the same probe, as do "aim" and "aol"; "msn" and "https" select one
	/// each. Any other key, including empty, yields an empty array. Each call builds a new array
	/// holding the shared static instances.
	/// </summary>
	private TestConn[] getTestConnections(String testconn) {
		if (testconn.Equals("all")) {
		TestConn[] conns = new TestConn[4];
		conns[0] = testconnMSN;
		conns[1] = testconnAOL;
		conns[2] = testconnYAHOO;
		conns[3] = testconnHTTPS;
		return conns;
		} else if (testconn.Equals("yim") || testconn.Equals("yahoo")) {
		TestConn[] conns = new TestConn[1];
		conns[0] = testconnYAHOO;
		return conns;
		} else if (testconn.Equals("aim") || testconn.Equals("aol")) {
		TestConn[] conns = new TestConn[1];
		conns[0] = testconnAOL;
		return conns;
		} else if (testconn.Equals("msn")) {
		TestConn[] conns = new TestConn[1];
		conns[0] = testconnMSN;
		return conns;
		} else if (testconn.Equals("https")) {
		TestConn[] conns = new TestConn[1];
		conns[0] = testconnHTTPS;
		return conns;
		}
		return new TestConn[0];
	}

	/// <summary>
	/// Returns a button drawn as a one-row table: left edge image, a cell with the fill background
	/// holding the link, right edge image and a spacer. Neither argument is escaped, and link is
	/// written into href without quotes, so a space in link would end the attribute early.
	/// </summary>
	private String htmlbtn(String text, String link) {
		StringBuilder buf = new StringBuilder();
		buf .Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">")
	  	    .Append("<tr>")
		    .Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>")
	  	    .Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;")
		    .Append("<a href=").Append(link).Append(
				" class=\"button_link\">").Append(text).Append("</a>&#160;</td>")
		    .Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>")
	  	    .Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>")
		    .Append("</tr>")
		    .Append("</table>");
		return buf.ToString();
	}

	/// <summary>
	/// Writes the same markup as htmlbtn, except that the link's onClick returns confirmRemove().
	/// In a browser, a false return from that handler cancels following the link.
	/// </summary>
	private String removebtn(String text, String link) {
		StringBuilder buf = new StringBuilder();
		buf .Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">")
	  	    .Append("<tr>")
		    .Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>")
	  	    .Append("<td background=\"./webui/button_center_fill_1x20.gif\">&#160;")
		    .Append("<a href=").Append(link).Append(
		" class=\"button_link\" onClick=\"return confirmRemove()\">")
		    .Append(text).Append("</a>&#160;</td>")
		    .Append("<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>")
	  	    .Append("<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>")
		    .Append("</tr>")
		    .Append("</table>");
		return buf.ToString();
	}

	/// <summary>
	/// Returns the label for the action a click performs, so it names the state the feature moves
	/// to: Disable while enabled, Enable while disabled. Most keys use that pair. A few have their
	/// own wording, such as permission (Disable IM or Enable IM) and filetransfer. Comparisons are
	/// exact and case-sensitive, and an unlisted key returns "unknown-" followed by the key, which
	/// appears on the page as is.
	/// </summary>
	private String toggleBtn(String feature, bool enabled) {
		if (feature.Equals("log")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("alwayscountmsgs")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("indexer")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("txtreplace")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("ipacl")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("aliashostname")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("adminacctacl")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("permission")) {
			return enabled ? "Disable IM" : "Enable IM";
		}
		if (feature.Equals("msnallow")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("aimallow")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("yimallow")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("contentpolicy")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("contentnotif")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("contentblock")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("filetransfer")) {
			return enabled ? "Disable File Transfer" : "Allow File Transfer";
		}
		if (feature.Equals("filetransferaudit")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("presence")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("socialnetwork")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("proxyd-socks4")) {
			return enabled ? "Disable" : "Enable";
		}
		// Here both labels begin with Protect, and the one shown depends on which access, client
		// or server, is currently protected.
		if (feature.Equals("ftpserver")) {
			return enabled ? "Protect client access" : "Protect server access";
		}
		if (feature.Equals("cam")) {
			return enabled ? "Disable Web Cam" : "Enable Web Cam";
		}
		if (feature.Equals("audio")) {
			return enabled ? "Disable Voice Chat" : "Enable Voice Chat";
		}
		if (feature.Equals("game")) {
			return enabled ? "Disable Games" : "Enable Games";
		}
		if (feature.Equals("notifsender")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("notifrecipient")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("periodicreport")) {
			return enabled ? "Disable email report" : "Enable email report";
		}
		if (feature.Equals("loginaccts")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("localiplock")) {
			return enabled ? "Disable" : "Enable";
		}
		if (feature.Equals("proxy")) {
			return enabled ? "Disable" : "Enable";
		}
		// The label names the target mode. While the outgoing proxy is on, the button reads Direct
		// Connection; while it is off, Proxy Server.
		if (feature.Equals("upstreamproxy")) {
			return enabled ? "Direct Connection" : "Proxy Server";
		}
		if (feature.Equals("suffixpeer")) {
			return enabled ? "Disable" : "Enable";
		}
		// The label describes the policy a click switches to: enabled shows the conditional
		// option, disabled shows Always Secure.
		if (feature.Equals("security")) {
			return enabled ? "Secure if recipient IM client accepts secured message" : "Always Secure";
		}

		return "unknown-" + feature;
	}

	/// <summary>
	/// Returns the heading shown before a section's status. It covers the same 32 keys as toggleBtn
	/// and statusMsgDesc, while this page's own sections use five of them: loginaccts, proxy,
	/// proxyd-socks4, upstreamproxy and ipacl.
	/// </summary>
	private String featureDesc(String feature) {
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
			// The ftpserver heading is the single word Protect; its status text explains what is
			// protected in each state.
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

		return "unknown-" + feature;
	}

	/// <summary>
	/// Returns the sentence explaining the current state, not the state a toggle would produce.
	/// Several texts contain &lt;i&gt; markup, and the page writes them unescaped so the markup
	/// takes effect. Like the other two lookups, an unlisted key yields "unknown-" plus the key.
	/// </summary>
	private String statusMsgDesc(String feature, bool enabled) {
		if (feature.Equals("log")) {
			return enabled ? "All IM Conversations will be archived, except if the conversation has a participant in the <i>Never</i> Archive List." :
						"IM Conversations will Not be archived, except if the conversation has a participant in the <i>Always</i> Archive List.";
		}
		if (feature.Equals("adminacctacl")) {
			return enabled ? "Login account can access all IM conversations, except those in the <i>Never</i> visible list" :
						"Login account cannot access any IM conversation, except those in the <i>Always<i> visible list";
		}
		if (feature.Equals("alwayscountmsgs")) {
			return enabled ? "Count of messages exchanged in a conversation increases even if messages are not archived." :
						"Count of messages in a conversation increases only if messages are archived.";
		}
		if (feature.Equals("indexer")) {
			return enabled ? "Each IM message is indexed and can be obtained through search. This adds a small overhead on each message transmitted" :
						"IM Messages is are not indexed. One can periodically <i>Reindex</i> the entire repository and create current search index.";
		}
		if (feature.Equals("txtreplace")) {
			return enabled ? "Each outgoing IM is scanned for specific words and text is replaced on match." :
						"Word replacement rules do not apply for outgoing messages.";
		}
		if (feature.Equals("ipacl")) {
			return enabled ? "Incoming connections are only allowed from specific IP addresses." :
						"Incoming connections are allowed from all IP addresses.";
		}
		if (feature.Equals("aliashostname")) {
			return enabled ? "Reports show source machine name with indentified IM account for internal users. This can help map IM accounts to network location and indentify source of connections." : "Reports do not have source machine information.";
		}
		if (feature.Equals("permission")) {
			return enabled ? "All IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List." : "IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
		}
		if (feature.Equals("msnallow")) {
			return enabled ? "All MSN IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List." : "MSN IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
		}
		if (feature.Equals("aimallow")) {
			return enabled ? "All AOL and ICQ IM Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List." : "AOL and ICQ IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
		}
		if (feature.Equals("yimallow")) {
			return enabled ? "All Yahoo Conversations are allowed, except if the conversation has a participant in the <i>Never allowed</i> List." : "Yahoo IM Conversations will Not be allowed, except if the conversation has a participant in the <i>Always allowed</i> List.";
		}
		if (feature.Equals("presence")) {
			return enabled ? "Presence status(Online/Offline/Away/Idle) of all known users and contacts is logged." :
						"Presence status(Online/Offline/Away/Idle) is not logged.";
		}
		if (feature.Equals("socialnetwork")) {
			return enabled ? "Knowledge of connections or social network is tracked. <i>Contacts of</i> and <i>contacts to</i> an IM account is logged." :
						"Knowledge of connections or social network is not tracked. ";
		}
		if (feature.Equals("proxyd-socks4")) {
			return enabled ? "IM applications can integrate with networkTwister SOCKS4 Proxy."
				       : "Proxy connections are rejected.";
		}
		// The enabled text covers clients with the ftp client access; the disabled text covers
		// access from an ftp client to a server.
		if (feature.Equals("ftpserver")) {
			return enabled ? "Access to FTP server is audited and transparently secured for clients that have networkTwister ftp client access." :
				"Access from your ftp client to server is audited and secured.";
		}
		if (feature.Equals("contentpolicy")) {
			return enabled ? "Users can alter security and message archive policy for a conversation by sending 'special' messages." :
						"Users cannot alter the security or message archive policy.";
		}
		if (feature.Equals("contentnotif")) {
			return enabled ? "Notify if users are exchanging messages with specified keywords." : "Content based notification is disabled.";
		}
		if (feature.Equals("contentblock")) {
			return enabled ? "Block messages containing objectionable phrase." : "Do not block messages based on their content.";
		}
		if (feature.Equals("filetransfer")) {
			return enabled ? "File Transfer is allowed, except if participant is in the <i>Never</i> allow list" : "File Transfer is not allowed, except if participant is in the <i>Always</i> allow list."; }
		if (feature.Equals("filetransferaudit")) {
			return enabled ? "File Transfer Auditing is enabled" : "File Transfer auditing is disabled";
		}
		if (feature.Equals("cam")) {
			return enabled ? "Web Cam will be allowed, except if a participant is in the <i>Never</i> Allow Web Cam List." : "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Web Cam List.";
		}
		if (feature.Equals("audio")) {
			return enabled ? "Voice Chat will be allowed, except if a participant is in the <i>Never</i> Allow Voice Chat List." : "Web Cam will Not be allowed, except if a participant is in the <i>Always</i> Allow Voice Chat List.";
		}
		if (feature.Equals("game")) {
			return enabled ? "Playing Games will be allowed, except if a participant is in the <i>Never</i> Allow Games List." : "Playing Games will Not be allowed, except if a participant is in the <i>Always</i> Allow Games List.";
		}
		if (feature.Equals("notifsender")) {
			return enabled ? "Users will be notified if IM conversations are either archived or logged" : "Users will not be notified if IM Conversations are archived or logged";
		}
		if (feature.Equals("notifrecipient")) {
			return enabled ? "Contacts will be notified if IM conversation is unsecure" : "Contacts will not be notified if IM conversation is unsecure";
		}
		if (feature.Equals("periodicreport")) {
			return enabled ? "Generate email report with Instant messages exchanged" : "Do not send report of Instant messages";
		}
		if (feature.Equals("loginaccts")) {
			return enabled ? "Additional login accounts can be created. Additional login accounts can be setup to limit access to a subset of IM archive" : "Additional login accounts are not allowed. Only the <i>admin</i> user may access archived messages.";
		}
		if (feature.Equals("localiplock")) {
			return enabled ? "IM sessions from only local machine are accepted and managed" :
				"IM Sessions from external machines are accepted and managed.";
		}
		// The disabled text describes passive inspection, the state in which processRequest shows
		// the network interface picker.
		if (feature.Equals("proxy")) {
			return enabled ? "All IM communication goes through networkTwister. This allows administrators to apply IM policies" :
					 "IM traffic over network is inspected. This allows administrators to audit but not control or secure messages.";
		}
		// These texts explain the route outgoing connections take; processRequest shows the server
		// form only in the enabled state.
		if (feature.Equals("upstreamproxy")) {
			return enabled ? "Outgoing connections go through proxy server." : "Direct internet connection. No need to go through proxy server.";
		}
		if (feature.Equals("suffixpeer")) {
			return enabled ? "Contact name has suffix '(security)' if messages are exchanged securely" : "Contact name does not show security status";
		}
		if (feature.Equals("security")) {
			return enabled ? "Messages are sent securely only if recipient can recieve secure messages in their IM client, otherwise a link to fetch messages securely is sent" : "Messsages are sent securely only if recipient can recieve secure messages";
		}

		// Reached only for a key that matches none of the branches above.
		return "unknown-" + feature;
	}
}
}
