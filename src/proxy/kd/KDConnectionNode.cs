/*
 * Wraps a socket as a numbered connection that encodes outgoing PDUs into buffers and decodes
 * incoming bytes into PDUs, handing each to its PDUHandler. It also carries per-connection state:
 * peer-server status, lite license, client version and a count of accounts mapped to it.
 * KDListener starts a fresh KDConnectionHandler for each accepted socket. KDListenerConnectionMap
 * is a synchronized table from account keys to the node handling that account plus a sync time.
 * Entries whose node has closed are dropped lazily when they are looked up or listed.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Collections;
using dorsalin.util;
using dorsalin.net;
using dorsalin.framework;
using dorsalin.proxy.pdu.secpdu;
using dorsalin.db;
using dorsalin.log;
using Version = dorsalin.util.Version;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.kd
{
public class KDConnectionNode : Connection {
    private PDUHandler m_handler;

    /// <summary>
    /// Shared by all nodes. Each constructor increments it and puts it at the front of the
    /// description, as in 3(kdsrv).
    /// </summary>
    private static int s_id = 0;
    private Version m_version;
    private bool m_kdSrvPeer = false;
    private bool m_lite = false;
    /// <summary>
    /// Added to the current time by KDListenerConnectionMap.addHandler when it stamps a handler's
    /// sync time.
    /// </summary>
    public int timeOffset = 0;
    /// <summary>
    /// Day, hour and minute of connecting, set only by the Socket constructor. The SecureSocket
    /// constructor leaves it empty.
    /// </summary>
    private string conntime = "";
	/// <summary>
	/// Accounts currently mapped to this node. The connection map raises it through acctAdded and
	/// lowers it through acctRemoved, and ToString shows it.
	/// </summary>
	private int m_acctCounter = 0;

	// stateful KDSrv PDU handling.
	KDSrvPDUHandler m_kdSrvPDUHandler = null;

    public KDConnectionNode(Socket socket, string description, bool client, PDUHandler handler) 
        :base(socket, (++s_id)+"("+description+")", client) 
    {
        m_handler = handler;
        TimeOffset to = cTimeOffset();
        conntime = Helper.getFormattedDate("dd:hh:mm",to.getDate(to.currGMTTime()));
    }

    public KDConnectionNode(SecureSocket socket, string description, bool client, PDUHandler handler) 
        :base(socket, (++s_id)+"("+description+")", client) 
    {
        m_handler = handler;
    }

    /// <summary>
    /// Ignored for peer nodes, and markKDSrvPeer clears the flag, so a peer never reports lite.
    /// </summary>
    public void setLite(bool lite) {
        if(!isKDSrvPeer()) {
            m_lite = lite;
        }
    }
    public bool isLite() {
        return m_lite;
    }
	public void markKDSrvPeer() {
		m_kdSrvPeer = true;
		m_lite = false; // can't be lite
	}
    public bool isKDSrvPeer() {
        return m_kdSrvPeer;
    }

    /// <summary>
    /// PING, SYNCACCTHANDLER and AREYOUCONNECTED are left out of the info log. Any failure to
    /// encode or write closes the connection instead of throwing, so callers see the node as closed
    /// afterwards.
    /// </summary>
    public void writePDU(PDU pdu) {
        if(!(pdu is PING)
		&& !(pdu is SYNCACCTHANDLER) 
		&& !(pdu is AREYOUCONNECTED)) {
		    if(isInfoEnabled()) {
				log().info("W"+(client?"C":"S")+" "+description+","+sockdesc+" : "+pdu);
			}
        }
        Buffer b;
        try {
            b = Buffer.allocate();
            pdu.write(b);
            b = b.flip();
            write(b);
            b.done();
        } catch(Exception  e) {
            log().info("write failed: "+pdu+": "+e);
            // this should only occur when the select framework
            // does not halt a hungup connection
            close(); 
        }
    }
    /// <summary>
    /// Bytes kept from the previous call sit at the front of buffer up to bufferOffset, and the
    /// wrapped view spans them plus the new bytes. Example: 3 kept and 10 read give a 13-byte view.
    /// If two PDUs use 11 bytes, the last 2 are copied back to the front and bufferOffset becomes
    /// 2.
    /// </summary>
    public void readPDU() {
		int bytesread = -1;
		try {
			bytesread = read();
		} catch(Exception  e) {
			log().error("connection failure : "+e.Message);
		}
        // -1 (end of stream or a failed read) closes the node. 0 leaves the kept bytes in place
        // for the next call.
        if(bytesread == -1) {
            close();
            return;
        } else if(bytesread == 0) {
            return;
        }

        Buffer b = Buffer.wrap(buffer,0,bufferOffset+bytesread).bigEndian();
        // Reset before decoding so consumed bytes are not counted again. Any unread tail is
        // restored below.
        bufferOffset = 0;
        while(b.hasRemaining()) {
            PDU p = readOnePDU(b);
            // null means either an incomplete PDU at the end of the view or an unknown type, which
            // also closes the node. In both cases the rest is kept.
            if(p == null) {
                break;
            }
            m_handler.handlePDU(p);
        }
        if(b.hasRemaining()) {
            Byte[] remains = b.getRemaining();
            System.Array.Copy(
				remains,0,
				buffer,0,
				remains.Length);
            bufferOffset = remains.Length;
        }
    }
    /// <summary>
    /// Reads the type byte to choose the PDU class, then rewinds to the saved start so pi.read sees
    /// the whole PDU including the type byte. If read runs past the end, the catch rewinds to the
    /// start, so the partial PDU waits for more data.
    /// </summary>
    private PDU readOnePDU(Buffer buf) {
        int p = buf.position();
        int msgtype;
        try {
            msgtype = buf.getUByte();
            PDU pi = null;
            if(msgtype == PING.ID_MSGTYPE) {
                pi = new PING();
            }
            else if(msgtype == KEY.ID_MSGTYPE) {
                pi = new KEY();
            }
            else if(msgtype == MSGID.ID_MSGTYPE) {
                pi = new MSGID();
            }
            else if(msgtype == KDSRV_CONNECT.ID_MSGTYPE) {
                pi = new KDSRV_CONNECT();
            }
            else if(msgtype == KDSRV_OK.ID_MSGTYPE) {
                pi = new KDSRV_OK();
            }
            else if(msgtype == LICENSEEXPIRE.ID_MSGTYPE) {
                pi = new LICENSEEXPIRE();
            }
            else if(msgtype == LICENSEINVALID.ID_MSGTYPE) {
                pi = new LICENSEINVALID();
            }
            else if(msgtype == LICENSEOK.ID_MSGTYPE) {
                pi = new LICENSEOK();
            }
            else if(msgtype == LICENSEOVERUSE.ID_MSGTYPE) {
                pi = new LICENSEOVERUSE();
            }
            else if(msgtype == LICENSEREQ.ID_MSGTYPE) {
                pi = new LICENSEREQ();
            }
            else if(msgtype == LICENSE.ID_MSGTYPE) {
                // LICENSE bytes are parsed by SecPDULicense and then copied into a plain LICENSE,
                // so handlePDU receives a LICENSE.
                pi = new SecPDULicense();
            }
			else if(msgtype == ACCTHANDLER.ID_MSGTYPE) {
				pi = new ACCTHANDLER();
            }
			else if(msgtype == ENDACCTHANDLER.ID_MSGTYPE) {
				pi = new ENDACCTHANDLER();
            }
            else if(msgtype == UPGRADE.ID_MSGTYPE) {
                pi = new UPGRADE();
            }
            else if(msgtype == STRICTSECURITYPOLICY.ID_MSGTYPE) {
                pi = new STRICTSECURITYPOLICY();
            }
            else if(msgtype == AREYOUCONNECTED.ID_MSGTYPE) {
                pi = new AREYOUCONNECTED();
            }
            else if(msgtype == NODIRECTCONN.ID_MSGTYPE) {
                pi = new NODIRECTCONN();
            }
            else if(msgtype == SYNCACCTHANDLER.ID_MSGTYPE) {
                pi = new SYNCACCTHANDLER();
            }
            else if(msgtype == SNIFFACCT.ID_MSGTYPE) {
                pi = new SNIFFACCT();
            }

            // The node is closed and null is returned. The type byte stays consumed and the loop
            // in readPDU stops.
            if(pi == null) {
                log().error("Invalid msg type "+msgtype+" restarting connection");
                close();
            } else {
                pi.read(buf.position(p));
                if(pi is SecPDULicense) {
                    SecPDULicense tmp = (SecPDULicense)pi;
                    LICENSE news = new LICENSE();
                    news.setLicense(tmp.getLicense());
                    news.setVersion(tmp.getVersion());
                    pi = news;
                }
                if(msgtype != PING.ID_MSGTYPE
				&& msgtype != SYNCACCTHANDLER.ID_MSGTYPE
				&& msgtype != AREYOUCONNECTED.ID_MSGTYPE) {
					if(isInfoEnabled()) {
		                log().info("R"+(client?"S":"C")+" "+description+" : "+pi);
					}
                }
            }
            
            return pi;
        } catch(BufferUnderflowException) {
            // we need to read more data
            buf.position(p);
            return null;
        }
    }
    
    public Version getVersion() {
        return m_version;
    }

	public void acctAdded() {
		++m_acctCounter;
	}

	public void acctRemoved() {
		--m_acctCounter;
	}

    public void setVersion(Version version) {
        m_version = version;
    }

	/// <summary>
	/// Built on the first call with this node and a null second argument, then reused.
	/// </summary>
	public KDSrvPDUHandler srvPDUHandler() {
		if(m_kdSrvPDUHandler == null) {
			m_kdSrvPDUHandler = new KDSrvPDUHandler(this,null);
		}
		return m_kdSrvPDUHandler;
	}

	public override string ToString() {
		string peer = isKDSrvPeer() ? " (peer)" : "";
		string lite = isLite() ? " (lite)" : "";
		string closed = isClosed() ? " (closed)" : "";
        // The version is shown only for non-peer nodes that reported one through LICENSE.
        string andVersion = (isKDSrvPeer() || getVersion() == null) ? "" : (" "+getVersion());
		return description+" "+sockdesc+
					peer+lite+closed+" "+conntime+" "+m_acctCounter+andVersion;
	}

}

public class KDListener : AbstractListener {
    public override void handleConnection(Socket socket) {
        new KDConnectionHandler().handleConnection(socket);
    }
}


/**
 * represents other connections
 */
