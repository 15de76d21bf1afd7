namespace dorsalin.util {
	using dorsalin.framework;

	// Not really a CoR, but a State machine (comprised of concrete states that determine how
	// to interpret the data).
	// we need an instance of this for each proxied connection
	public interface PacketFactory : Disposable {
		/// <summary>
		/// Implementations keep parse state across reads, so one instance belongs to exactly one
		/// proxied connection and should be disposed when that connection ends. Sharing an instance
		/// would mix the protocol state of two streams.
		/// </summary>
		bool isAutoIncrReadBuffer();

		// determines whether the data is of the type that the implementor supports.
		// the packet factory will increment the pointer beyond the data.
		// returns true if the protocol is supported
		//
		// we need an instance per proxy connection b/c implentors are stateful
		// return true if handled
		bool isProtocolSupported(Buffer buf);

		/// <summary>
		/// Returns the user ID tracked by this connection's instance; since instances are per
		/// connection, the value belongs to that connection alone.
		/// </summary>
		string getUserID();

		// create and return the name of the class which can
		// interpret the bits in the buffer. The buffer will
		// be set at the point where it left off in the protocol.
		//
		// we placed a dummy ref in this method b/c we see that some implementors
		// pass the flow (e.g., server to client, client to server, control) as
		// a parameter to the pdu factory.
		// The BoolRef is used to indicate whether or not the socket associated with the buffer
		// should be closed; this is a bit of a hack to keep track of what is going on.
		//
		// return null if it couldn't interpret what was requested.
		// throw an exception if failure occurred during parsing (major protocol errors maybe).
		PDU createProtocolPacket(Buffer buf,
								 bool client,
								 Ref flowarg,
								 BoolRef forwardPDU);

		/**
		 We need this method on occasion b/c the PDU factory a) has a state machine state
		 that needs to be tracked across multiple read operations on the underlying buffer,
		 b) may produce events that need to be processed asynchronously to the read pump.
		 (At least in the initial version of the Yahoo! protocol, one packet may need to
		 emit several unencrypted packets in response to database query results (think of
		 it as processing net buffers after block cryptography end

		 None of these currently currently apply to the MSN protocol, but they did to the
		 original version of the Yahoo! protocol.  I'm keeping this around for perhaps
		 conference use and becoming more able to pass messages asynchronously.
		 **/
		bool isProcessingDone();

		/**
		 A variant of the above method, supporting a nested (tail-) recursion.
		 Instead of relying on having only one PDU pending until a postWritePDU
		 may be had, this now returns true only when the protocol is currently
		 producing no more packets.
		 **/
		bool hasPendingPackets();
		
		// A nasty side effect of a. above.
		PDU getPendingPacket(BoolRef direction);
		
		/**
		 <p>Since our writes to the harness queue are asynchronous, writes initiated by the
		 factory, such as a header reply, can occur prior to a request that is acknowledged through
		 postWritePDU.  Therefore, after posting our written PDU back to the harness, we do not want
		 to post another factory-based response to the queue, and thus create a situation where we
		 are not monitoring requests that are being forwarded within our proxy (this would result
		 in bad block cryptography).</p>
		 **/
		void postWritePDU();

		// delegating method to pfs from ...
		void setConnInfo(string connInfo);
		/// <summary>
		/// Passed on like setConnInfo, which is marked as delegating to the factory's state
		/// objects.
		/// </summary>
		void setRemoteAddr(string addr);
	}
}
