/*
 * Runs a background loop that wakes every ping-peer-time seconds and pings peer servers through
 * KDSrvPeerManager. On every Nth wake it writes PING to each open connection tracked by ConnMgr,
 * and on every Mth wake also LICENSEREQ to non-peer ones. configure turns the configured periods
 * into wake counts by dividing by ping-peer-time, so it is expected to run before start launches
 * the loop. ConnMgr also throttles admission per remote address. Closed nodes are pruned from it
 * after each client ping round and after getConnectionsInfo.
 */
using dorsalin.framework;
using dorsalin.proxy.pdu.secpdu;
using dorsalin.util;
using dorsalin.db;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Text;
using dorsalin.log;

namespace dorsalin.proxy.kd
{
public class KDServerPingThread : LookupCapability, Runnable, Configurable, Startable, Stopable {

	private int m_maxPerIP;
	private int m_clientPingCounter;
	private int m_logCounter;
	private int m_licenseReqCounter;
	private int m_areYouConnectedCounter;
	private Thread m_thread;
    private int m_reject = 0;
    private int m_pingPeerTime = 0;
    private int m_synAcctsCounter = 0;
    private KDListenerConnectionMap m_connMap = null;
    private KDSrvPeerManager m_peerMgr = null;

    /// <summary>
    /// The server's connections, listed per remote address: an address may hold at most max open
    /// connections at once, a further one is refused.
    /// </summary>
    public class ConnMgr
    {
        // remote address -> ArrayList of its KDConnectionNode
        private Hashtable m_throttleMap = new Hashtable();
        
        /// <summary>
        /// Only open nodes count toward the limit, and closed ones stay listed until removeClosed.
        /// Example: with max 2 and one open plus one closed node from an address, a third is
        /// admitted and the list holds three.
        /// </summary>
        public bool add(KDConnectionNode node, int max) {
            lock(m_throttleMap) {
                string addr = node.getRemoteAddress();
                ArrayList l = (ArrayList)m_throttleMap[addr];
                if(l == null) {
                    l = new ArrayList();
                    m_throttleMap[addr] = l;
                }
                int open = 0;
                foreach(KDConnectionNode n in l) {
                    if(!n.isClosed()) {
                        open++;
                    }
                }
                if(open >= max) {
                    return false;
                }
                l.Add(node);
                return true;
            }
        }

