/*
 * Supplies field-by-field comparisons of LoggedInAndPresenceInfo rows for ChainedComparator. Text
 * fields compare case-insensitively, numbers go through compareInt, and an unknown field returns 0
 * so it never reorders rows.
 */
using System;
using dorsalin.db;
using dorsalin.util;
using dorsalin.proxy.core;
using dorsalin.proxy.kd;
using dorsalin.proxy.archive;
namespace dorsalin.httpd.ui
{
    public class LoggedInAndPresenceComparator : ChainedComparator
    {
	public override int compare( object obj1, object obj2, string field )
	{
	    LoggedInAndPresenceInfo user1 = ( LoggedInAndPresenceInfo ) obj1;

	    LoggedInAndPresenceInfo user2 = ( LoggedInAndPresenceInfo ) obj2;

	    if( "connected".Equals( field ) )
	    {
		if( user1.connected == user2.connected )
		    return 0;

		// Disconnected sorts before connected: false against true gives -1, and true against false
		// gives 1.
		if( !user1.connected )
		    return -1;

		// (user1.connected && !user2.connected)
		return 1;
	    }
	    else if( "protocol".Equals( field ) )
		return String.Compare( user1.protocol, user2.protocol,true );

	    else if( "buddy".Equals( field ) )
		return String.Compare( user1.buddy, user2.buddy,true );

	    else if( "endTime".Equals( field ) )
		return compareInt( user1.endTime, user2.endTime );

	    else if( "conv".Equals( field ) )
		return compareInt( user1.conv, user2.conv );

	    else if( "msgs".Equals( field ) )
		return compareInt( user1.msgs, user2.msgs );

	    else return 0;
	}

    } // class
} // namespace
