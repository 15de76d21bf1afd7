namespace dorsalin.proxy.security {
	/// <summary>
	/// getUser returns null on failure, so check before use; tokens are tied to the from address.
	/// </summary>
	public interface AuthToken {
		// Toss tokens which are old.
		void purgeStale();

		// Is this a valid token?
		// return the corresponding userid or token if authentication is approved
		// and null if authentication fails
		string getUser(string token, string fromAddr);

		/// <summary>
		/// Drops one token at once, without waiting for purgeStale.
		/// </summary>
		void removeToken(string token);

		// Returns the new token/null based on success.
		string addUser(string fromAddr, string userid);
	}
}
