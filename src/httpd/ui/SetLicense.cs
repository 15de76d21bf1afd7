using System;
using System.Collections;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.proxy.kd;
using dorsalin.proxy.archive;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
public class SetLicense: LogCapability, HttpdURIHandler, Redirectable
{
    private static KDClient s_kdClient = null;
    
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        string license = (string) param["license"];
        if( license == null ) {
            license = "";
        }
        license = license.Trim();
        
        LicenseKey.set(license);
        
        if( s_kdClient == null ) {
            s_kdClient = 
                (KDClient)
                ComponentRegistry.get("kd-client");
        }
        
        s_kdClient.sendLicense();
        
        throw new RedirectException("/");
	}
}
}
