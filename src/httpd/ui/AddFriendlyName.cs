using System.Collections;
using dorsalin.db;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
public class AddFriendlyName: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        string protocol = cm.get("protocol","").getString();
        string userid = cm.get("participant","").getString();
        string name = cm.get("participantname","").getString();
        if( protocol.Length > 0 && userid.Length > 0 && name.Length > 0 ) {
            add( null, protocol, userid, name );
        }
        throw new RedirectException("/?tpl=admin_userdir");
	}

    /// <summary>
    /// Stores the friendly name of an account, replacing the one it had, and tells the archive.
    /// A null db opens and closes its own.
    /// </summary>
    public static void add( IMArchiveDB db, string protocol, string userid, string name )
    {
        userid = userid.Trim().ToLower();
        bool localdb = db == null;
        if( localdb ) {
            db = new IMArchiveDBImpl(false);
        }
        try {
            DBFriendlyName[] names = db.getFriendlyNames();
            DBFriendlyName dbfn = null;
            for( int i = 0; dbfn == null && i < names.Length; i++ ) {
                if( names[i].getProtocol().Equals(protocol) && names[i].getUserid().Equals(userid) ) {
                    dbfn = names[i];
                }
            }
            if( dbfn == null ) {
                db.newFriendlyName().setProtocol(protocol).setUserid(userid).setName(name).commit();
            }
            else {
                dbfn.setName(name).commit();
            }
        }
        finally {
            if( localdb ) {
                db.close();
            }
        }
        cArchive().addFriendlyName( protocol, userid, name );
    }
}
}
