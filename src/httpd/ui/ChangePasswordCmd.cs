// SKELETON(issue 4)
using System;
using System.Collections;
using dorsalin.net;

namespace dorsalin.httpd.ui
{
	public class ChangePasswordCmd : BaseCmd
	{
		public override bool isAdminCmd() { throw new NotImplementedException("SKELETON(issue 4)"); }
		public override void processRequest(string uri, string request, string user, Hashtable param, Connection output) { throw new NotImplementedException("SKELETON(issue 4)"); }
	}
}
