using dorsalin.framework;
using dorsalin.util;
using dorsalin.proxy.security;
using dorsalin.net;

namespace dorsalin.proxy.aim
{
    /// <summary>
    /// AIM Proxy Factory Creator
    /// </summary>
    public class AIMProxyFactoryCreator : FactoryCreator
    {
        /// <summary>
        /// Get the AIM packet factory
        /// </summary>
        /// <returns>PacketFactory</returns>
        public PacketFactory getFactory()
        {
            // Looks up shared components by their registry names; each call creates a new factory
            // for a connection.
            ListenerController controller = (ListenerController) ComponentRegistry.get("listenermgr");
            ProxyCryptoFactory cryptoFactory = (ProxyCryptoFactory)ComponentRegistry.get("crypto-factory");
            return new AIMPacketFactory(controller, cryptoFactory.get());
        }
    }
}
