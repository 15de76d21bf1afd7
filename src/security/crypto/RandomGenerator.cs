/*
 * Random byte source that either returns a new array of a given length or fills all or part of an
 * existing one.
 */
namespace dorsalin.security.crypto {
	public interface RandomGenerator {
		byte[] nextBytes(int len);
		void fill(byte[] trg);
		void fill(byte[] trg, int offset, int len);
	}
}
