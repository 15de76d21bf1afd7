// SKELETON(issue 4)
using System;
using System.Collections;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.db;

namespace dorsalin.httpd.ui
{
	public class AddFriendlyName : LookupCapability, HttpdURIHandler, Redirectable
	{
		public void processRequest(string uri, string request, string user, Hashtable param, Connection output) { throw new NotImplementedException("SKELETON(issue 4)"); }
		public static void add(IMArchiveDB db, string protocol, string userid, string name) { throw new NotImplementedException("SKELETON(issue 4)"); }
	}
}
