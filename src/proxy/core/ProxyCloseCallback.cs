namespace dorsalin.proxy.core {
	/**
	* The use of this interface is older than util.PDU's introduction of a monitorable inbound queue.
	*
	* Our server socket -> app/database callback mechanism places asynchronous data into the
	* client's outbound queue.  The Yahoo proxy can intercept, modify, and inject packets into
	* this stream.  That is (apparently) no longer enough for us.  The client MUST NOT receive
	* updates until the agent has had a chance to swap out database security fields (particularly
	* the session IV) with that of the secure database.
	*
	* Specifically this applies to:
	*     com.dorsalin.proxy.agent.yahooim.sub.ListSponsor (Have impact on roster - must NOT resync
	*      the rosters several different ways depending on whether this is our initial call to logon
	*      or a 10 minute store/dump/restore/sync).
	*      com.dorsalin.proxy.agent.yahooim.sub.Ping
	*  com.dorsalin.proxy.agent.yahooim.sub.MessageEvent
	*
	*  com.dorsalin.proxy.agent.yahooim.sub.SessionLS (perhaps - not sure where this is used [LIST sponsor and Session constructors])
	*******/
	public interface ProxyCloseCallback {
		/// <summary>
		/// Signals that the proxy flow has finished. Per the note above, the client must not get
		/// updates before the agent swaps in the secure database's security fields, so do not
		/// signal early.
		/// </summary>
		void proxyFlowDone();
	}
}
