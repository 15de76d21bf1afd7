namespace dorsalin.util {
	/// <summary>
	/// Builds a PDU by reading an opcode, and writes an opcode back out for a PDU.
	/// </summary>
	public interface PDUFactory {
		// pdu fact
		PDU createFromPDUOpcode(Buffer buf);

		// client/server sends
		PDU writePDUOpcode(PDU pdu, Buffer buf);
	}
}
