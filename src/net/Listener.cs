namespace dorsalin.net {
	using dorsalin.framework;

	/**
	 * A listener is a thread that waits and for a connection, and then passes the
	 * connection to a ConnectionHandler object for processing.
	 */
	public interface Listener : Startable, Stopable, ConnectionHandler {
		// begin socket.accept() and forward all incoming connections to the connection handler
		// note that this is different from Startable because it is blocking
		void startForOneConnection();

		/// <summary>
		/// Port on which this listener accepts connections.
		/// </summary>
		int getLocalPort();
	}
}
