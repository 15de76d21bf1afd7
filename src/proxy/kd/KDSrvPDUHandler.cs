/*
 * Routes key-exchange PDUs for one KD connection node. Each handler first registers its own node
 * for one of the PDU's accounts in the shared connection map, then looks up another account's
 * connection there and forwards the PDU to it. A KEY that cannot be forwarded is answered on the
 * own node as an MSGID that carries the key and an empty message ID.
 */
using dorsalin.util;
using dorsalin.proxy.pdu.secpdu;
using dorsalin.db;

namespace dorsalin.proxy.kd
{
	public class KDSrvPDUHandler: LookupCapability
	{
		private KDConnectionNode m_node;
		private PDUHandler m_pduHandler;
		
		public KDSrvPDUHandler(KDConnectionNode node, PDUHandler pduHandler)
		{
			m_node = node;
			m_pduHandler = pduHandler;
		}
		
		public void handleMsgIDRecv(MSGID pi)
		{
			// The MSGID is forwarded to the connection of its getFrom account, while its getTo
			// account is registered to this node.
			AccountID from = new AccountID(pi.getProtocol(), pi.getFrom());
			AccountID to = new AccountID(pi.getProtocol(), pi.getTo());
            addIfNeeded(to);
            
            KDConnectionNode n = cKDConnMap().getConnection(from);
			log().debug("MSGID: lookup = " + from + ", " + (n == null ? "notavial" : "exists"));
		    
		    if(n != null && !n.isClosed())
		    	n.writePDU(pi);
		    
			if(n == null || n.isClosed())
			    log().warn("Cannot send msgid to peer : " + to + ", " + from);
		}
		
		public void handleKeyRecv(KEY pi)
		{
			AccountID from = new AccountID(pi.getProtocol(), pi.getTo());
			AccountID to = new AccountID(pi.getProtocol(), pi.getFrom());
            addIfNeeded(to);
			KDConnectionNode n = cKDConnMap().getConnection(from);
			// The KEY goes to the connection of its getTo account; that target is dropped when
			// both nodes are lite, when it is closed, or when it is a non-peer client on request
			// ID 1 with release at most 1 and major below 5, e.g. 1.4 is dropped while 1.5 and 2.0
			// are kept.
			if(m_node.isLite() && n != null && n.isLite()) n = null;
		    if(n != null && n.isClosed()) n = null;
		    if(n != null && !n.isKDSrvPeer() && pi.getRequestID() == 1)
		    {
    			Version ver = n.getVersion();
    		    if(ver != null && ver.release <= 1 && ver.major < 5) n = null;
		    }
			
			if(n != null)
			{
				n.writePDU(pi);
				// A connection that closes during the write counts as not delivered, so the MSGID
				// fallback below still runs.
				if(n.isClosed()) n = null;
			}
			
			if(n == null)
			{
				PDU pdu = new MSGID()
						.setProtocol(pi.getProtocol())
						.setFrom(pi.getFrom())
						.setTo(pi.getTo())
						.setKey(pi.getKey())
						.setMsgID(new byte[0]);
				m_node.writePDU(pdu);
			}
		}
		
		private void addIfNeeded(AccountID acctID)
		{
			// The ACCTHANDLER is passed on only when addHandlerIfNeeded returns true, and only if
			// a PDU handler was supplied.
			if(cKDConnMap().addHandlerIfNeeded(acctID, m_node))
            {
                if(m_pduHandler != null)
 			        m_pduHandler.handlePDU(new ACCTHANDLER()
			        	.setProtocol(acctID.getProtocol())
			        	.setUserid(acctID.getUserid()));
                log().debug("added = " + acctID);
            }
		}

		
	}
}
