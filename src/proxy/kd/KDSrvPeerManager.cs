/*
 * Keeps one KD client for each address that the configured host name resolves to, and sends
 * account-handler, security-policy and ping PDUs to all of them. configure builds the client
 * array, so it must run before start, stop or any send, because those loop over that array. Each
 * client is marked as a KD server peer and given the shared server statistics object. A host that
 * resolves to no address leaves an empty array, and every later call then does nothing.
 */
using System.Net;

using dorsalin.framework;
using dorsalin.util;
using dorsalin.proxy.pdu.secpdu;

namespace dorsalin.proxy.kd
{
    public class KDSrvPeerManager: LookupCapability, PeerConnectionMgr, Configurable, Startable, Stopable
    {
        private KDClientImpl[] m_kdSrvPeerClient;

        public virtual void start()
        {
            for(int i = 0;  i < m_kdSrvPeerClient.Length; i++)
                m_kdSrvPeerClient[i].start();
        }
        
        public virtual void stop()
        {
            for(int i = 0;  i < m_kdSrvPeerClient.Length; i++)
                m_kdSrvPeerClient[i].stop();
        }
        
        public virtual void configure(Configuration conf)
        {
            conf.getChild("host", false);
            // Every address returned by Helper.dnsResolve gets its own client with the same port,
            // retry count, retry interval and secure flag, so a host with three addresses yields
            // three clients.
            string host = conf.getChild("host").getValue().getString();
            IPAddress[] ipa = Helper.dnsResolve(host);
            
            int port = conf.getChild("port").getValue().getInt();
            int maxRetry = conf.getChild("max-retry").getValue().getInt();
            int connectionInterval = conf.getChild("connection-retry-interval").getValue().getInt();
            bool secure = conf.getChild("secure").getValue().getBoolean();

            m_kdSrvPeerClient = new KDClientImpl[ipa.Length];
            for(int i = 0; i < ipa.Length; i++)
            {
                m_kdSrvPeerClient[i] = new KDClientImpl();
                m_kdSrvPeerClient[i].configure(ipa[i].ToString(), port, maxRetry, connectionInterval, secure);
                m_kdSrvPeerClient[i].markKDSrvPeer();
                m_kdSrvPeerClient[i].setStat(cKDServerStat());
            }
        }
        
        public void syncAcctHandler(SYNCACCTHANDLER pi)
        {
            for(int i = 0; i < m_kdSrvPeerClient.Length; i++)
                m_kdSrvPeerClient[i].sendIfOpen(pi);
        }
        
        public void announceAcctHandler(ACCTHANDLER pi)
        {
            for(int i = 0; i < m_kdSrvPeerClient.Length; i++)
                m_kdSrvPeerClient[i].sendIfOpen(pi);
        }
        
        public void announceEndAcctHandler(ENDACCTHANDLER pi)
        {
            for(int i = 0; i < m_kdSrvPeerClient.Length; i++)
                m_kdSrvPeerClient[i].sendIfOpen(pi);
        }
     
        public void strictSecurityPolicy(STRICTSECURITYPOLICY pi)
        {
            for(int i = 0; i < m_kdSrvPeerClient.Length; i++)
                m_kdSrvPeerClient[i].sendIfOpen(pi);
        }
    
        public void ping(PING pi)
        {
            for(int i = 0; i < m_kdSrvPeerClient.Length; i++)
                m_kdSrvPeerClient[i].send(pi, 5);
        }
    }
}
