/*
 * IMAP listener whose factories come from IMAPProxyFactoryCreator.
 */
using dorsalin.proxy.core;

namespace dorsalin.proxy.imap
{
    public class IMAPListener : ListenerImpl
    {
        public IMAPListener() : base(new IMAPProxyFactoryCreator())
        {
        }
    }
}
