/*
 * Builds the full page frame. It resolves which content template to show, records which mail and
 * FTP listeners are enabled, then calls the header, nav and chosen content templates in that order
 * into one buffer. The nav and content output sit in a two-column table, and a footer holding the
 * version and optional render time follows, before the closing body tags. The render timer starts
 * before any template runs, so the printed time covers all three calls.
 */
using System;
using System.Collections;
using System.Text;

using dorsalin.framework;
using dorsalin.util;
using dorsalin.net;
using dorsalin.db;

namespace dorsalin.httpd.ui
{
    public class IndexPage : BasePage
    {
	public override void processRequest(
	    IMArchiveDB db,
	    string uri,
	    string request,
	    string user,
	    Hashtable param,
	    StringBuilder buf )
	{
	    db.getDB().setLocalEncoding( true );

	    ConfigurationMap conf = new ConfigurationMap( param );

	    long then = cTimeOffset().currTimeMillis();

	    bool logIn = conf.get("loginok", "false").getBoolean();

	    // Without loginok true, the content is login. With it, tpl is used and defaults to home.
	    string uriParam = logIn ? (conf.get("tpl", "home").getString()) : "login";

	    bool printMS = conf.get("time", "false").getBoolean();

	    string loginUser = conf.get("loginid", "").getString();

	    // For example, tpl=admin_policy with any loginid other than admin becomes login, while
	    // admin_changepassword passes for every logged-in user.
	    if( isAdminOnlyURI(uriParam) && !("admin".Equals(loginUser)) )
		uriParam = "login";

	    // The resolved template is stored back into conf under tpl.
	    conf.add( "tpl", uriParam );

	    // A listener counts as enabled only if it is registered under that name and reports
	    // isEnabled. The flags are added as "True" or "False" strings.
	    bool smtpEnabled = isListenerEnabled( "proxy-smtp" );

	    bool pop3Enabled = isListenerEnabled( "proxy-pop3" );

	    bool ftpEnabled = isListenerEnabled( "proxy-ftp" );

	    conf.add( "smtpenabled", "" + smtpEnabled );

	    conf.add( "pop3enabled", "" + pop3Enabled );

	    conf.add( "ftpenabled", "" + ftpEnabled );

	    call( db, "header", request, user, param, buf );

	    buf.Append( "<table cellpadding=0 cellspacing=0 border=1 width=\"100%\">" );

	    buf.Append( "<tr>" );

	    buf.Append( "<td valign=\"top\" bgcolor=\"beige\" width=\"15%\">" );

	    call( db, "nav", request, user, param, buf );

	    buf.Append( "</td>" );

	    buf.Append( "<td width=\"85%\" valign=\"top\">" );

	    buf.Append( "<br>" );

	    buf.Append( "<table width=\"100%\"><tr><td>&nbsp;</td><td>" );

	    call( db, uriParam, request, user, param, buf );

	    buf.Append( "</td><td>&nbsp;&nbsp;&nbsp;</td></tr></table>" );

	    buf.Append( "<br>" );

	    buf.Append( "</td>" );

	    buf.Append( "</tr>" );

	    buf.Append( "</table>" );

	    buf.Append( "<table width=\"90%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">" );
	    buf.Append( "<tr>" );
	    buf.Append( "<td align=\"right\" valign=\"bottom\">" );
	    buf.Append( "<font size=\"-1\">" );

	    buf.Append( "Software Version&nbsp;&nbsp;");
	    buf.Append( TypeConv.toString( ComponentRegistry.getVersion() ) );
	    buf.Append( ". Copyright &copy; 2005 evleVel Inc. and its licensors. All rights reserved." );

	    if( printMS )
	    {
		// then becomes the elapsed milliseconds, so 1234 prints as 1.234 secs.
		then = cTimeOffset().currTimeMillis()-then;

		buf.Append( "&nbsp;&nbsp;(" );

		buf.Append( TypeConv.toString( ( then/1000 )+"."+(then % 1000) + " secs" ) );

		buf.Append( ")" );
	    }
	    buf.Append( "</font>" );
	    buf.Append( "</td>" );
	    buf.Append( "</tr>" );
	    buf.Append( "</table>" );

	    buf.Append( "</td></tr>" );
	    buf.Append( "</table>" );

	    buf.Append( "</body></html>" );
	}

	    private bool isListenerEnabled(string name)
	    {
		    AbstractListener l = ( AbstractListener ) ComponentRegistry.get( name );

		    return l != null && l.isEnabled();
	    }

	    private bool isAdminOnlyURI( string tpl )
	    {
		// Any template starting with admin_ is admin-only, except admin_changepassword.
		return ( tpl.StartsWith("admin_") && !(tpl.Equals("admin_changepassword")) );
	    }

    } // class
} // namespace
