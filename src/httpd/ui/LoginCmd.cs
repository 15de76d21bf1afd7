/*
 * Handles the login form post by signalling the outcome as an exception instead of writing output.
 * Success throws LoginSuccessRedirectException to / carrying the user id; failure throws a plain
 * RedirectException to /.
 */
using System;
using System.Collections;

using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.net.http;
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

    public class LoginCmd : LookupCapability, HttpdURIHandler, Redirectable
    {
	    public void processRequest( string uri, string request, string user, Hashtable param,
	    			    Connection output )
	    {
		ConfigurationMap conf = new ConfigurationMap( param );

		// Both fields default to empty and are trimmed, so leading and trailing spaces are removed
		// before authentication.
		string uid = conf.get( "userid", "" ).getString().Trim();

		string pwd = conf.get( "password", "" ).getString().Trim();

		if( cAuthenticator().authenticate( uid, pwd ) )
		{
		    throw new LoginSuccessRedirectException("/", uid);
		}
		else
		{
		    throw new RedirectException("/");
		}
	    }
    } // class
} // namespace
