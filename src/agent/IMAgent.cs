namespace dorsalin.agent {
	using System.Collections;

	/**
	 * This interface describes the API for an agent. The agent is the external
	 * entity that represents the client applications that our proxy will be
	 * interacting with. The agent's responsibility is similar to that of a device
	 * driver, i.e., to marshal and demarshal some other protocol into the simple
	 * API provided by the agent interface. The communication between the proxy and
	 * the agent is via IMCallback. The setCallback method is for the proxy only; it
	 * must not be called by the agent. It is assumed that the callback
	 * implementation is robust enough to handle cases where the callback methods
	 * are called during the agent constructor and destructor. This is because the
	 * agent must notify the proxy of an event that has occurred in the external
	 * protocol. In fact, some IM protocols indiscriminately send IM events to the
	 * client, so the agent must buffer these events until it is ready to send
	 * them.
	 */
	public interface IMAgent {
		// Takes a user ID, but doesn't attempt to log in
		IMAgent setUserID(string userid);

		/// <summary>
		/// Returns an IMAgent, so setup calls can be chained before login().
		/// </summary>
		IMAgent setPassword(string password);

		string getUserID();

		/// <summary>
		/// Protocol name this agent speaks; pair it with getUserID to identify an account.
		/// </summary>
		string getProtocol();

		// Blocking call which logs in using the userid and password
		IMAgent login();

		// callback is a object implementing the IMCallback interface which will be
		// called to notify an application/proxy of events affecting its sub-agents.
		IMAgent setCallback(IMCallback callback);

		/// <summary>
		/// Returns the callback set by the proxy; the agent uses it to report events and must not
		/// replace it.
		/// </summary>
		IMCallback getCallback();

		// logout is the only way to terminate a session.
		// It is necessary to call logout to prevent memory leaks because internally
		// this class has a reference to the callback, which itself has a reference
		// to this class.
		IMAgent logout();

		// For both of the following methods, "to" should NOT be the agent's name.
		// If the user calls sendIMMsg("user1@host.example", "foo"), then the proxy
		// will get the message. If the msg is "start," then the agent's name will
		// be treated as the window name. That is, if "to" is the user agent's, then
		// the msg is considered associated with the window of the last sender. On
		// the other hand, if it's "foo" instead, then the proxy will get a buddyTy-
		// ping message for "user1@host.example".
		IMAgent sendIMMsg(string to, string msg);

		/// <summary>
		/// Batch form of sendIMMsg; the same rules for "to" apply to every message in the list.
		/// </summary>
		IMAgent sendIMMsgs(string to, ArrayList msg);

		/// <summary>
		/// Returns the agent like the other commands, so it can be chained.
		/// </summary>
		IMAgent sendPing();

		/// <summary>
		/// Ends the chat with one buddy only; the session stays up until logout().
		/// </summary>
		IMAgent endChat(string buddyid);

		/// <summary>
		/// Pairs with getStatus; status is an IMStatus value, not a free string.
		/// </summary>
		IMAgent setStatus(IMStatus status);

		IMStatus getStatus();

		/// <summary>
		/// Checks membership only; addBuddy or acceptBuddy change the list.
		/// </summary>
		bool isBuddy(string userid);

		IMAgent addBuddy(string userid);

		IMAgent removeBuddy(string userid);

		/// <summary>
		/// Answers an addedAsBuddy callback; removeBuddy is the refusal.
		/// </summary>
		IMAgent acceptBuddy(string userid);

		// A proxy can solicit friendly name info through this API. When the friendly names are known
		// then the buddyInfo callback method is called. In case the friendly name is not known the
		// buddyInfo callback method is still called but then the buddy argument includes the ID of the
		// buddy and the friendlyName is an empty string

		// Each string is a buddy already on the client's buddy list.
		IMAgent getFriendlyNameForBuddy(string[] buddyList);
		
		/// <summary>
		/// Host half of the login endpoint, read back by getLoginHost.
		/// </summary>
		IMAgent setLoginHost(string host);
		
		/// <summary>
		/// Port half of the login endpoint, read back by getLoginPort.
		/// </summary>
		IMAgent setLoginPort(int port);
		
		string getLoginHost();
		
		int getLoginPort();
	}
}
