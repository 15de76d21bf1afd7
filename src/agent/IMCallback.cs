namespace dorsalin.agent {
	/// <summary>
	/// Implementations must cope with calls made while the agent is still being constructed or torn
	/// down.
	/// </summary>
	public interface IMCallback {
		// every callback needs to know which agent is the caller
		IMAgent getAgent();

		// a group chat is between 2 or more people
		void group(string group);

		void groupMember(string group, string buddy);

		/// <summary>
		/// Bulk form of groupMember for one group.
		/// </summary>
		void groupMembers(string group, string[] buddy);

		void buddyTyping(string buddy);

		// buddy may be a userid, campersonname, etc.; buddyInfo() should be called
		// before each IM-ing so that we can archive their actual ids
		void buddyInfo(string buddy, string friendlyName, string status);

		// add new status information about an existing buddy
		void buddyStatus(string buddy, string status);

		// add friendly name information about an existing buddy
		void buddyFriendlyName(string buddy, string friendlyName);

		// A login can only succeed or fail, since it's a one operation affair
		void loginSuccessful();

		/// <summary>
		/// Failure half of the login outcome; reason is free text from the agent.
		/// </summary>
		void loginFailed(string reason);

		// type should be "im" or "group"
		void gotIM(string from, string type, string msg);

		void slowDown();

		/// <summary>
		/// The server ended the session; reason is free text.
		/// </summary>
		void shutdownByServer(string reason);

		// agent received new proposal to be added as buddy
		// proxy should reply in its GUI and set agent.acceptBuddy/agent.removeBuddy accordingly
		void addedAsBuddy(string buddyID);
	}
}
