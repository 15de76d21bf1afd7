/*
 * Two server components. KDServerStat counts KEY and MSGID traffic per connection, protocol and
 * account pair, and logins and logouts per connection, protocol and user, in synchronized hash
 * tables of two-element counters. Its dump methods return a sorted text report and then empty the
 * table. KDSrvLicenseStore reads a poll time on configure, fetches the "time-offset" component on
 * start, and compares a client version with its stored release, major and minor numbers.
 */
using dorsalin.proxy.kd;

using dorsalin.framework;
using dorsalin.util;
using dorsalin.proxy.pdu.secpdu;

namespace dorsalin.proxy.kd
{
    public class KDServerStat : dorsalin.log.LogCapability
    {
        public void incr(KDConnectionNode node, MSGID pi)
        {
            // The node's sockdesc is the first part of each counter key, so one account pair seen
            // on two connections is counted twice, separately.
            msgid(node.sockdesc, pi.getProtocol(), pi.getFrom(), pi.getTo());
        }
    
        public void incr(KDConnectionNode node, KEY pi)
        {
            key(node.sockdesc, pi.getProtocol(), pi.getFrom(), pi.getTo());
        }
    
        public void incr(KDConnectionNode node, ACCTHANDLER pi)
        {
            login(node.sockdesc, pi.getProtocol(), pi.getUserid());
        }
    
        public void incr(KDConnectionNode node, SNIFFACCT pi)
        {
            // Sniffed accounts share the login table, but their protocol gets the "sniff:" prefix,
            // so they never share a counter with a normal login of the same user.
            login(node.sockdesc, "sniff:" + pi.getProtocol(), pi.getUserid());
        }
    
        public void incr(KDConnectionNode node, ENDACCTHANDLER pi)
        {
            logout(node.sockdesc, pi.getProtocol(), pi.getUserid());
        }
    
        System.Collections.Hashtable m_keyexMap =
            System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

        void key(string conn, string protocol, string from, string to)
        {
            // Keys join the fields with colons; index 0 counts KEY and index 1 MSGID, so one of
            // each for connection c, protocol p, from a, to b is reported as "c:p:a:b-> 1, 1".
            int[] k = getVal(m_keyexMap, conn + ":" + protocol + ":" + from
                + ":" + to);
            k[0]++;
        }

        void msgid(string conn, string protocol, string from, string to)
        {
            int[] k = getVal(m_keyexMap, conn + ":" + protocol + ":" + from
                + ":" + to);
            k[1]++;
        }
    
        System.Collections.Hashtable m_loginMap =
            System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

        void login(string conn, string protocol, string userid)
        {
            // Index 0 counts logins and index 1 logouts for this key.
            int[] k = getVal(m_loginMap, conn + ":" + protocol + ":" + userid);
            k[0]++;
        }

        void logout(string conn, string protocol, string userid)
        {
            int[] k = getVal(m_loginMap, conn + ":" + protocol + ":" + userid);
            k[1]++;
        }

        /// <summary>
        /// Get-or-create: an unseen key gets a fresh zeroed pair stored in the map, so callers
        /// increment without checking.
        /// </summary>
        int[] getVal(System.Collections.Hashtable map, string k)
        {
            int[] v = (int[])map[k];
            if(v == null)
            {
                v = new int[2];
                map[k] = v;
            }
            return v;
        }

        public string dumpAndInitMsg()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            // Clearing right after the dump makes each report cover only events since the previous
            // call.
            dump(m_keyexMap, buf);
            m_keyexMap.Clear();
            return buf.ToString();
        }

        public string dumpAndInitLogin()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            dump(m_loginMap, buf);
            m_loginMap.Clear();
            return buf.ToString();
        }
    

        void dump(System.Collections.Hashtable map, System.Text.StringBuilder buf)
        {
            string[] ks = new string[map.Count];
            map.Keys.CopyTo(ks, 0);
            // Keys are sorted for the report, which starts with a "size=N" line and uses CRLF line
            // endings.
            System.Array.Sort(ks);
            buf.Append("size=" + ks.Length + "\r\n");
            for(int i=0; i<ks.Length; i++)
            {
                int[] v = (int[])map[ks[i]];
                buf.Append(ks[i] + "-> " + v[0] + ", " + v[1] + "\r\n");
            }
        }
    }
    
    
    public class KDSrvLicenseStore : dorsalin.log.LogCapability, Configurable, Startable
    {
        int m_pollTime;    
        public void configure(Configuration conf)
        {
            m_pollTime = conf.getChild("poll-time").getValue().getInt();
        }

    
        TimeOffset m_toffset;
        public void start()
        {
            m_toffset = (TimeOffset)ComponentRegistry.get("time-offset");
        }
    
        int m_lastConfCheckTime;
        public bool isLiteLicense(string license)
        {
            return license == null && false;
        }
    
        int m_releaseVersion;
        int m_majorVersion;
        int m_minorVersion;
        
        public bool isUpgrade(Version v)
        {
            // Release is compared first, then major, then minor; the result is true only when the
            // stored version is strictly newer, e.g. stored 2.1.0 against 2.0.9 gives true,
            // against 2.1.0 false.
            if(m_releaseVersion > v.release) return true;
            if(m_releaseVersion == v.release)
            {
                if(m_majorVersion > v.major) return true;
                if(m_majorVersion == v.major && m_minorVersion > v.minor) return true;
            }
            return false;
        }
    
        public KDSrvLicenseStore loadConf()
        {
            return this;
        }
    }
}
