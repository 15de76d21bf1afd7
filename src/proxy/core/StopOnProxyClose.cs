/*
 * Ties the end of a proxy flow to shutdown: proxyFlowDone calls stop on the Stopable passed to the
 * constructor.
 */
using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.framework;

namespace dorsalin.proxy.core
{
    public class StopOnProxyClose : LogCapability, ProxyCloseCallback
    {
        private Stopable stop;

        public StopOnProxyClose(Stopable stop)
        {
            this.stop = stop;
        }

        public void proxyFlowDone()
        {
            stop.stop();
        }
    }
}
