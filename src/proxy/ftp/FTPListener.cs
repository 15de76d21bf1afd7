/*
 * FTP listener whose factories come from FTPProxyFactoryCreator. It always reports that the server
 * speaks first on connect.
 */
using dorsalin.proxy.core;

namespace dorsalin.proxy.ftp
{
    public class FTPListener : ListenerImpl
    {
        public FTPListener() : base(new FTPProxyFactoryCreator())
        {
        }

        public override bool isServerGreetingOnConnect()
        {
            return true;
        }
    }
}
