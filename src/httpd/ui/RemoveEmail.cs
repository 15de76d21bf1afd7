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
public class RemoveEmail: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        cArchive().removeEmails( cm.getIntValues("recvid") );
        cArchive().removeEmails( cm.getIntValues("sentid") );
        // the mailaegis mode serves the archive at /mailarchive and has no "/" page
        throw new RedirectException(ComponentRegistry.get("http:/") == null ? "/mailarchive" : "/?tpl=mailarchive");
	}
}
}
