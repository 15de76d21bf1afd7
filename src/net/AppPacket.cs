/*
 * Holds the two endpoints of a packet or connection, source and destination address and port.
 * Depending on the constructor it also carries either a payload or an init flag, and a client flag
 * that setClient sets fluently. Address strings are built on first use and cached. getInfo renders
 * the pair in either direction: "a:5000-b:80" for true and "b:80-a:5000" for false, where a and b
 * are the address strings.
 */
using System;
using System.Net;

namespace dorsalin.net
{
    public class AppPacket
    {
        public IPAddress m_sip;
        public int sport;
        private bool client = false;
        public IPAddress m_dip;
        public int dport;
        public string m_saddr;
        public string m_daddr;
        private bool init;
        public byte[] payload;

        public AppPacket(IPAddress src, int sport,
            IPAddress dst, int dport, byte[] payload)
        {
            this.m_sip = src;
            this.sport = sport;
            this.m_dip = dst;
            this.dport = dport;
            this.payload = payload;
        }

        /// <summary>
        /// This constructor leaves payload null; the other leaves init false.
        /// </summary>
        public AppPacket(IPAddress src, int sport,
            IPAddress dst, int dport, bool init)
        {
            this.m_sip = src;
            this.sport = sport;
            this.m_dip = dst;
            this.dport = dport;
            this.init = init;
        }

        public Boolean isInit()
        {
            return init;
        }

        public AppPacket setClient(Boolean client)
        {
            this.client = client;
            return this;
        }

        public Boolean isClient()
        {
            return client;
        }

        /// <summary>
        /// Caches the text on first call. Because m_sip and m_saddr are both public, changing m_sip
        /// later does not change the result unless m_saddr is reset to null.
        /// </summary>
        public String saddr()
        {
            if (m_saddr == null)
            {
                m_saddr = m_sip.ToString();
            }
            return m_saddr;
        }

        public String daddr()
        {
            if (m_daddr == null)
            {
                m_daddr = m_dip.ToString();
            }
            return m_daddr;
        }

        public override String ToString()
        {
            return getInfo(true);
        }

        public String getInfo(Boolean srcToDst)
        {
            if (srcToDst)
            {
                return saddr() + ":" + this.sport + "-" + daddr() + ":" + this.dport;
            }
            else
            {
                return daddr() + ":" + this.dport + "-" + saddr() + ":" + this.sport;
            }
        }
    }
}
