using dorsalin.framework;
using dorsalin.log;
using dorsalin.net;
using dorsalin.proxy.core;
using dorsalin.proxy.security;
using dorsalin.util;

namespace dorsalin.proxy.msn
{
	public class MSNProxyFactoryCreator : FactoryCreator
	{
		public PacketFactory getFactory()
		{
			// Each call builds a fresh packet factory, so per-connection state such as the user id
			// and pending transfers is never shared.
			ListenerController controller = (ListenerController) ComponentRegistry.get ("listenermgr");
			ProxyCryptoFactory cryptoFact = (ProxyCryptoFactory) ComponentRegistry.get ("crypto-factory");
			return new MSNPacketFactory(controller,cryptoFact.get ());
		}
	}
}
