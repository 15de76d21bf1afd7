/*
 * Builds an FTPPacketFactory from two registry components, the listener controller under
 * "listenermgr" and the crypto factory under "crypto-factory", passing it the result of that
 * crypto factory's get.
 */
using dorsalin.util;
using dorsalin.framework;
using dorsalin.proxy.security;
using dorsalin.net;

namespace dorsalin.proxy.ftp
{
    public class FTPProxyFactoryCreator : FactoryCreator
    {
        public PacketFactory getFactory()
        {
            ListenerController controller =
                (ListenerController)ComponentRegistry.get(
                    "listenermgr");
            ProxyCryptoFactory factory =
                (ProxyCryptoFactory)ComponentRegistry.get(
                    "crypto-factory");
            return new FTPPacketFactory(controller, factory.get());
        }
    }
}
