/*
 * Admin-only command that deletes a group by id from the database and from the lookup cache, then
 * redirects to a template page.
 */
using dorsalin.db;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.util;
using dorsalin.proxy;
using System.Collections;

namespace dorsalin.httpd.ui
{
	public class AdminGroupRemoveCmd : BaseCmd
	{
        public override bool isAdminCmd()
        {
            return true;
        }

        public override void processRequest(string uri, string request, string user, Hashtable param, Connection output)
        {
            ConfigurationMap conf = new ConfigurationMap(param);
            int id = conf.get("id","0").getInt();
            if (id>0)
            {
                IMArchiveDB db = new IMArchiveDBImpl(false);
                try {
                    // The group is loaded before removal because its name is needed afterwards to
                    // drop the cache entry. An id of 0 or less skips all work but still redirects.
                    DBGroup group = db.getGroup(id);
                    db.remove(id);
                    LookupCapability.cArchive().removeGroup(group.getName());
                }finally{
                    db.close();
                }
            }

            throw new RedirectException("/?tpl="+conf.get("tpl","admin_groups").getString());
	    }
	}
}
