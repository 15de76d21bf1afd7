namespace dorsalin.proxy.kd {
	using dorsalin.proxy.pdu.secpdu;

	/**
	* Communication to other proxy servers
	**/
	public interface PeerConnectionMgr {
		// Only send KEY to my local peers; remote peers
		// are not allowed to send a SYNCACCTHANDLER
		void syncAcctHandler(SYNCACCTHANDLER pi);
			
		/// <summary>
		/// The start and the end of an account handler are announced by separate calls.
		/// </summary>
		void announceAcctHandler(ACCTHANDLER pi);
			
		void announceEndAcctHandler(ENDACCTHANDLER pi);

		// indicates the client wants to switch to strict security policy
		void strictSecurityPolicy(STRICTSECURITYPOLICY pi);

		void ping(PING pi);
	}
}
