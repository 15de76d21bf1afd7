namespace dorsalin.proxy.kd {
	using dorsalin.util;

	/// <summary>
	/// send and sendLicense report success as a bool; the setters return the client for chaining.
	/// </summary>
	public interface KDClient {
		bool send(PDU pdu);
		void sendClientPing(int connRetry);
		bool sendLicense();
		
		// set the socket to a higher security mode
		void strictSecurityPolicy();
		KDClient setReadCallback(KDClientCallback callback);
		KDClient registerConnectPDU(PDU pdu);
		void resetIfStuck();
		void closeConnection();
	}
}
