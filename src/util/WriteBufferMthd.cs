/*
 * Interface for writing into a given Buffer, with no result returned.
 */
namespace dorsalin.util {
	public interface WriteBufferMthd {
		void writeBuffer(Buffer buf);
	}
}
