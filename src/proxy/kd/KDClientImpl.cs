/*
 * Keeps a connection to the primary or secondary key distribution server and dispatches the PDUs
 * it reads. start launches a background thread whose run loop reconnects without limit and reads
 * PDUs; the connection node passes each PDU back through handlePDU. Every new connection begins
 * with a KDSRV_CONNECT when this client is marked as a server peer. Otherwise it begins with a
 * LICENSE, then any registered connect PDU, then one ACCTHANDLER per local account. The send
 * methods open the connection on demand, and connection setup and writes lock this object, so
 * m_node is not replaced during a write. When a KDSRV_OK carries this process's own unique id, the
 * client stops and refuses further connects and sends.
 */
using System;
using System.Threading;
using System.Security.Cryptography;
using System.Net.Sockets;
using dorsalin.util;
using dorsalin.framework;
using dorsalin.log;
using dorsalin.net;
using dorsalin.db;
using dorsalin.proxy.core;
using dorsalin.proxy.pdu;
using dorsalin.proxy.pdu.secpdu;

namespace dorsalin.proxy.kd
{
///<summary>
///Client connection to the key distribution server. Sends license,
///account and message id information and dispatches received PDUs.
///</summary>

public class KDClientImpl : LookupCapability, KDClient, PDUHandler, Runnable, Configurable, Startable, Stopable 
{
    private string              m_primaryHost;
    private int                 m_primaryPort;
    private string              m_secondaryHost;
    private int                 m_secondaryPort;
    private int                 m_maxRetryCount;
    private KDConnectionNode    m_node;
    private Thread              m_readerThread;
    private int                 m_connectionRetryTime;
    /// <summary>
    /// When set, KEY and MSGID PDUs go to this callback; when null, they go to the server-side
    /// handler of the connection node.
    /// </summary>
    private KDClientCallback    m_callback = null;
    private PDU                 m_connectPDU = null;
    /// <summary>
    /// Counts PING PDUs received since the last resetIfStuck check.
    /// </summary>
    private int                 m_pingCounter = 0;
    private KDServerStat        m_stat = null;
    private bool                m_secure;
    /// <summary>
    /// Once set by a KDSRV_OK that carries this process's own id, it is never cleared, so start,
    /// send and every connect attempt return early from then on.
    /// </summary>
    private bool                m_loopDetected;
    private bool                m_kdSrvPeer = false;
    /// <summary>
    /// Volatile because stop sets it from another thread while the reader thread polls it in run.
    /// </summary>
    private volatile bool       m_stopped = false;

    public void configure (Configuration conf)
    {
        m_primaryHost = conf.getChild ("primary-host").getValue().getString();
        m_primaryPort = conf.getChild ("primary-port").getValue().getInt();
        m_secondaryHost = conf.getChild ("secondary-host").getValue().getString();
        m_secondaryPort = conf.getChild ("secondary-port").getValue().getInt();
        m_maxRetryCount    = conf.getChild ("max-retry").getValue().getInt();
        m_connectionRetryTime  = conf.getChild ("connection-retry-interval").getValue().getInt();
        // This overload does not set the secondary host; the other overload leaves it at whatever
        // it held before.
        m_secure    = conf.getChild ("secure").getValue().getBoolean();
    }

    public void configure (String host, int port, int maxRetryCount, int connectionRetryTime, bool secure)
    {
        m_primaryHost = host;
        m_primaryPort = port;
        m_maxRetryCount = maxRetryCount;
        m_connectionRetryTime = connectionRetryTime;
        m_secure = secure;
    }

    public void markKDSrvPeer()
    {
        m_kdSrvPeer = true;
    }

    public bool isKDSrvPeer()
    {
        return m_kdSrvPeer;
    }

    public KDClient registerConnectPDU (PDU pdu)
    {
        m_connectPDU = pdu;
        return this;
    }

    public void start()
    {
        // Whatever the retry count, start only launches the reader thread, which itself retries
        // without limit.
        start(5);
    }

    public void setStat (KDServerStat stat)
    {
        m_stat = stat;
    }

    private void start (int maxRetryCount)
    {
        if (m_loopDetected)
            return;
        m_stopped = false;
        m_readerThread = Helper.startThread ("kdclient", this);
        // stop only closes the connection and the thread reconnects, so it must not keep a
        // stopped program from exiting
        m_readerThread.IsBackground = true;
    }

