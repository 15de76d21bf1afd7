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
public class RemoveConversation: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        string tpl = cm.get("tpl","archive").getString();
        cArchive().removeConversations( cm.getIntValues("recvid") );
        throw new RedirectException("/?tpl="+tpl);
	}
}
}
