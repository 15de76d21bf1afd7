/*
 * Writes a standalone HTML statistics page straight to the connection, unlike the BasePage
 * templates that fill a shared buffer. It shows the reject counter when it is positive, the server
 * date, and, unless curr is false, live connection and account dumps. It then hands the parameters
 * to the private overload, which picks one view by priority: version first, then file, then the
 * list of days, then the files for one day.
 */
using System;
using System.Collections;
using System.Text;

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
    public class KDSrvStatCmd : LookupCapability, HttpdURIHandler
    {
	    public void processRequest( string uri, string request, string user, Hashtable param,
	    			    Connection output )
	    {

		    StringBuilder buf = new StringBuilder();

		    ConfigurationMap conf = new ConfigurationMap( param );

		    buf.Append( "<html><body>" );

		    buf.Append( "<b>KDServer Statistics</b><br>\r\n" );

		    int rejectCounter = cKDServerPing().rejectCounter();

		    if( rejectCounter > 0 )
		    {
			buf.Append( "Attack Throttle: " + rejectCounter + "<br>\r\n" );
		    }

		    TimeOffset tf = cTimeOffset();

		    // The date comes from the offset-adjusted current GMT time.
		    DateTime servdate = tf.getDate( tf.currGMTTime() );

		    buf.Append( "Date: " + Helper.getFormattedDate( "MMM dd, hh:mm" , servdate ) + "<br>\r\n" );

		    // curr defaults to true, so the connection and account sections appear unless
		    // curr=false is passed.
		    if( conf.get( "curr", "true" ).getBoolean() )
		    {
			buf.Append( "<br><u>Connections</u><br>\r\n" );
			buf.Append( "<pre>\r\n" );
			buf.Append( cKDServerPing().getConnectionsInfo() );
			buf.Append( "</pre>\r\n" );

			buf.Append( "<u>Accounts</u><br>\r\n" );
			buf.Append( "<pre>\r\n" );
			buf.Append( cKDConnMap().getInfo() );
			buf.Append( "</pre>\r\n" );
		    }
		    buf.Append( "<hr>\r\n" );

		    // The whole page is built in memory and written to the connection in one call at the
		    // end.
		    processRequest( conf, buf );

		    buf.Append( "\r\n</body></html>" );
		    output.write( buf.ToString() );
	    }

	    private void processRequest( ConfigurationMap conf, StringBuilder buf )
	    {
		string verval = conf.get( "version" , "").getString();
		// A non-empty version parameter short-circuits. The value is parsed by Version, its
		// release, major and minor fields are shown, and nothing else follows.
		if( verval.Length > 0 )
		{
		    	dorsalin.util.Version ver = new dorsalin.util.Version( verval );
		    	StringBuilder vertxt = new StringBuilder();
		    	vertxt.Append( "version.release=" + ver.release + "\r\n" );
		    	vertxt.Append( "version.major=" + ver.major + "\r\n" );
		    	vertxt.Append( "version.minor=" + ver.minor + "\r\n" );
		    	buf.Append( "<pre>" + vertxt.ToString() + "</pre>" );

		    	return;
		}

		string fileval = conf.get( "file" , "").getString();
		if( fileval.Length > 0 )
		{
		    	buf.Append( "<pre>" );
		    	writeFile( buf, fileval );
		    	buf.Append( "</pre>" );
		    	return;
		}

		// no file; show detailed stat
		string dayval = conf.get( "day" , "" ).getString();
		if( dayval.Length == 0 )
		{
		    	// no day; show all available stat days
		    	string[] days = getStatDays();
		    	// Days are listed from the end of the sorted array backwards, each linking to
		    	// /kdsrv with that day.
		    	for( int m = days.Length-1; m >= 0; --m )
		    	{
			    	string day = days[m];
			    	buf.Append( "<a href=/kdsrv?day=" + day + ">" + day + "</a><br>\r\n" );
		    	}
		    	return;
		}

		// show stats of a day
		string[] types = conf.getStringValues( "type" );
		// With no type parameters, all four types are shown in the order msg, login, conn, acct.
		// Within each type, files are listed from the end of their sorted array.
		if( types.Length == 0 )
		{
		    	types = new string[] { "msg", "login", "conn", "acct" };
		}

		string timeprefix = conf.get( "time", "" ).getString();
		for( int i = 0; i < types.Length; ++i )
		{
		    	string[] files = getStatFiles( dayval, timeprefix, types[i] );
		    	for( int m = files.Length-1; m >= 0; --m )
		    	{
				buf.Append( "\r\n<br><b>" + files[m] + "</b>\r\n" );
				buf.Append( "<pre>" );
				writeFile( buf, files[m] );
				buf.Append( "</pre>" );
		    	}
		}
	    }

	    private string[] getStatDays()
	    {
		    ArrayList ret = new ArrayList();
		    string[] ret2 = new string[ ret.Count ];
		    ret.CopyTo( ret2 );
		    Array.Sort( ret2 );
		    return ret2;
	    }

	    private string[] getStatFiles( string day, string timeprefix, string ext )
	    {
		    ArrayList ret = new ArrayList();
		    string[] ret2 = new string[ ret.Count ];
		    ret.CopyTo( ret2 );
		    Array.Sort( ret2 );
		    return ret2;
	    }

	    private void writeFile( StringBuilder buf, string file )
	    {
	    }

    } // class
} // namespace
