/*
 * Each getFactory call looks up the listener controller and crypto factory in ComponentRegistry by
 * name, takes a Crypto from the factory and wraps both in a new POP3PacketFactory.
 */
using dorsalin.net;
using dorsalin.proxy.protocol;
using dorsalin.proxy.security;
using dorsalin.util;
using dorsalin.framework;

namespace dorsalin.proxy.pop3
{
	public class POP3ProxyFactoryCreator : FactoryCreator
	{

		public PacketFactory getFactory() 
		{
			ListenerController controller = (ListenerController)ComponentRegistry.get("listenermgr");
			ProxyCryptoFactory factory = (ProxyCryptoFactory)ComponentRegistry.get("crypto-factory");
			Crypto crypto = factory.get();
			
			return new POP3PacketFactory(controller,crypto);
		}
	}
}
