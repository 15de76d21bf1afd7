using System;
using System.Collections;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.framework;
using dorsalin.proxy.archive;

namespace dorsalin.httpd.ui
{
public class SetProperty: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        string name = cm.get("name").getString();
        string value = cm.get("value").getString();
        string tpl = cm.get("tpl","admin_capabilitynotif").getString();
        bool tolower = cm.get("tolower","false").getBoolean();
        
        if( tolower ) {
            value = value.ToLower();
        }
        value = value.Trim();
        
        cArchive().setProperty( name, value );
        throw new RedirectException("/?tpl="+tpl);
	}
}
}
