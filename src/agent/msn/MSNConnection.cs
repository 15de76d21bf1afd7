/*
 * Carries protocol commands over one socket. write stamps each PDU that supports transaction ids
 * with the next id, then serialises and sends it. read refills its buffer from the socket only
 * when the previous data is used up, and parses one PDU at a time through an MSNPDUReader. connect
 * must run before read or write and resets the id counter. I/O failures are logged and rethrown as
 * IMException.IO.
 */
using System;

using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.proxy.pdu.msnpdu;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.agent.msn {
    public class MSNConnection : LogCapability {
        private bool authState = false;
        /// <summary>
        /// Bytes from the last socket read that are not yet parsed; one read can hold several
        /// commands, which later read calls use without touching the socket.
        /// </summary>
        private Buffer m_buf = null;
        public bool notifConnection;
        public MSNAgent agent;
        public MSNPDUReader reader;

        private int transactionID;
        private string host;
        private int port;
        private Connection conn;

        public MSNConnection(MSNAgent agent, bool notifConnection) {
	        this.agent = agent;
	        this.notifConnection = notifConnection;
	        reader = new MSNPDUReader(agent, dorsalin.proxy.pdu.msnpdu.Constants.SERVER_PDU_MAP, dorsalin.proxy.pdu.msnpdu.Constants.SERVER_PDU_PAYLOADSUPPORTED);
        }

        public MSNConnection write(PDU pdu) { 
	        if(pdu is dorsalin.proxy.pdu.msnpdu.TransactionIDSupported) {
		        ((dorsalin.proxy.pdu.msnpdu.TransactionIDSupported)pdu).setTransactionID(getNextID());
	        }

	        // Pings are kept out of the debug log so the periodic traffic doesn't fill it.
	        if(!(pdu is dorsalin.proxy.pdu.msnpdu.PING)) {
                log(pdu, false);
	        }

            Buffer buf = Buffer.allocate();
            pdu.write(buf);
            buf.flip();

            try {
                conn.write(buf);
            } catch(Exception ioe) {
                string msg = this.agent.getUserID() + ": write failed for " + host + ":" + port;
		        log().error(msg + ioe.ToString());
		        throw new IMException.IO(msg);
            } finally {
                // Released whether or not the write succeeded.
                buf.done();
            }
            return this;
        }

        public MSNConnection setAuthState(bool authState) { 
	        this.authState = authState;
	        if(authState) {
		        reader.setPrefix("auth:");
	        } else {
		        reader.setPrefix("");
	        }
            return this;
        }

        public PDU read() {
	        // Goes to the socket only when nothing is left; a read of zero bytes leaves m_buf
	        // empty or null, and read then returns null.
	        if(m_buf == null || !m_buf.hasRemaining()) {
		        int read = 0;
                try {
		            read = conn.read();
                } catch(Exception ioe) {
                    string msg = this.agent.getUserID() + ": read failed for " + host + ":" + port;
		            log().error(msg + ioe.ToString());
		            throw new IMException.IO(msg);
                }
		        if(read > 0) {
			        m_buf = Buffer.wrap(conn.buffer, 0, read);
		        }
	        }

            PDU pdu=null;

	        if(m_buf != null && m_buf.hasRemaining()) {
                pdu = reader.read(m_buf);
                log(pdu, true);
	        }
	        return pdu;
        }

        private int getNextID() {
	        // Increments and wraps on overflow so ids stay positive: after int.MaxValue the
	        // unchecked add gives a negative value, which is reset to 1.
	        transactionID++;
	        if(transactionID < 0) {
		        transactionID = 1;
	        }
	        return transactionID;
        }

        public MSNConnection setHost(string host) {
            this.host = host;
            return this;
        }

        public MSNConnection setPort(int port) {
            this.port = port;
            return this;
        }

        public MSNConnection connect() {
            try {
                conn = new Connection(Helper.newSocket(host, port, this, true), "msnconn", true); 
                // Every new socket starts transaction ids again from 1.
                transactionID = 0;
            } catch(Exception ioe) {
                string msg = this.agent.getUserID() + ": connect failed for " + host + ":" + port;
		        log().error(msg + ioe.ToString());
		        throw new IMException.IO(msg);
            }
            return this;
        }

        public void close() { 
            if(conn != null) { 
                conn.close(); 
            }
        }

        public bool isClosed() { return (conn == null || conn.isClosed()); }

        private void log(object o, bool serverside) {
            if(o != null) {
                // Logs only the short type name, the text after the last $ and then after the last
                // dot, e.g. a.b.Outer$Ping gives Ping; S marks what the server sent and C what the
                // client sent.
                string str = o.GetType().FullName;
                int i = str.LastIndexOf('$');
                if(i != -1) {
                    str = str.Substring(i + 1);
                }
                i = str.LastIndexOf('.');
                if(i != -1) {
                    str = str.Substring(i + 1);
                }
                log().debug((serverside==true?'S':'C') + " (" + host + ":" + port + ") " + str + 
                     " : " + o.ToString()); 
            }
        }
    }
}
