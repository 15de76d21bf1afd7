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
public class RemoveFriendlyName: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        int id = Helper.toInt((string)param["id"]);
        IMArchiveDB db = new IMArchiveDBImpl(false);
        try {
            DBFriendlyName dbfn = db.getFriendlyName(id);
            db.remove( dbfn.getID() );
            cArchive().removeFriendlyName( dbfn.getProtocol(),dbfn.getUserid() );
        }
        finally {
            db.close();
        }
        throw new RedirectException("/?tpl=admin_userdir");
	}
}
}
