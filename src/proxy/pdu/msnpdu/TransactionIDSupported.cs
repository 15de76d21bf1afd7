namespace dorsalin.proxy.pdu.msnpdu {
	/// <summary>
	/// Lets code read or rewrite the transaction ID inside a packet.
	/// </summary>
	public interface TransactionIDSupported {
		// Returns the transaction ID embedded in the packet.
		int getTransactionID();
        
		// Sets the transaction ID
		void setTransactionID(int transactionID);

	}
}
