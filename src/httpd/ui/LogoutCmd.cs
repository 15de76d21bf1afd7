/*
 * Logs out by throwing LogoutRedirectException to / on every request. Nothing is written to the
 * connection; the outcome is left to whatever handles that exception.
 */
using System.Collections;

using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.framework;
using dorsalin.db;

using dorsalin.proxy;
using dorsalin.proxy.core;
using dorsalin.proxy.kd;
using dorsalin.proxy.archive;

namespace dorsalin.httpd.ui
{
    using dorsalin.log;
    using dorsalin.net;

    public class LogoutCmd : LookupCapability, HttpdURIHandler, Redirectable
    {
	    public void processRequest( string uri, string request, string user, Hashtable param,
	    			    Connection output )
	    {
		    throw new LogoutRedirectException("/");
	    }
    } // class
} // namespace
