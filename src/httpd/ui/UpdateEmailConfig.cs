using System.Collections;
using System.Net;
using SecureIM;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.log;
using dorsalin.net;
using dorsalin.proxy.core;
using dorsalin.proxy.kd;
using dorsalin.proxy.security;
using dorsalin.util;

namespace dorsalin.httpd.ui
{
	public class UpdateEmailConfig: LogCapability, HttpdURIHandler, Redirectable
	{
		public void processRequest(string uri ,string request ,string user ,Hashtable param ,Connection output){
			ConfigurationMap cm = new ConfigurationMap(param);
			string smtp = cm.get("smtp").getString();
			string pop3 = cm.get("pop3").getString();
			string email = cm.get("email").getString();
			IMArchiveDB db = new IMArchiveDBImpl(false);
			try {
				this.updateSMTPProxy(db ,smtp ,email);
				this.updatePOP3Proxy(db ,pop3);
			}
			finally {
				db.close();
			}
			
			KDClientKeyMsgIDStore store = (KDClientKeyMsgIDStore)ComponentRegistry.get("kd-clientstore");
			ProxyCryptoFactory factory = (ProxyCryptoFactory)ComponentRegistry.get("crypto-factory");
			Crypto crypto = factory.get();
			string [] uids = store.getLocalUserid( dorsalin.proxy.core.Constants.PROTO_MAIL );
			for( int i = 0; i < uids.Length; i++ ) {
			crypto.endAccountHandler( dorsalin.proxy.core.Constants.PROTO_MAIL, uids[i], "" );
			}
			uids = dorsalin.util.Helper.split( email, "," );
			for( int i = 0; i < uids.Length; i++ ) {
				crypto.announceAccountHandler( dorsalin.proxy.core.Constants.PROTO_MAIL, uids[i], "" );
			}

			throw new RedirectException("/?tpl=admin_email");
		}

		private string getAddress(string hostname){
			IPAddress [] addresss = dorsalin.util.Helper.dnsResolve(hostname);
			IPAddress address = addresss[0];
			return address.ToString();
		}
		private void updateSMTPProxy(IMArchiveDB db,string hostname,string email){
			DNSHostUpdate.cleanupSMTPServer();
			string address = this.getAddress(hostname);
			db.removeProxyServers(50);
			db.newProxyServer(50).setRemoteHostname(hostname).setRemoteAddress(address).setRemotePort(25).setAccounts(email).commit();
			ComponentRegistry.setRegisteredEmail(email);
			this.setListenerInfo("proxy-smtp" ,address ,25);
			DNSHostUpdate.initSMTPServer(hostname);
		}
		private void updatePOP3Proxy(IMArchiveDB db, string hostname){
			DNSHostUpdate.cleanupPOP3Server();
			string address = this.getAddress(hostname);
			db.removeProxyServers(49);
			db.newProxyServer(49).setRemoteHostname(hostname).setRemoteAddress(address).setRemotePort(110).commit();
			this.setListenerInfo("proxy-pop3",address,110);
			DNSHostUpdate.initPOP3Server(hostname);
		}

		private void setListenerInfo(string name ,string host ,int port){
			ListenerImpl listener = (ListenerImpl)ComponentRegistry.get(name);
			listener.setRemoteHost(host,port);
		}
	}
}
