/*
 * Proxy flow for an FTP data connection. It passes null as the third argument to the base
 * ProxyFlow and sets its close time to 1000 milliseconds, one second, in the constructor.
 */
using dorsalin.proxy.core;
using System.Net.Sockets;

namespace dorsalin.proxy.ftp
{
    public class FTPDataConnectionProxyFlow : ProxyFlow
    {
        const int CLOSETIMEOUT_MSEC = 1000;
        public FTPDataConnectionProxyFlow(Socket sockIncoming, Socket sockOutgoing,
                                          ProxyCloseCallback closeCallback,
                                          bool blocking, bool serverGreetingOnConnect)
            : base(sockIncoming, sockOutgoing, null,
                   closeCallback, blocking, serverGreetingOnConnect)
        {
            setCloseTimeMSec(CLOSETIMEOUT_MSEC);
        }
    }
}
