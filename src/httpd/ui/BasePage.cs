using System.Collections;
using System.Text;
using dorsalin.db;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// A page of the web UI. The server calls the HttpdURIHandler form after it has written the
	/// response headers; that form opens the database, lets the page write its text into a buffer
	/// and sends the buffer as the body. Pages embed other pages through call.
	/// </summary>
	public abstract class BasePage : LookupCapability, HttpdURIHandler
	{
		public abstract void processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf);

		public void processRequest(string uri, string request, string user, Hashtable param, Connection output)
		{
			StringBuilder buf = new StringBuilder();
			IMArchiveDB db = new IMArchiveDBImpl(false);
			try
			{
				processRequest(db, uri, request, user, param, buf);
			}
			finally
			{
				db.close();
			}
			output.write(buf.ToString());
		}

		/// <summary>
		/// Writes the page registered as "http:/" + page into buf, with the same request values.
		/// A name that is not a registered page (a command, or an unknown tpl) writes nothing.
		/// </summary>
		public void call(IMArchiveDB db, string page, string request, string user, Hashtable param, StringBuilder buf)
		{
			BasePage p = ComponentRegistry.get("http:/" + page) as BasePage;
			if (p != null)
			{
				p.processRequest(db, "/" + page, request, user, param, buf);
			}
		}

		/// <summary>
		/// The access list of a login account, or null when the user sees nothing. The
		/// administrator is not asked for: callers let "admin" see everything.
		/// </summary>
		private DBFeatureConfig getACL(string user)
		{
			return user == null ? null : cArchive().getLoginAcctACL(user);
		}

		public DBConversation[] aclFilter(string user, DBConversation[] c)
		{
			if ("admin".Equals(user))
			{
				return c;
			}
			ArrayList list = new ArrayList();
			for (int i = 0; i < c.Length; i++)
			{
				if (aclFilter(user, c[i]))
				{
					list.Add(c[i]);
				}
			}
			return (DBConversation[])list.ToArray(typeof(DBConversation));
		}

		public DBFileTransfer[] aclFilter(string user, DBFileTransfer[] c)
		{
			if ("admin".Equals(user))
			{
				return c;
			}
			DBFeatureConfig acl = getACL(user);
			ArrayList list = new ArrayList();
			for (int i = 0; acl != null && i < c.Length; i++)
			{
				if (acl.isAllowed(c[i].getProtocol(), c[i].getFrom(), c[i].getTo()))
				{
					list.Add(c[i]);
				}
			}
			return (DBFileTransfer[])list.ToArray(typeof(DBFileTransfer));
		}

		public DBPresence[] aclFilter(string user, DBPresence[] c)
		{
			if ("admin".Equals(user))
			{
				return c;
			}
			ArrayList list = new ArrayList();
			for (int i = 0; i < c.Length; i++)
			{
				if (aclFilter(user, c[i]))
				{
					list.Add(c[i]);
				}
			}
			return (DBPresence[])list.ToArray(typeof(DBPresence));
		}

		public bool aclFilter(string user, DBConversation c)
		{
			if ("admin".Equals(user))
			{
				return true;
			}
			DBFeatureConfig acl = getACL(user);
			return acl != null && acl.isAllowed(c.getProtocol(), c.getFrom(), c.getTo());
		}

		public bool aclFilter(string user, DBPresence c)
		{
			if ("admin".Equals(user))
			{
				return true;
			}
			DBFeatureConfig acl = getACL(user);
			return acl != null && acl.isAllowed(c.getProtocol(), c.getBuddy());
		}
	}
}