public class KDListenerConnectionMap 
    : LookupCapability
{
	/// <summary>
	/// Pairs the node with the time it took the account: cTimeOffset().currTime() plus the node's
	/// timeOffset. syncAcctHandler compares these times to choose the newer handler.
	/// </summary>
	public class HandlerSyncTime {
		public KDConnectionNode n;
		public int time;
		public HandlerSyncTime(KDConnectionNode n, int time) {
			this.n = n;
			this.time = time;
		}
	}

    /// <summary>
    /// Keyed by AccountID.getLongKey(). getAccounts and getSyncAccts rebuild AccountIDs from these
    /// keys.
    /// </summary>
    private Hashtable m_connMap = Hashtable.Synchronized(new Hashtable());

    public KDConnectionNode getConnection(AccountID acctID) {
        return getConnection(acctID,true);
    }

    public KDConnectionNode getConnection(AccountID acctID, bool nullOnClosed) {
		HandlerSyncTime h = getHandlerSyncTime(acctID,nullOnClosed);
		return h == null ? null : h.n;
    }

	/// <summary>
	/// With nullOnClosed set, an entry whose node has closed is removed and reported as absent. The
	/// node's account counter is not lowered here.
	/// </summary>
	public HandlerSyncTime getHandlerSyncTime(AccountID acctID, bool nullOnClosed) {
		string key = acctID.getLongKey();
		HandlerSyncTime h = (HandlerSyncTime)m_connMap[key];
		if(h == null) {
			return null;
		}
		KDConnectionNode c = h.n;
		if(nullOnClosed && c != null && c.isClosed()) {
			m_connMap.Remove(key);
			log().debug("removed on close : "+key);
			h = null;
		}
		return h;
	}

	/// <summary>
	/// Adds only when the mapped open node differs from c, and returns true when it does. A closed
	/// mapping counts as absent, so it is replaced.
	/// </summary>
	public bool addHandlerIfNeeded(AccountID id, KDConnectionNode c) {
		KDConnectionNode cur = getConnection(id);
		if(cur != c) {
			addHandler(id,c);
			return true;
		} else {
			return false;
		}
	}

    /// <summary>
    /// Always overwrites and restamps the entry. The new node's counter rises only when the key was
    /// absent, so taking over another node's account changes neither counter.
    /// </summary>
    public void addHandler(AccountID id, KDConnectionNode c) {
        string key = id.getLongKey();
		HandlerSyncTime v 
			= new HandlerSyncTime(c, cTimeOffset().currTime()+c.timeOffset);
		if(m_connMap[key] == null) {
			c.acctAdded();
		}
        m_connMap[key] = v;
        log().debug("add: "+key+"="+v.n.description);
    }

	/// <summary>
	/// Works on a snapshot of the keys and lists only open, non-peer handlers with their sync time.
	/// getHandlerSyncTime purges closed entries along the way.
	/// </summary>
	public SYNCACCTHANDLER[] getSyncAccts() {
		string[] accts = new string[m_connMap.Count];
		m_connMap.Keys.CopyTo(accts,0);
		ArrayList l = new ArrayList();
		for(int i = 0; i < accts.Length; i++) {
			AccountID id = AccountID.instFromLongKey(accts[i]);
			HandlerSyncTime hst = getHandlerSyncTime(id,true);
			if(hst != null && !hst.n.isClosed() && !hst.n.isKDSrvPeer()) {
				l.Add(new SYNCACCTHANDLER()
					.setProtocol(id.getProtocol())
					.setUserid(id.getUserid())
					.setSyncTime(hst.time));
			}
		}
		SYNCACCTHANDLER[] a = new SYNCACCTHANDLER[l.Count];
		l.CopyTo(a);
		return a;
	}

	/// <summary>
	/// Accepted only from peer connections. The peer takes the account when none is mapped or when
	/// its sync time is strictly later. Example: with ours 100 and the peer's 120, the peer node is
	/// stored with a new local stamp; with the peer's 100, ours stays.
	/// </summary>
	public bool syncAcctHandler(SYNCACCTHANDLER pi, KDConnectionNode c) {
		if(!c.isKDSrvPeer()) {
			if(isInfoEnabled()) {
				log().info("syncAcctHandler: not from peer server : "+c.description+", "+c.sockdesc);
			}
			return false;
		}
		AccountID id = new AccountID(pi.getProtocol(), pi.getUserid());
		HandlerSyncTime hst = getHandlerSyncTime(id,true);
		if(hst == null || hst.time < pi.getSyncTime()) {
			addHandler(id,c);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Removes the entry only if the currently mapped open node is c. A closed mapping is purged by
    /// getConnection first and then yields false.
    /// </summary>
    public bool removeHandler(AccountID id, KDConnectionNode c) {
        string key = id.getLongKey();
		KDConnectionNode existing = getConnection(id);
		if(existing == c) {
			if(m_connMap[key] != null) {
				c.acctRemoved();
				m_connMap.Remove(key);
				log().debug("remove: "+key+", node="+c.description+","+c.sockdesc);
				return true;
			}
		} else if(existing != null) {
			if(isInfoEnabled()) {
				log().info("remove failed: existing="+existing.description+","+existing.sockdesc
					+" node="+c.description+","+c.sockdesc);
			}
		}
		return false;
    }

    public AccountID[] getAccounts() {
        string[] a = new string[m_connMap.Count];
        m_connMap.Keys.CopyTo(a,0);
        AccountID[] res = new AccountID[a.Length];
        for(int i = 0; i < a.Length; i++) {
            res[i] = AccountID.instFromLongKey(a[i]);
        }
        return res;
    }

    public override string ToString() {
        return getInfo();
    }
    /// <summary>
    /// Lists direct connections first and peer connections second, each in sorted key order.
    /// Listing also removes entries whose node has closed.
    /// </summary>
    public string getInfo() {
        StringBuilder buf = new StringBuilder();
        string[] keys = new string[m_connMap.Count];
        m_connMap.Keys.CopyTo(keys,0);
        System.Array.Sort(keys);
        buf.Append("size="+keys.Length+"\r\n");
		getInfo(keys,buf,true,false);
		getInfo(keys,buf,false,true);
        return buf.ToString();
    }
    private void getInfo(string[] keys, StringBuilder buf, bool local, bool peer) {
        for(int i = 0; i < keys.Length; i++) {
            string key = keys[i];
            AccountID test = AccountID.instFromLongKey(key);
            HandlerSyncTime hst = (HandlerSyncTime)m_connMap[key];
            if(hst != null) {
                if(!peer && hst.n.isKDSrvPeer()) {
                    continue;
                }
                if(!local && !hst.n.isKDSrvPeer()) {
                    continue;
                }
                string msg = key+"->"+hst.n;
                buf.Append(msg+"\r\n");
                if(hst.n.isClosed()) {
                    m_connMap.Remove(key);
                }
            }
        }
    }
}
   
}
