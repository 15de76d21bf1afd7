// SKELETON(issue 6)
using System;

namespace dorsalin.proxy.security {
	public class ProxyCryptoFactory {
		public Crypto get() { throw new NotImplementedException("SKELETON(issue 6)"); }
	}
}
