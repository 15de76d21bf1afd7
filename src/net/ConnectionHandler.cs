// Our proxy takes Listeners and ProxySessions as passing by reference.  This interface is
// a way to tidy things up.  As a general rule, the sole purpose of a Listener thread
// is to accept connections.  When a connection is established, the Listener creates
// a thread (based on the pseudo template interface ConnectionHandler - an object that
// implements this interface gets passed by reference to the ctor-created thread object).
namespace dorsalin.net {
	using System.Net.Sockets;

	/**
	 * 	This interface is used when we have a thread listening for and accepting connections
	 * from a socket we are listening on.  Our thread object construction works such that
	 * this interface is passed by reference, so that each instance can invoke what ever
	 * functionality is needed on a newly accepted socket.
	 */
	public interface ConnectionHandler {
		/**
		 * @param socket is the socket that we accepted from a listening socket
		 */
		void handleConnection(Socket socket);
	}
}