    public void stop()
    {
        m_stopped = true;
        closeConnection();
    }

    private bool isOpen()
    {
        return m_node != null && ! m_node.isClosed();
    }

    public void closeConnection()
    {
        if (m_node != null)
            m_node.close();
        m_node = null;
    }

    /// <summary>
    /// Returns at once if a connection is already open, so the greeting PDUs below are sent only
    /// once for each new connection.
    /// </summary>
    private bool initConnection (int maxRetryCount)
    {
        if (isOpen())
            return true;
        bool conn = initConnection (1, maxRetryCount);
        if (conn)
        {
            if (isKDSrvPeer())
            {
                m_node.markKDSrvPeer();
                PDU pdu = new KDSRV_CONNECT().setUniqueID (ComponentRegistry.getUniqueID());
                writePDU (pdu);
            }
            else
            {
                PDU pdu = new LICENSE().setLicense (LicenseKey.licenseAndMachineID()).
                                        setVersion (ComponentRegistry.getLongVersion());
                writePDU (pdu);
                if (m_connectPDU != null)
                    writePDU (m_connectPDU);
                // announceLocalAccts sends nothing when the proxy configuration is disabled.
                announceLocalAccts();
            }
            return true;
        }
        return false;
    }

    public void sendClientPing (int connRetry)
    {
        if (m_loopDetected)
            return;
        initConnection (connRetry);
        // The ping goes out even if the connect attempt failed.
        writePDU (new dorsalin.proxy.pdu.secpdu.PING());
    }

    private bool announceLocalAccts()
    {
        if (!cProxyConf().isEnabled())
        {
            return false;
        }
        String[][] acct = cKDMsgIDStore().localAccts();
        for (int i=0; i<acct.Length; i++)
        {
            PDU   pdu= new ACCTHANDLER().setProtocol (acct[i][0]).setUserid (acct[i][1]);
            writePDU (pdu);
        }
        return acct.Length > 0;
    }

    /// <summary>
    /// Sends one STRICTSECURITYPOLICY PDU per local account, whether or not the proxy configuration
    /// is enabled.
    /// </summary>
    public void strictSecurityPolicy()
    {
        String[][] acct = cKDMsgIDStore().localAccts();
        for (int i=0; i<acct.Length; i++)
        {
            PDU   pdu= new STRICTSECURITYPOLICY().setProtocol (acct[i][0]).setUserid (acct[i][1]);
            writePDU (pdu);
        }
    }

    /// <summary>
    /// Tries to connect once per attempt, sleeping m_connectionRetryTime between attempts and
    /// recursing with the next attempt number. A caller limit of zero or less means no caller
    /// limit, but m_maxRetryCount still caps the attempts. With a limit of 2, attempts 1 and 2 fail
    /// and sleep, and attempt 3 returns false.
    /// </summary>
    private bool initConnection (int retryAttempt, int maxRetryAttempt)
    {
        if ((maxRetryAttempt > 0) && (retryAttempt > maxRetryAttempt))
        {
            return false;
        }
        if (m_loopDetected)
        {
            return false;
        }
        if (isOpen())
            return true;
        lock (this)
        {
            // Checked again inside the lock, since another thread may have connected while this
            // one waited.
            if (isOpen())
                return true;
            if(retryAttempt > m_maxRetryCount)
            {
                return false;
            }
            closeConnection();
            Socket socket = null;
            SecureSocket ssocket = null;
            try
            {
                if (m_secure)
                    ssocket = Helper.newSecureSocket (m_primaryHost, m_primaryPort, this);
                else
                    socket = Helper.newSocket (m_primaryHost, m_primaryPort, this, true);
                // The secondary host is tried only when the primary gives no socket; if the
                // primary call throws, this attempt goes straight to the retry.
                if (socket == null && ssocket == null)
                {
                    if (m_secure)
                        ssocket = Helper.newSecureSocket (m_secondaryHost, m_secondaryPort, this);
                    else
                        socket = Helper.newSocket (m_secondaryHost, m_secondaryPort, this, true);
                }
                if (socket != null)
                {
                    // The attempt number becomes part of the node's name, e.g. "kdcli3".
                    m_node = new KDConnectionNode (socket, "kdcli" + retryAttempt,  true, this);
                }
                if (ssocket != null)
                {
                    m_node = new KDConnectionNode(ssocket, "kdcli" + retryAttempt, true, this);
                }
                if (socket != null || ssocket != null)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                if (isInfoEnabled())
                {
                    log().info (retryAttempt + " Connection Failed. reason=" + e.ToString());
                }
            }
            try
            {
                Thread.Sleep (m_connectionRetryTime);
            }
            catch (Exception) {}
            // Retry after a while
            return initConnection (retryAttempt + 1, maxRetryAttempt);
        }
    }
            
