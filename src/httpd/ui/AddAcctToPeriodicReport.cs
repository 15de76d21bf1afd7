// SKELETON(issue 4)
using System;
using System.Collections;
using dorsalin.net;
using dorsalin.proxy;

namespace dorsalin.httpd.ui
{
	public class AddAcctToPeriodicReport : LookupCapability, HttpdURIHandler, Redirectable
	{
		public void processRequest(string uri, string request, string user, Hashtable param, Connection output) { throw new NotImplementedException("SKELETON(issue 4)"); }
	}
}
