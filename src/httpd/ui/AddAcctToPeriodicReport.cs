using System.Collections;
using dorsalin.db;
using dorsalin.log;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.proxy.core;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
/// <summary>
/// Adds the participant chosen in the periodic report page's form to the accounts reported on,
/// with its report recipient; a group adds each of its members.
/// </summary>
public class AddAcctToPeriodicReport: LogCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        string protocol = cm.get("protocol","").getString();
        bool isAlias = cm.get("alias","false").getBoolean();
        string member = cm.get(isAlias ? "aliasparticipant" : "participant","").getString();
        string emailTo = cm.get("emailto","").getString();

        AccountID[] ids = new AccountID[0];
        if( protocol.Equals(Constants.PROTO_GROUP) ) {
            ids = LookupCapability.cArchive().getMembersOfGroup(member);
        }
        else if( protocol.Length > 0 && member.Length > 0 ) {
            ids = new AccountID[] { new AccountID(protocol, member.ToLower()) };
        }

        if( ids.Length > 0 && emailTo.Length > 0 ) {
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try {
                for( int i = 0; i < ids.Length; i++ ) {
                    db.newPeriodicReportNotifUser()
                        .setProtocol(ids[i].getProtocol())
                        .setUserid(ids[i].getUserid())
                        .setEmailTo(emailTo)
                        .commit();
                }
            }
            finally {
                db.close();
            }
        }
        throw new RedirectException("/?tpl=admin_periodicreport");
	}
}
}
