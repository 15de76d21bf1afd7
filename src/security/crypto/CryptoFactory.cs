using System.Security.Cryptography;

namespace dorsalin.security.crypto {
	/// <summary>
	/// Hands out the shared random generator, backed by the framework's cryptographic RNG.
	/// </summary>
	public class CryptoFactory {
		private static RandomGenerator s_rng = new SecureRandomGenerator();

		public static RandomGenerator RNG() {
			return s_rng;
		}

		private class SecureRandomGenerator : RandomGenerator {
			private RandomNumberGenerator m_rng = RandomNumberGenerator.Create();

			public byte[] nextBytes(int len) {
				byte[] ba = new byte[len];
				fill(ba);
				return ba;
			}

			public void fill(byte[] trg) {
				fill(trg, 0, trg.Length);
			}

			public void fill(byte[] trg, int offset, int len) {
				byte[] ba = new byte[len];
				lock (m_rng) {
					m_rng.GetBytes(ba);
				}
				System.Array.Copy(ba, 0, trg, offset, len);
			}
		}
	}
}
