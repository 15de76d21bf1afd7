/*
 * Predicate interface that decides whether a given PDU is accepted.
 */
namespace dorsalin.util {
	public interface PDUFilter {
		bool accept(PDU pdu);
	}
}