    public void run()
    {
        while (true)
        {
            // run ends only on loop detection, stop, or an interrupt during the retry sleep; any
            // other exception is logged and the loop goes on.
            if (m_loopDetected || m_stopped)
                return;
            try
            {
                if (! readAndProcess())
                {
                    // Retry after a few seconds
                    try
                    {
                        Thread.Sleep (m_connectionRetryTime);
                    }
                    catch (ThreadInterruptedException)
                    {
                        // silently die
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                log().info ("KDClientImpl:run: "+ e.ToString(), e);
            }
        }
    }

    private bool readAndProcess()
    {
        // A limit of -1 means the read loop keeps reconnecting until m_maxRetryCount is reached,
        // then tries again after its own sleep.
        if (m_stopped || ! initConnection (-1))
        {
            return false;
        }
        readPDU();
        return true;
    }

    public void handlePDU (PDU pdu)      
    {            
        // ACCTHANDLER, AREYOUCONNECTED and NODIRECTCONN are handled only when this client is a
        // server peer; in any other case they fall through to the warning.
        if (pdu is KEY)
            handleKeyRecv ((KEY)pdu);
        else if (pdu is MSGID)
            handleMsgIDRecv ((MSGID)pdu);
        else if (pdu is KDSRV_OK)
            handlePeerServerOK ((KDSRV_OK)pdu);
        else if (pdu is LICENSEREQ)
            handleLicenseRequest();
        else if (pdu is LICENSEINVALID)
            handleLicenseInvalid();
        else if (pdu is LICENSEOK)
            handleLicenseOK();
        else if (pdu is LICENSEEXPIRE)
            handleLicenseExpire ((LICENSEEXPIRE)pdu);
        else if (pdu is LICENSEOVERUSE)
            handleLicenseOveruse();
        else if (pdu is UPGRADE)
            handleUpgrade ((UPGRADE)pdu);
        else if (pdu is ACCTHANDLER && isKDSrvPeer())
            handleAnnounceAcctHandler ((ACCTHANDLER)pdu);
        else if (pdu is PING)
            handlePing();
        else if (pdu is AREYOUCONNECTED && isKDSrvPeer())
            handleAreYouConnected ((AREYOUCONNECTED)pdu);
        else if (pdu is NODIRECTCONN && isKDSrvPeer())
            handleNoDirectConnection ((NODIRECTCONN)pdu);
        else if (pdu is SNIFFACCT)
            handleSniffAcct ((SNIFFACCT)pdu);
        else
            log().warn ("ignoring "+pdu.ToString());
    }

    private void handlePing()
    {
        m_pingCounter ++;
    }

    private void handleSniffAcct (SNIFFACCT pdu)
    {
    }

    private void handleNoDirectConnection (NODIRECTCONN pdu)
    {
        AccountID acctID = new AccountID (pdu.getProtocol(), pdu.getUserid());
        bool b = cKDConnMap().removeHandler (acctID, m_node);

        log().info ("no direct connection: "+acctID+", "+b);
    }

    /// <summary>
    /// Replies NODIRECTCONN when the account has no connection here, or only one through another
    /// peer server; a direct connection gets no reply.
    /// </summary>
    private void handleAreYouConnected (AREYOUCONNECTED pdu)
    {
        AccountID acctID = new AccountID (pdu.getProtocol(), pdu.getUserid());
        KDConnectionNode node = cKDConnMap().getConnection (acctID);
        bool b = node != null;
        if (b && node.isKDSrvPeer())
        {
            log().warn ("handleAreYouConnected suggests peer: "+acctID+" : "+node);
            b = false;
        }
         if (! b)
        {
            NODIRECTCONN reply = new NODIRECTCONN().setProtocol (pdu.getProtocol()).
                                    setUserid (pdu.getUserid());
            writePDU (reply);
        }
    }

    /// <summary>
    /// Meant to be called at intervals. If no PING came since the last call, the connection is
    /// closed so that sendClientPing reconnects. Otherwise it only resets the counter. Either way
    /// it sends a ping with up to two connect attempts.
    /// </summary>
    public void resetIfStuck()
    {
        try
        {
            if (m_pingCounter == 0)
            {
                closeConnection();
            }
            else
            {
                m_pingCounter = 0;
            }
            sendClientPing (2);
        }
        catch (Exception e)
        {
            log().warn ("ke bad connection check failed: "+e.Message);
        }
    }

    private void handleAnnounceAcctHandler (ACCTHANDLER pi)
    {
        cKDConnMap().addHandler (new AccountID(pi.getProtocol(), pi.getUserid()), m_node);
        if (m_stat != null)
            m_stat.incr (m_node, pi);
    }

    private void handlePeerServerOK (KDSRV_OK pi)
    {
        // Getting back our own unique id means this connection reached this same process, so the
        // client stops for good.
        m_loopDetected = pi.getUniqueID().Equals (ComponentRegistry.getUniqueID());
        if (m_loopDetected)
            stop();
    }

    private void handleMsgIDRecv (MSGID pi)
    {
        if (m_callback == null)
        {
            m_node.srvPDUHandler().handleMsgIDRecv (pi);
        }
        else
        {
            m_callback.gotPDU (pi);
        }
        if (m_stat != null)
            m_stat.incr (m_node, pi);
    }

    private void handleKeyRecv (KEY pi)
    {
        if (m_callback == null)
        {
            // it must have been a server to server communication.
            // count the key message also.
            m_node.srvPDUHandler().handleKeyRecv (pi);
        }
        else
        {
            // The callback stores the key and returns a locally made message id, which is sent
            // back in a MSGID with the same protocol, sender, recipient and key.
            byte[] msgid = m_callback.gotPDU (pi);
            // so it came from a ClientKeyMsgIDStore, generate a reply to the master server
            PDU reply = new MSGID().setProtocol (pi.getProtocol()).setFrom (pi.getFrom()).
                            setTo (pi.getTo()).setKey (pi.getKey()).setMsgID (msgid);
            writePDU (reply);
        }
        if (m_stat != null)
            m_stat.incr (m_node, pi);
    }

    private void handleLicenseRequest()
    {
        // Sends the short version here, while new connections and sendLicense send the long
        // version.
        PDU pdu = new LICENSE().setLicense (LicenseKey.licenseAndMachineID()).
                                setVersion (ComponentRegistry.getVersion());
        writePDU (pdu);
    }

    private void handleLicenseExpire (LICENSEEXPIRE pdu)
    {
        LicenseKey.setExpiryDays (pdu.getDays());
    }

    private void handleLicenseOveruse()
    {
        LicenseKey.overuse();
    }

    private void handleLicenseInvalid()
    {
        LicenseKey.invalid();
    }

    private void handleLicenseOK()
    {
        LicenseKey.ok();
    }
    
    private void handleUpgrade (UPGRADE pdu)
    {
        LicenseKey.setUpgrade (pdu.getMandatory(), pdu.getMessage());
    }

    public bool sendLicense()
    {
        PDU pdu = new LICENSE().setLicense (LicenseKey.licenseAndMachineID()).
                                setVersion (ComponentRegistry.getLongVersion());
        return send (pdu);
    }

    public bool send (PDU pdu)
    {
       return send (pdu, 5);
    }

    public bool sendIfOpen (PDU pdu)
    {
        return isOpen() && send (pdu, 1);
    }

    /// <summary>
    /// Returns false on loop detection or connect failure; otherwise it reports whether the node is
    /// still open after the write.
    /// </summary>
    public bool send (PDU pdu, int maxRetryAttempt)
    {
        if (m_loopDetected)
            return false;
        if (! initConnection (maxRetryAttempt))
            return false;
        writePDU (pdu);
        return ! m_node.isClosed();
    }

    public KDClient setReadCallback (KDClientCallback callback)
    {
        m_callback = callback;
        return this;
    }

    private void readPDU()
    {
        m_node.readPDU();
    }

    private void writePDU (PDU pdu)
    {
        // Serializes writes from the reader thread's handlers and from other callers, and shares
        // the lock used by connection setup.
        lock(this)
        {
            m_node.writePDU (pdu);
        }
    }
}
}
