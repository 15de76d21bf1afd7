using System.Collections;
using dorsalin.net;
using dorsalin.proxy;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// A command of the web UI: it does its work and answers with a RedirectException. The server
	/// asks isAllowed first; an administrator's command is allowed only to the user "admin".
	/// </summary>
	public abstract class BaseCmd : LookupCapability, HttpdURIHandler, Redirectable
	{
		public abstract bool isAdminCmd();

		public abstract void processRequest(string uri, string request, string user, Hashtable param, Connection output);

		public bool isAllowed(string userid)
		{
			return userid != null && (!isAdminCmd() || "admin".Equals(userid));
		}
	}
}
