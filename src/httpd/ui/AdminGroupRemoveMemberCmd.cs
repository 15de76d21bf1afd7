/*
 * Admin-only command that removes one user from a group in the database and in the lookup cache,
 * then redirects to a template page.
 */
using dorsalin.db;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.util;
using dorsalin.proxy;
using System.Collections;

namespace dorsalin.httpd.ui
{
	public class AdminGroupRemoveMemberCmd : BaseCmd
	{
        public override bool isAdminCmd()
        {
            return true;
        }

        public override void processRequest(string uri, string request, string user, Hashtable param, Connection output)
        {
            ConfigurationMap conf = new ConfigurationMap(param);
            int gid = conf.get("parentid","0").getInt();
            int mid = conf.get("mid","0").getInt();
            string tpl = conf.get("tpl","admin_groups").getString();
            // Both parentid and mid must be positive; otherwise nothing is removed, but the
            // redirect still happens.
            if (gid>0 && mid>0)
            {
                IMArchiveDB db = new IMArchiveDBImpl(false);
                try {
                    // Group and user are read before removeMember because the group name, protocol
                    // and userid key the cache entry to delete. The local is named user2 because
                    // C# forbids a local that shadows the user parameter.
                    DBGroup group = db.getGroup(gid);
                    DBUser user2 = db.getUser(mid);
                    db.removeMember(gid, mid);
                    LookupCapability.cArchive().removeMemberFromGroup(group.getName(),
                                                                      user2.getProtocol(),
                                                                      user2.getUserid());
                }finally{
                    db.close();
                }
            }

            throw new RedirectException("/?tpl="+tpl);
	    }
	}
}
