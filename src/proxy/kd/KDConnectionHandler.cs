/*
 * Serves one accepted socket from a client or another server. It wraps the socket in a
 * KDConnectionNode that names this object as its PDU handler, asks cKDServerPing() to admit it,
 * and then loops on readPDU until the node closes. Each decoded PDU comes back through handlePDU,
 * which routes it by type. The handlers update the account map from cKDConnMap(), count the PDU in
 * cKDServerStat(), reply on the same node or, for non-peer connections, forward announcements to
 * cKDPeerMgr(). Key and message-ID PDUs go to the KDSrvPDUHandler built after admission, and the
 * finally block closes the node however the loop ends.
 */
using System;
using System.Net.Sockets;
using dorsalin.util;
using dorsalin.net;
using dorsalin.proxy.pdu.secpdu;
using dorsalin.framework;
using dorsalin.db;
using dorsalin.log;
using Version = dorsalin.util.Version;

namespace dorsalin.proxy.kd
{
public class KDConnectionHandler 
    :LookupCapability, ConnectionHandler, PDUHandler
{
    /// <summary>
    /// Set by handleConnection. KDListener makes a new handler for each accepted socket, so each
    /// instance serves one node.
    /// </summary>
    private KDConnectionNode m_node = null;
	private KDSrvPDUHandler m_pduHandler = null;

    public void handleConnection(Socket socket)
    {
        try {
			m_node = new KDConnectionNode(
						socket, "kdsrv", false,this);

			// A refused node is closed at once and never gets an m_pduHandler. The finally block
			// closes it again.
			if(!cKDServerPing().add(m_node)) {
				log().warn("Reject connection: "+m_node);
				m_node.close();
				return;
			}

            m_pduHandler = new KDSrvPDUHandler(m_node, this);

			// readPDU dispatches every complete PDU in the bytes it received to handlePDU before
			// returning. A read of -1 or a failed read closes the node, which ends this loop.
			while(true) {
                if(m_node.isClosed()) {
                    break;
                }
				m_node.readPDU();
			}
        } catch(Exception  e) {
            // The inner try stops a failure in logging from escaping before the finally block
            // runs.
            try {
				log().warn("connection failed: "+e,e);
            } catch(Exception) {}
        } finally {
			if(m_node != null) {
				m_node.close();
			}
            m_node = null;
        }
        
    }

/// <summary>
/// The type tests run in order and the first match returns. PDUs with no branch here, such as
/// KDSRV_OK or the license replies, are only logged.
/// </summary>
public void handlePDU(PDU pdu)
{
    if(pdu is KEY) {
        handleKeyRecv((KEY)pdu);
        return;
    } else if(pdu is ACCTHANDLER) {
        handleAnnounceAcctHandler((ACCTHANDLER)pdu);
        return;
    } else if(pdu is SNIFFACCT) {
        handleSniffAcctHandler((SNIFFACCT)pdu);
        return;
    } else if(pdu is STRICTSECURITYPOLICY) {
        handleStrictSecurityPolicy((STRICTSECURITYPOLICY)pdu);
        return;
    } else if(pdu is ENDACCTHANDLER) {
        handleEndAcctHandler((ENDACCTHANDLER)pdu);
        return;
    } else if(pdu is MSGID) {
        handleMsgIDRecv((MSGID)pdu);
        return;
    } else if(pdu is KDSRV_CONNECT) {
        handleKDServerConnect((KDSRV_CONNECT)pdu);
        return;
    } else if(pdu is LICENSE) {
        handleLicense((LICENSE)pdu);
        return;
    } else if(pdu is SYNCACCTHANDLER) {
        handleSyncAcctHandler((SYNCACCTHANDLER)pdu);
        return;
    } else if(pdu is PING) {
        handlePing();
        return;
    } else if(pdu is AREYOUCONNECTED) {
        handleAreYouConnected((AREYOUCONNECTED)pdu);
        return;
    } else if(pdu is NODIRECTCONN) {
        handleNoDirectConnection((NODIRECTCONN)pdu);
        return;
    }
        log().warn("ignoring "+pdu);
}

/// <summary>
/// Sends NODIRECTCONN when cKDConnMap() has no open handler for the account, or when that handler
/// is itself a peer-server link. Nothing is sent when a direct client connection holds the account.
/// </summary>
private void handleAreYouConnected(AREYOUCONNECTED pdu) {
	AccountID id = new AccountID(pdu.getProtocol(),pdu.getUserid());
    KDConnectionNode n = cKDConnMap().getConnection(id);
    bool suggestPeer = (n != null);
    if(suggestPeer && n.isKDSrvPeer()) {
        // a connection held through a peer server is not a direct connection.
        log().warn("handleAreYouConnected suggests peer: "+id+" : "+n);
        suggestPeer = false;
    }
    if(!suggestPeer) {
        // we have no direct connection to this user.
        NODIRECTCONN noPI = new NODIRECTCONN()
            .setProtocol(pdu.getProtocol())
            .setUserid(pdu.getUserid());
        m_node.writePDU(noPI);
    }
}

private void handleNoDirectConnection(NODIRECTCONN pdu) {
    // the other side reports it has no direct connection to that user,
    // so it no longer handles that account.
	AccountID id = new AccountID(pdu.getProtocol(),pdu.getUserid());
    // removeHandler drops the entry only when this node is the one registered, so the report
    // cannot remove an account held by another connection.
    bool r = cKDConnMap().removeHandler(id,m_node);
    log().info("no direct connection: "+id+", "+r);
}

private void handlePing() {
}

/// <summary>
/// A lite license gets LICENSEINVALID and an upgradable version gets UPGRADE, and both may be sent
/// for one LICENSE. setLite has no effect on a peer node.
/// </summary>
private void handleLicense(LICENSE pi) {
    Version v = new Version(pi.getVersion());
    m_node.setVersion(v);
    bool lite = cKDLicenseStore().loadConf().isLiteLicense(pi.getLicense());
    m_node.setLite(lite);
    if(lite) {
        m_node.writePDU(new LICENSEINVALID());
    }
    if(cKDLicenseStore().isUpgrade(v)) {
        m_node.writePDU(new UPGRADE());
    }
}

private void handleKDServerConnect(KDSRV_CONNECT pi) 
{
    string ourUniqueID = ComponentRegistry.getUniqueID();
    string peerUniqueID = pi.getUniqueID();
    PDU messenger = new KDSRV_OK().setUniqueID(ourUniqueID);

    // recipricate peer connection
    m_node.markKDSrvPeer();

    // note: there could be a race condition in which two servers connect to one another
    // simltaneously. when that happens, two writes to the socket will overlap and potentially
    // corrupt a portion of the stream. one fix, is to have both servers send the same PDU, 
    // and use the return KDSRV_OK pdu to validate.
    m_node.writePDU(messenger);

    // The answering KDSRV_CONNECT carries an empty ID, so when it arrives on the other side this
    // branch is skipped and the exchange stops there. A peer reporting our own ID gets no second
    // connect and no announcements.
    if(peerUniqueID.Length > 0 && !ourUniqueID.Equals(peerUniqueID)) {
        messenger = new KDSRV_CONNECT().setUniqueID("");

        m_node.writePDU(messenger);

        AccountID[] accts = cKDConnMap().getAccounts();
        for(int i = 0; i < accts.Length; i++) {
            KDConnectionNode conn = cKDConnMap().getConnection(accts[i]);
            // Only accounts held by open, direct client connections are announced, so accounts
            // learned from peers are not sent back out.
            if(conn != null && !conn.isKDSrvPeer()) {
                // announce what we have to the peer
                messenger = new ACCTHANDLER()
                    .setProtocol(accts[i].getProtocol())
                    .setUserid(accts[i].getUserid());
                m_node.writePDU(messenger);
            }
        }
    }
}

private void handleMsgIDRecv(MSGID pi) {
    cKDServerStat().incr(m_node, pi);
    m_pduHandler.handleMsgIDRecv(pi);
}

private void handleKeyRecv(KEY pi) {
    cKDServerStat().incr(m_node,pi);
    m_pduHandler.handleKeyRecv(pi);
}

private void handleSyncAcctHandler(SYNCACCTHANDLER pi) {
    if(cKDConnMap().syncAcctHandler(pi,m_node)) {
		log().info(pi+": "+m_node.sockdesc+", "+m_node.sockdesc);
    }
}

private void handleAnnounceAcctHandler(ACCTHANDLER pi) {
	cKDServerStat().incr(m_node, pi);
    cKDConnMap().addHandler(
        new AccountID(pi.getProtocol(), pi.getUserid()), m_node);
    // Announcements that arrive from a peer are not relayed onward to other peers by this server.
    if(!m_node.isKDSrvPeer()) {
        cKDPeerMgr().announceAcctHandler(pi);
    }
}

private void handleSniffAcctHandler(SNIFFACCT pi) {
    cKDServerStat().incr(m_node, pi);
    cKDConnMap().addHandler(
        new AccountID("sniff:"+pi.getProtocol(), pi.getUserid()), m_node);
}

private void handleStrictSecurityPolicy(STRICTSECURITYPOLICY pi) {
    if(!m_node.isKDSrvPeer()) {
        cKDPeerMgr().strictSecurityPolicy(pi);
    }
}

/// <summary>
/// Mirrors handleAnnounceAcctHandler. Removal only succeeds when this node holds the account, and
/// only a non-peer end is forwarded to cKDPeerMgr().
/// </summary>
private void handleEndAcctHandler(ENDACCTHANDLER pi) {
	cKDServerStat().incr(m_node, pi);
    cKDConnMap().removeHandler(
        new AccountID(pi.getProtocol(), pi.getUserid()), m_node);
    if(!m_node.isKDSrvPeer()) {
        cKDPeerMgr().announceEndAcctHandler(pi);
    }
}


}

   
}
