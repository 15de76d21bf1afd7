/*
 * Holds one display row built from a presence record plus conversation and message counts that the
 * caller supplies. connected is computed once, at construction, by asking the client key store
 * whether the protocol and buddy pair is a local account.
 */
using dorsalin.framework;
using dorsalin.db;
using dorsalin.util;

using dorsalin.proxy.core;
using dorsalin.proxy.kd;
using dorsalin.proxy.archive;
namespace dorsalin.httpd.ui
{
    public class LoggedInAndPresenceInfo
    {
	private static KDClientKeyMsgIDStore s_clientStore = null;
	private static MsgArchive s_archive = null;

	public string protocol;
	public string buddy;
	public bool connected;
	public int endTime;
	public int id;
	public int conv;
	public int secmsgs;
	public int msgs;

	public LoggedInAndPresenceInfo( DBPresence c, int conv, int secmsgs, int msgs )
	{
	    protocol = c.getProtocol();
	    buddy = c.getBuddy();
	    // The store is looked up from the registry on first use and cached in a static field that
	    // all instances share.
	    if( s_clientStore == null )
		s_clientStore = (KDClientKeyMsgIDStore)ComponentRegistry.get( "kd-clientstore" );
	    connected = s_clientStore.isLocalAcct( protocol, buddy );
	    endTime = c.getEndTime();
	    id = c.getID();
	    this.conv = conv;
	    this.msgs = msgs;
	    this.secmsgs = secmsgs;
	}
    }
}
