using dorsalin.framework;
using dorsalin.net;
using dorsalin.proxy.security;
using dorsalin.util;

namespace dorsalin.proxy.smtp
{
	/// <summary>
	/// Builds one SMTPPacketFactory per call, wired to the registered listener manager and a Crypto
	/// obtained from the registered crypto factory.
	/// </summary>
	public class SMTPProxyFactoryCreator : FactoryCreator
	{
		public PacketFactory getFactory()
		{
			ListenerController controller = (ListenerController)ComponentRegistry.get("listenermgr");
			ProxyCryptoFactory factory = (ProxyCryptoFactory)ComponentRegistry.get("crypto-factory");
			Crypto crypto = factory.get();

			return new SMTPPacketFactory(controller,crypto);
		}
	}
}
