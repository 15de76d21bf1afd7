using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace dorsalin.security.crypto {
	/// <summary>
	/// StreamCipher on BouncyCastle's RC4 engine, which takes a key of any length (the message keys
	/// are 21 bytes).
	/// </summary>
	public class RC4Cipher : StreamCipher {
		private RC4Engine m_engine = new RC4Engine();

		public void init(bool forEncryption, byte[] key) {
			m_engine.Init(forEncryption, new KeyParameter(key));
		}

		public string getAlgorithmName() {
			return m_engine.AlgorithmName;
		}

		public byte returnByte(byte input) {
			return m_engine.ReturnByte(input);
		}

		public void processBytes(byte[] input, int inOff, int len, byte[] output, int outOff) {
			m_engine.ProcessBytes(input, inOff, len, output, outOff);
		}

		public void reset() {
			m_engine.Reset();
		}
	}
}
