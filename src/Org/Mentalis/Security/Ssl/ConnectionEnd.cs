namespace Org.Mentalis.Security.Ssl {
	/// <summary>
	/// Identifies whether the connection end is a server or a client.
	/// </summary>
	public enum ConnectionEnd {
		/// <summary>
		/// The connection end is a SSL server.
		/// </summary>
		Server = 0,
		/// <summary>
		/// The connection end is a SSL client.
		/// </summary>
		Client = 1
    }
}
