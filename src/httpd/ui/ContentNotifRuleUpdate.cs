using System.Collections;
using dorsalin.db;
using dorsalin.net;
using dorsalin.util;
using dorsalin.proxy;
using dorsalin.framework;
using dorsalin.proxy.archive;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.httpd.ui
{
/// <summary>
/// Adds a content notification rule (name, keywords separated by spaces) or, with
/// action=remove, removes the rule of that name. The rules are kept serialized in the e-mail
/// notification record.
/// </summary>
public class ContentNotifRuleUpdate: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        string action = cm.get("action","add").getString();
        string name = cm.get("name","").getString();
        string keywords = cm.get("keywords","").getString();

        IMArchiveDB db = new IMArchiveDBImpl(false);
        try {
            DBEmailNotif email = db.getEmailNotif();
            ContentNotifRuleColl rules = new ContentNotifRuleColl();
            rules.read( Buffer.wrap(Helper.getBytes(email.getRules())) );

            if( action.Equals("remove") ) {
                rules.remove(name);
            }
            else if( name.Length > 0 && keywords.Length > 0 ) {
                rules.add( new ContentNotifRule().setName(name).setKeywords(Helper.split(keywords)) );
            }

            Buffer buf = Buffer.allocate();
            rules.write(buf);
            string rule = Helper.toString(buf.flip().getRemaining());
            buf.done();
            email.setRules(rule).commit();
        }
        finally {
            db.close();
        }
        throw new RedirectException("/?tpl=admin_contentnotif");
	}
}
}
