/*
 * Interface for a consumer that receives one PDU on each call.
 */
namespace dorsalin.util {
	public interface PDUHandler {
		void handlePDU(PDU pdu);
	}
}
