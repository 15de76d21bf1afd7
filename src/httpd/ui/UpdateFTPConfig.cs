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
    public class UpdateFTPConfig : LogCapability, HttpdURIHandler, Redirectable
    {
        public void processRequest(
            string uri,
            string request,
            string user ,
            Hashtable param,
            Connection output
        )
        {
            ConfigurationMap cm = new ConfigurationMap(param);
            string ftp = cm.get("ftp").getString();
            string license = cm.get("license").getString();
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try {
                this.updateFTPProxy(db ,ftp ,license);
            }
            finally {
                db.close();
            }
            throw new RedirectException("/?tpl=admin_ftp");
        }

        private string getAddress(string hostname){
            IPAddress [] addresss = dorsalin.util.Helper.dnsResolve(hostname);
            IPAddress address = addresss[0];
            return address.ToString();
        }
        private void updateFTPProxy(IMArchiveDB db,string hostname,string license){
            DNSHostUpdate.cleanupFTPServer();
            string address = this.getAddress(hostname);
            db.removeProxyServers(48);
            db.newProxyServer(48).setRemoteHostname(hostname).setRemoteAddress(address).setRemotePort(21).setAccounts(license).commit();
            this.setListenerInfo("proxy-ftp" ,address ,21);
            DNSHostUpdate.initFTPServer(hostname);
        }

        private void setListenerInfo(string name ,string host ,int port){
            ListenerImpl listener = (ListenerImpl)ComponentRegistry.get(name);
            listener.setRemoteHost(host,port);
        }
    }
}
