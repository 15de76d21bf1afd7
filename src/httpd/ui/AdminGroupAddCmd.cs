/*
 * Admin-only command that creates a named group in both the database and the archive lookup cache,
 * then redirects to a template page; add can also be called directly with an existing database.
 */
using dorsalin.db;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.util;
using dorsalin.proxy;
using System.Collections;

namespace dorsalin.httpd.ui
{
	public class AdminGroupAddCmd : BaseCmd
	{
        public override bool isAdminCmd()
        {
            return true;
        }

        public override void processRequest(string uri, string request, string user, Hashtable param, Connection output)
        {
            ConfigurationMap conf = new ConfigurationMap(param);
            string name = conf.get("name","").getString();
            string tpl = conf.get("tpl","admin_groups").getString();

            add(null, name);

            throw new RedirectException("/?tpl="+tpl);
	    }

        /// <summary>
        /// Returns the new group ID, or 0 when the name is null, empty or already a group. A null
        /// db makes add open its own connection and close it in finally, while a caller's db is
        /// left open. The cache is updated only after commit succeeds.
        /// </summary>
        public static int add(IMArchiveDB db, string name)
        {
            int grid = 0;
            if (name==null || name.Length==0 ||
                LookupCapability.cArchive().isGroup(name))
                return grid;

            bool inputDbNull = (db==null);
            if (inputDbNull)
                db = new IMArchiveDBImpl(false);
            try
            {
                grid = db.newGroup().setName(name).commit().getID();
                LookupCapability.cArchive().addGroup(name);
            }
            finally
            {
                if (inputDbNull) db.close();
            }

            return grid;
        }
	}
}
