using System.Collections;
using dorsalin.db;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
/// <summary>
/// Adds a content block rule (protocol or "all", group or "" for all users, an optional name and
/// the blocked phrase in value) or, with action=remove, removes the rule of that id; the archive
/// then reloads the rules it blocks messages by.
/// </summary>
public class ContentNotifBlockUpdate: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        string action = cm.get("action","add").getString();

        IMArchiveDB db = new IMArchiveDBImpl(false);
        try {
            if( action.Equals("remove") ) {
                db.remove( db.getContentRule(cm.get("id","0").getInt()).getID() );
            }
            else {
                string value = cm.get("value","").getString();
                if( value.Length > 0 ) {
                    db.newContentRule()
                      .setProtocol(cm.get("protocol","all").getString())
                      .setName(cm.get("name","").getString())
                      .setValue(value)
                      .setGroup(cm.get("group","").getString())
                      .commit();
                }
            }
            cArchive().reloadContentBlockRules(db);
        }
        finally {
            db.close();
        }
        throw new RedirectException("/?tpl=admin_contentblock");
	}
}
}
