// SKELETON(issue 4)
using System;
using System.Collections;
using System.Text;
using dorsalin.db;
using dorsalin.net;
using dorsalin.proxy;

namespace dorsalin.httpd.ui
{
	public abstract class BasePage : LookupCapability, HttpdURIHandler
	{
		public abstract void processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf);
		public void processRequest(string uri, string request, string user, Hashtable param, Connection output) { throw new NotImplementedException("SKELETON(issue 4)"); }
		public void call(IMArchiveDB db, string page, string request, string user, Hashtable param, StringBuilder buf) { throw new NotImplementedException("SKELETON(issue 4)"); }
		public DBConversation[] aclFilter(string user, DBConversation[] c) { throw new NotImplementedException("SKELETON(issue 4)"); }
		public DBFileTransfer[] aclFilter(string user, DBFileTransfer[] c) { throw new NotImplementedException("SKELETON(issue 4)"); }
		public DBPresence[] aclFilter(string user, DBPresence[] c) { throw new NotImplementedException("SKELETON(issue 4)"); }
		public bool aclFilter(string user, DBConversation c) { throw new NotImplementedException("SKELETON(issue 4)"); }
		public bool aclFilter(string user, DBPresence c) { throw new NotImplementedException("SKELETON(issue 4)"); }
	}

	public abstract class BaseCmd : LookupCapability, HttpdURIHandler, Redirectable
	{
		public abstract bool isAdminCmd();
		public abstract void processRequest(string uri, string request, string user, Hashtable param, Connection output);
		public bool isAllowed(string userid) { throw new NotImplementedException("SKELETON(issue 4)"); }
	}
}
