/*
 * Builds a new IMAPPacketFactory for each call, using the "listenermgr" controller and a
 * transformer from the "crypto-factory" entry in ComponentRegistry, so no two factories share
 * message state.
 */
using dorsalin.framework;
using dorsalin.proxy.security;
using dorsalin.proxy.pdu;
using dorsalin.util;
using dorsalin.net;

namespace dorsalin.proxy.imap
{
///<summary>
///IMAP packet factory creator.<p>
///</summary>
public class IMAPProxyFactoryCreator : FactoryCreator
{
    public PacketFactory getFactory ()
    {
        ListenerController controller = (ListenerController) ComponentRegistry.get("listenermgr");
        ProxyCryptoFactory  txFactory = (ProxyCryptoFactory)ComponentRegistry.get("crypto-factory");
        return new IMAPPacketFactory(controller, txFactory.get());
    }
}
}
