using System;
using System.Collections;
using dorsalin.db;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
/// <summary>
/// Stores how content notifications are mailed: server, from, to, subject and the frequency
/// (freq in units of freqqual: m, h or d).
/// </summary>
public class ContentNotifEmailConfig: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        IMArchiveDB db = new IMArchiveDBImpl(false);
        try {
            DBEmailNotif email = db.getEmailNotif();
            email.setServer(cm.get("server","").getString())
                 .setFrom(cm.get("from","").getString())
                 .setTo(cm.get("to","").getString())
                 .setSubject(cm.get("subject","").getString())
                 .setFreq(cm.get("freq","").getInt())
                 .setFreqqual(cm.get("freqqual","m").getString())
                 .commit();
        }
        finally {
            db.close();
        }
        throw new RedirectException("/?tpl=admin_contentnotif");
	}
}
}
