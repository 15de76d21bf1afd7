using dorsalin.framework;
using dorsalin.net;
using dorsalin.proxy.security;
using dorsalin.util;

namespace dorsalin.proxy.yim
{
	/// <summary>
	/// Builds one YIMPacketFactory per connection, wired to the registered listener manager and a
	/// Crypto from the registered crypto factory.
	/// </summary>
	public class YIMProxyFactoryCreator : FactoryCreator
	{
		public PacketFactory getFactory()
		{
			ListenerController controller = (ListenerController) ComponentRegistry.get("listenermgr");
			ProxyCryptoFactory cryptoFact = (ProxyCryptoFactory) ComponentRegistry.get("crypto-factory");
			return new YIMPacketFactory(controller, cryptoFact.get());
		}
	}
}
