/*
 * Parses FTP control lines one at a time and rewrites them so transfers can be recorded and data
 * connections pass through a local listener. Client lines are handled as follows: USER stores the
 * user name, and QUIT ends processing. RETR, STOR, APPE and STOU are held back and replaced by
 * PWD. PORT is checked and its address rewritten. On the server side a 257 reply supplies the
 * directory and triggers resending the held command. A 227 reply is rewritten like PORT, and 226
 * or 250 stores a file-transfer record. The data listener is shared state: postWritePDU stops it
 * after a reply has marked it for cleanup.
 */
using System;
using System.Text;
using dorsalin.util;
using dorsalin.net;
using dorsalin.proxy.core;
using dorsalin.db;
using dorsalin.proxy.security;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.ftp
{
    public class FTPPacketFactory : BasePacketFactory
    {
        private string m_userid = null;
        private string m_dir = null;
        private string m_upload = null;
        private string m_download = null;
        private ListenerController m_controller;
        private Crypto m_transformer;
        private bool m_processingDone = false;
        private string m_pendingCmd = null;
        private int m_startTime;
        /// <summary>
        /// At most one data listener exists at a time; starting a new one stops the previous one.
        /// </summary>
        private ListenerImpl m_dataProxy = null;
        /// <summary>
        /// Set by a server reply that ends the current data exchange; postWritePDU acts on it after
        /// the write.
        /// </summary>
        private bool m_cleanupDataProxy = false;

        public FTPPacketFactory(ListenerController controller, Crypto transformer)
        {
            m_controller = controller;
            m_transformer = transformer;
        }

        public override string getUserID()
        {
            return m_userid;
        }

        public override PDU createProtocolPacket(Buffer buf, bool client,
                                                 Ref flowArg, BoolRef forwardPDU)
        {
            return createProtocolPacket(buf, client, flowArg, forwardPDU, false);
        }

        private string getArg(string line)
        {
            string[] tokens = line.Split(new char[] { ' ' }, 2);
            if (tokens.Length > 1)
                return tokens[1];
            return null;
        }

        PDU createProtocolPacket(Buffer buf, bool client,
                                 Ref flowArg, BoolRef forwardPDU, bool debug)
        {
            if (debug)
            {
                // The debug path parses once with debug off and logs the result with a C: or S:
                // prefix.
                PDU p = createProtocolPacket(buf, client, flowArg, forwardPDU, false);
                if (isInfoEnabled())
                {
                    log().info((client ? "C: " : "S: ") + p.ToString());
                }

                return p;
            }

            int pos = buf.position();
            LinePDU lpdu = new LinePDU();
            lpdu.read(buf);

            return createProtocolPacket(lpdu, client, flowArg, forwardPDU);
        }

        PDU createProtocolPacket(LinePDU lpdu, bool client,
                                 Ref flowArg, BoolRef forwardPDU)
        {
            string sLine = lpdu.getLine();

            if (client)
            {
                // Every client line clears these, so a 226 or 250 reply is only recorded if it
                // arrives before the client's next command.
                m_upload = null;
                m_download = null;
                m_pendingCmd = null;
                // username
                if (sLine.StartsWith("USER"))
                {
                    m_userid = getArg(sLine);
                }
                // QUIT
                if (sLine.StartsWith("QUIT"))
                {
                    m_processingDone = true;
                }
                // data transfer
                if (sLine.StartsWith("RETR"))
                {
                    // the data connection to be established is server first
                    if (m_dataProxy != null)
                        m_dataProxy.setServerGreetingOnConnect(false);

                    // get file name
                    m_download = getArg(sLine);
                    m_dir = null;
                    m_pendingCmd = sLine;
                    // Example: client RETR f is sent to the server as PWD; the 257 reply is turned
                    // back into RETR f and returned to the server, so the client never sees the
                    // PWD exchange.
                    lpdu.setLine("PWD");
                }
                if (sLine.StartsWith("STOR") || sLine.StartsWith("APPE"))
                {
                    // client connects first
                    if (m_dataProxy != null)
                        m_dataProxy.setServerGreetingOnConnect(true);

                    // get file name
                    m_upload = getArg(sLine);
                    m_dir = null;
                    m_pendingCmd = sLine;
                    lpdu.setLine("PWD");
                }
                if (sLine.StartsWith("STOU"))
                {
                    // client connects first
                    if (m_dataProxy != null)
                        m_dataProxy.setServerGreetingOnConnect(true);

                    // get file name is not given, nothing sent
                    m_upload = "";
                    m_dir = null;
                    m_pendingCmd = sLine;
                    lpdu.setLine("PWD");
                }
                // PORT
                if (sLine.StartsWith("PORT"))
                {
                    // m_remoteAddr is the client address the flow passes in through setRemoteAddr
                    // at start.
                    string arg = getArg(sLine);
                    // the data connection goes back to the client's own address only
                    if (!arg.StartsWith(m_remoteAddr.Replace('.', ',') + ","))
                    {
                        // With forwardPDU false the 500 reply goes back to the client and the
                        // server never sees the PORT line.
                        lpdu.setLine("500 Illegal PORT command.");
                        forwardPDU.set(false);
                    }
                    else
                    {
                        sLine = "PORT " + changeServer(arg);
                        lpdu.setLine(sLine);
                    }
                }
            }
            else
            {
                // sometimes FTP server gives "250-changed" after 200
                if (m_pendingCmd == null
                    && m_dataProxy != null
                    && !sLine.StartsWith("1")
                    && !sLine.StartsWith("200"))
                    m_cleanupDataProxy = true;
                // passive mode
                if (sLine.StartsWith("227"))
                {
                    lpdu.setLine(parse227(sLine));
                }
                if (sLine.StartsWith("257"))
                {
                    // get directory name
                    parse257(sLine);
                    if (m_pendingCmd != null)
                    {
                        // The held transfer command replaces the 257 reply and goes back to the
                        // server, which starts the transfer timer.
                        lpdu.setLine(m_pendingCmd);
                        forwardPDU.set(false);
                        m_startTime = cTimeOffset().currTime();
                        m_pendingCmd = null;
                    }
                }
                if (sLine.StartsWith("226") || sLine.StartsWith("250"))
                {
                    // log
                    if (m_download != null || m_upload != null)
                    {
                        string filename = null;
                        bool uploada = false;
                        if (m_download != null)
                        {
                            uploada = false;
                            filename = m_download;
                        }

                        // If both names were set the upload wins.
                        if (m_upload != null)
                        {
                            uploada = true;
                            filename = m_upload;
                        }
                        int d = cTimeOffset().currTime();
                        // Transfer time is measured from when the held command was resent to when
                        // the completion reply arrived, in the units currTime uses.
                        int tt = d - m_startTime;

                        IMArchiveDB db = new IMArchiveDBImpl(false);
                        try
                        {
                            db.newFileTransfer()
                                    .setProtocol(Constants.PROTO_FTP)
                                    .setFrom(m_userid)
                                    .setFile(filename)
                                    .setDirectory(m_dir)
                                    .setTime(d)
                                    .setTimeTaken(tt)
                                    .setUpload(uploada)
                                    .commit();
                            if (isInfoEnabled())
                                log().info("created file=" + filename
                                + ", dir=" + m_dir
                                + ", user=" + m_userid
                                + ", tt=" + tt);
                        }
                        finally
                        {
                            db.close();
                        }
                        // a multi-line 226 reply records the transfer once
                        m_download = null;
                        m_upload = null;
                    }
                }
            }
            return lpdu;
        }

        /// <summary>
        /// Reads the quoted directory from a 257 reply. Example: the reply text "/a""b" gives the
        /// pieces "/a" and "b", and the empty pieces are skipped. The rest are joined with one
        /// quote to give /a"b, so doubled quotes collapse.
        /// </summary>
        private void parse257(string line)
        {
            // "/test" is current directory.
            int s = line.IndexOf(" \"") + 2;
            int e = line.LastIndexOf("\" ");
            string dir = line.Substring(s, e - s);
            string[] toks = dorsalin.util.Helper.split(dir, "\"");
            StringBuilder buf = new StringBuilder();
            int done = 0;
            for (int i = 0; i < toks.Length; i++)
            {
                if (toks[i].Length > 0)
                {
                    if (done > 0) buf.Append("\"");
                    buf.Append(toks[i]);
                    done++;
                }
            }
            m_dir = buf.ToString();
        }

        private string parse227(string line)
        {
            // 227 Entering Passive Mode (h1,h2,h3,h4,p1,p2)
            int s = line.LastIndexOf('(') + 1;
            // Uses the last parentheses, and the reply is rebuilt with fixed text around the
            // rewritten address.
            int e = line.LastIndexOf(')');
            string hp = line.Substring(s, e - s); // h1,h2,h3,h4,p1,p2
            hp = changeServer(hp);
            line = "227 Entering Passive Mode (" + hp + ").";

            return line;
        }

        private string changeServer(string ip_port)
        {
            // calcuate target address
            string[] toks = dorsalin.util.Helper.split(ip_port, ",");
            string host = "" + toks[0] + "." + toks[1] + "."
                          + toks[2] + "." + toks[3];
            int port = dorsalin.util.Helper.toInt(toks[4]) * 256
                       + dorsalin.util.Helper.toInt(toks[5]);

            // create listener if does not exist
            SockAddress sa = new SockAddress(host, port);
            sa = changeServer(sa);
            // Example: a local port of 40000 is split into 156 and 64 (156*256+64). The final
            // Replace turns the proxy host's dots into commas as well.
            ip_port = sa.host + "." + ((sa.port >> 8) & 0xFF) + "." + (sa.port & 0xFF);
            ip_port = ip_port.Replace('.', ',');

            return ip_port;
        }

        private SockAddress changeServer(SockAddress addr)
        {
            // Any earlier data listener is stopped and any pending cleanup is cancelled for the
            // new one.
            if (m_dataProxy != null)
                m_dataProxy.stop();
            m_cleanupDataProxy = false;
            // The listener is created with port 0 and forwards to the address the peer announced.
            // getLocalPort then gives the port that is advertised in its place.
            m_dataProxy = new ListenerImpl(0, addr.host, addr.port, null);
            m_dataProxy.startForOneConnection();
            string host = dorsalin.framework.ComponentRegistry.getProxyIPAddress();
            int port = m_dataProxy.getLocalPort();
            this.log().debug("newconnection="
                + port + "->"
                + addr.ToString());
            return new SockAddress(host, port);
        }

        public override bool isProcessingDone()
        {
            return m_processingDone;
        }

        public override void dispose()
        {
        }

        /// <summary>
        /// Makes ProxyFlow grow the read buffer when a line is incomplete, so long lines can keep
        /// accumulating.
        /// </summary>
        public override bool isAutoIncrReadBuffer()
        {
            return true;
        }

        /// <summary>
        /// ProxyFlow calls this after writing each parsed batch, so the listener stops only after
        /// the reply that marked it has been sent.
        /// </summary>
        public override void postWritePDU()
        {
            if (m_cleanupDataProxy && m_dataProxy != null)
            {
                m_dataProxy.stop();
                m_dataProxy = null;
                m_cleanupDataProxy = false;
            }
        }

    }
}
