namespace dorsalin.proxy.kd {
	using dorsalin.proxy.pdu.secpdu;

	/// <summary>
	/// The KEY overload returns bytes to its caller; the MSGID one returns nothing.
	/// </summary>
	public interface KDClientCallback {
		// General callback when key received
		byte[] gotPDU(KEY keyRecv);
		
		// General callback when msgid received
		void gotPDU(MSGID msgRecv);
	}
}
