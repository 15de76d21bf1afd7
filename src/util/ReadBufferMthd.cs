/*
 * Interface for reading from a Buffer, with the outcome reported as a bool.
 */
namespace dorsalin.util {
	public interface ReadBufferMthd {
		bool readBuffer(Buffer buf);
	}
}
