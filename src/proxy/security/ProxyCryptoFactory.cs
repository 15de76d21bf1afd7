namespace dorsalin.proxy.security {
	/// <summary>
	/// The "crypto-factory" component: every proxy factory gets the one Crypto of the process here.
	/// </summary>
	public class ProxyCryptoFactory {
		private Crypto m_crypto = new CryptoImpl();

		public Crypto get() {
			return m_crypto;
		}
	}
}
