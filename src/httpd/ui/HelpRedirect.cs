/*
 * Answers a help request without writing a response. processRequest always throws a
 * RedirectException whose target is a fixed help address with the registry's version appended, and
 * whatever catches that exception performs the redirect.
 */
using System.Collections;

using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.framework;
using dorsalin.db;

using dorsalin.proxy.core;
using dorsalin.proxy.kd;
using dorsalin.proxy.archive;

namespace dorsalin.httpd.ui
{
    using dorsalin.log;
    using dorsalin.net;

    public class HelpRedirect : LogCapability, HttpdURIHandler, Redirectable
    {
	private static MsgArchive s_archive = null;

	public void processRequest( string uri,
				    string request,
				    string user,
				    Hashtable param,
				    Connection output )
	{
	    throw new RedirectException(
		"http://www.evlevel.example/help.shtml?product=#softname()&version=" +
		ComponentRegistry.getVersion()
		);
	}
    } // class
} // namespace
