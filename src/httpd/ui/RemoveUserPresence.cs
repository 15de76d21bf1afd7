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
public class RemoveUserPresence: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        int id = TypeConv.toInt((string)param["id"]);
        cArchive().removePresence(id);
        throw new RedirectException("/?tpl=userinfo");
	}
}
}