        /// <summary>
        /// Removes only the closed nodes of the given snapshot, and drops an address once its list
        /// is empty.
        /// </summary>
        public void removeClosed(KDConnectionNode[] n) {
            lock(m_throttleMap) {
                for(int i = 0; i < n.Length; i++) {
                    if(!n[i].isClosed()) {
                        continue;
                    }
                    string addr = n[i].getRemoteAddress();
                    ArrayList l = (ArrayList)m_throttleMap[addr];
                    if(l != null) {
                        l.Remove(n[i]);
                        if(l.Count == 0) {
                            m_throttleMap.Remove(addr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies under the lock so callers can iterate the result while other threads add nodes.
        /// </summary>
        public KDConnectionNode[] getNodes() {
            lock(m_throttleMap) {
                ArrayList all = new ArrayList();
                foreach(ArrayList l in m_throttleMap.Values) {
                    all.AddRange(l);
                }
                KDConnectionNode[] n = new KDConnectionNode[all.Count];
                all.CopyTo(n);
                return n;
            }
        }
    }

	private ConnMgr m_connMgr = new ConnMgr();
	
	
	public void configure(Configuration conf) {
		m_pingPeerTime = conf.getChild("ping-peer-time").getValue().getTimeSecs();
		// Example: ping-peer-time 30s and synaccts-time 300s give 10 wakes. Integer division
		// truncates, so 45s gives 1.
		m_synAcctsCounter = conf.getChild("synaccts-time").getValue().getTimeSecs()/m_pingPeerTime;
		m_clientPingCounter = conf.getChild("clientping-time").getValue().getTimeSecs()/m_pingPeerTime;
		m_logCounter = conf.getChild("log-time").getValue().getTimeSecs()/m_pingPeerTime;
		m_licenseReqCounter = conf.getChild("licensereq-time").getValue().getTimeSecs()/m_pingPeerTime;
		m_areYouConnectedCounter = conf.getChild("areyouconnected-time").getValue().getTimeSecs()/m_pingPeerTime;
		m_maxPerIP = conf.getChild("max-requests-ip").getValue().getInt();

        if(isInfoEnabled()) {
            log().info("pingPeerTime: "+m_pingPeerTime
                +", counter: synaccts="+m_synAcctsCounter
                +", ping="+m_clientPingCounter
                +", log="+m_logCounter
                +", licensereq="+m_licenseReqCounter);
        }
    }

	public void start() {
		m_connMap = (KDListenerConnectionMap) ComponentRegistry.get("kdserver-connectionmap");
		m_peerMgr = (KDSrvPeerManager) ComponentRegistry.get("kdserver-peermgr");
		m_thread = Helper.startThread("kdsrv-ping",this);
	}

	public void stop() {
		// The interrupt makes run's Sleep throw, which breaks its loop.
		m_thread.Interrupt();
	}

    /// <summary>
    /// Each refusal is counted in m_reject, which rejectCounter reports.
    /// </summary>
    public bool add(KDConnectionNode node) {
        bool res = m_connMgr.add(node,m_maxPerIP);
		if(!res) {
			m_reject++;
		}
        return res;
    }

	public string getConnectionsInfo(KDConnectionNode[] n) {
		StringBuilder buf = new StringBuilder();
		for(int i = 0; i < n.Length; i++) {
			if(!n[i].isKDSrvPeer()) {
				buf.Append(n[i]+"\r\n");
			}
		}
		for(int i = 0; i < n.Length; i++) {
			if(n[i].isKDSrvPeer()) {
				buf.Append(n[i]+"\r\n");
			}
		}
		return buf.ToString();
	}

	/// <summary>
	/// Lists from one snapshot, then prunes the closed nodes of that same snapshot.
	/// </summary>
	public string getConnectionsInfo() {
		KDConnectionNode[] n = m_connMgr.getNodes();
		string s = getConnectionsInfo(n);
		m_connMgr.removeClosed(n);
		return s;
	}

	public int rejectCounter() {
		return m_reject;
	}

	public void run() {

		// Counts wakes and resets to 0 after a client ping round that also lands on a
		// license-request wake. Example: with clientping 2 and licensereq 4, it runs 1 to 4 and
		// then starts over.
		int counter = 0;
		while(true) {
			try{
				Thread.Sleep(m_pingPeerTime*1000);
			} catch(ThreadInterruptedException ) {
				break;
			}
            m_peerMgr.ping(new PING());
			counter++;
			try {
				// exec returns false on wakes without a client ping round, which skips the reset
				// check.
				if(!exec(counter)) {
					continue;
				}
				if(counter % m_licenseReqCounter == 0) {
					counter = 0;
				}
			} catch(Exception e) {
				log().error("ping error: counter="+counter,e);
			}
		}
	}

	private bool exec(int logMsgCounter) {
		KDConnectionNode[] t = null;

        if(logMsgCounter % m_clientPingCounter == 0) {
            if(t == null) {
				t = m_connMgr.getNodes();
			}
            for(int i = 0; i < t.Length; i++) {
                KDConnectionNode n = t[i];
                if(!n.isClosed()) {
                    try {
                        n.writePDU(new PING());
                        // LICENSEREQ goes out in the same round only when the wake count is also a
                        // multiple of m_licenseReqCounter.
                        if(!n.isKDSrvPeer() && (logMsgCounter % m_licenseReqCounter == 0)) {
                            n.writePDU(new LICENSEREQ());
                        }
                    } catch(Exception e) {
                        log().error("could not ping: counter=" + logMsgCounter+", conn="+n, e);
                        n.close();
                    }
                }
            }
        }

		if(t != null) {
			m_connMgr.removeClosed(t);
			return true;
		} else {
			return false;
		}
	}
	


}

}
