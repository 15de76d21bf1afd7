/*
 * Accepts TCP connections. configure reads the port, queue, secure and enabled settings, and start
 * binds a socket on all interfaces and launches a thread that runs run. run accepts connections
 * and passes each to handleConnection, either on a new thread per connection or inline. In
 * single-accept mode the listener serves one connection and then stops, and closeIfStale, polled
 * from background processing, shuts down such a listener while it stays idle. m_end is the shared
 * stop flag read by the accept loop, and stop(true) connects to the listener's own port to wake a
 * blocked Accept.
 */
using dorsalin.framework;
using dorsalin.log;
using dorsalin.proxy;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using dorsalin.util;

namespace dorsalin.net
{
    public abstract class AbstractListener : LookupCapability, Listener, Startable, Stopable, ConnectionHandler, Configurable, dorsalin.util.Runnable
    {
        /// <summary>
        /// Initial and reset value of m_staleOnZero: the number of idle polls a single-accept
        /// listener survives.
        /// </summary>
        public const int STALE_ON_ZERO_INIT = 1;

        protected Socket m_server = null;
        protected Thread m_listenerThread = null;
        /// <summary>
        /// Shared by all listeners; counts stale shutdowns for the periodic warning.
        /// </summary>
        private static int s_staleCounter = 0;
        /// <summary>
        /// A value of 0 lets the system pick a free port, and start replaces it with the port
        /// actually bound.
        /// </summary>
        protected int m_port = 0;
        protected int m_queue = 50;
        private bool m_end = false;
        private bool m_secure = false;
        protected bool m_singleAccept = false;
        protected int m_staleOnZero = STALE_ON_ZERO_INIT;
        private bool m_enabled = true;
        /// <summary>
        /// Once this is non-zero, closeIfStale no longer stops a single-accept listener.
        /// </summary>
        private int m_connAcceptedCounter = 0;

        protected AbstractListener()
        {
        }

        public abstract void handleConnection(Socket socket);

        /// <summary>
        /// port and queue are optional and keep their defaults when absent; secure and enabled are
        /// read unconditionally.
        /// </summary>
        public virtual void configure(Configuration conf)
        {
            Configuration portConf = conf.getChild("port", false);
            if (portConf != null)
            {
                m_port = portConf.getValue().getInt();
            }
            Configuration queueConf = conf.getChild("queue", false);
            if (queueConf != null)
            {
                m_queue = queueConf.getValue().getInt();
            }
            m_secure = conf.getChild("secure").getValue().getBoolean();
            m_enabled = conf.getChild("enabled").getValue().getBoolean();
        }

        /// <summary>
        /// Registers with background processing so closeIfStale gets polled, then listens with a
        /// backlog of one. run stops the listener after its first accepted connection.
        /// </summary>
        public void startForOneConnection()
        {
            m_singleAccept = true;
            // every 30 seconds, if no one is connected
            // we'll stop the server.
            cBackground().addListener(this);
            start();
        }

        protected bool isSingleConnAccept()
        {
            return m_singleAccept;
        }

        /// <summary>
        /// Returns true once the listener never bound, or has stopped and is now closed.
        /// Multi-accept listeners, and single-accept ones that have already accepted a connection,
        /// return false. Otherwise each poll decrements m_staleOnZero, so with the initial value of
        /// 1 the first idle poll stops the listener, and every 25th stale stop across all listeners
        /// logs a warning.
        /// </summary>
        public virtual bool closeIfStale()
        {
            // this is hack for running it with
            // the background processing.
            // basically, the background processing calls
            // every 30 seconds, and closes the 

            if (m_server == null)
            {
                return true;
            }
            if (m_end && m_server != null)
            {
                closeListener();
                return true;
            }
            if (!m_singleAccept)
            {
                return false;
            }
            if (m_connAcceptedCounter > 0)
            {
                return false;
            }
            m_staleOnZero--;
            if (m_staleOnZero <= 0)
            {
                this.stop(true);
                s_staleCounter++;
                if ((s_staleCounter % 25) == 0)
                {
                    log().warn("Stale listeners: " + s_staleCounter);
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing once m_server is null. Close errors are ignored, and m_end is set so that
        /// run exits.
        /// </summary>
        private void closeListener()
        {
            if (m_server != null)
            {
                if (this.isInfoEnabled())
                {
                    this.log().info("Closing server : " + m_port);
                }
                try
                {
                    m_server.Close();
                }
                catch (Exception)
                {
                }
                m_server = null;
                m_end = true;
            }
        }

        /// <summary>
        /// Does nothing when disabled. A bind or listen failure is logged, the socket is closed and
        /// m_end is set, so no accept thread is started.
        /// </summary>
        public virtual void start()
        {
            if (m_enabled == false)
            {
                return;
            }
            try
            {
                if ((this.m_secure))
                {
                    // secure support is disabled for now.
                    m_end = true;
                }
                IPEndPoint ip = new IPEndPoint(IPAddress.Any, m_port);
                m_server = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                m_server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(false, 0));
                // Address reuse lets the port be bound again while earlier connections on it are
                // still closing.
                m_server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                m_server.Bind(ip);
                m_server.Listen(this.m_singleAccept ? 1 : 50);

            }
            catch (Exception e)
            {
                log().error(e.ToString(), e);
                closeListener();
                m_end = true;
            }
            if (m_end)
            {
                return;
            }
            // Reads back the port actually bound, which matters when m_port was 0.
            m_port = ((IPEndPoint)m_server.LocalEndPoint).Port;
            if (this.isInfoEnabled())
            {
                this.log().info("listen started port=" + m_port);
            }
            m_listenerThread = dorsalin.util.Helper.startThread("listener-" + m_port, this);
        }

        /// <summary>
        /// Accept blocks, so the loop ends only after m_end is set and Accept returns or throws.
        /// That happens when the socket is closed, or through the self-connection made by
        /// stop(true). Errors from Accept or inline handling are logged at info, and the loop goes
        /// on unless it has been stopped.
        /// </summary>
        public void run()
        {
            while (!m_end)
            {
                try
                {
                    Socket conn = null;
                    conn = m_server.Accept();
                    // we were killed...
                    if (m_end)
                    {
                        dorsalin.util.Helper.close(conn);
                        break;
                    }
                    // Any accepted connection restarts the idle countdown and marks the listener
                    // as used.
                    m_staleOnZero = STALE_ON_ZERO_INIT;
                    m_connAcceptedCounter++;
                    string valIp = ((IPEndPoint)conn.RemoteEndPoint).Address.ToString();
                    conn.Blocking = true;
                    // When locked to the local IP, connections from addresses other than loopback
                    // or the machine's registered address are closed without being handled.
                    if (isLockedToLocalIP()
                            && !valIp.Equals("127.0.0.1")
                            && !valIp.Equals(ComponentRegistry.getLocalIPAddress()))
                    {
                        log().warn("Connection is only allowed from local machine: " + valIp);
                        conn.Close();
                        continue;
                    }
                    if (this.m_secure == false)
                    {
                        if (isBlockingConnection())
                        {
                            conn.Blocking = true;
                            // A 200 ms receive timeout makes reads on the connection fail instead
                            // of waiting indefinitely.
                            conn.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 200);
                        }

                        // Lingering for 10 seconds lets Close try to send pending data before the
                        // socket is released.
                        conn.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, 10));
                    }
                    // Multi-accept listeners with blocking connections serve each client on its
                    // own thread, named client ip:port->listen port. In every other case
                    // handleConnection runs on the accept thread, so the next Accept waits until
                    // it returns.
                    if (isBlockingConnection() && (this.m_singleAccept == false))
                    {
                        string tname = valIp + ":" + ((IPEndPoint)conn.RemoteEndPoint).Port + "->" + m_port;
                        dorsalin.util.Helper.startThread(tname, new RunnableConnectionHandler(conn, this));
                    }
                    else
                    {
                        this.handleConnection(conn);
                    }
                }
                catch (Exception e)
                {
                    this.log().info("accept failed " + e.Message);
                }
                // if we've only wanted to accept 1 connection, we
                // accepted it, so we can safely stop this listener.
                if (m_singleAccept)
                {
                    this.stop();
                }
            }
        }

        public void stop()
        {
            stop(false);
        }

        /// <summary>
        /// The m_end check makes every call after the first a no-op. A single-accept listener keeps
        /// its server socket open here, and closeIfStale later closes it when it sees m_end set.
        /// </summary>
        private void stop(bool stale)
        {
            if (m_end)
            {
                return;
            }
            m_end = true;
            if (stale)
            {
                try
                {
                    // if we are in stale mode, we'll make a connection
                    // to ourself, and that should clear up the blocking
                    // incoming accept.
                    // but then, the system waits for the connection, 
                    // which would fail, and the exception is swallowed here,
                    // and the main thread should exit this runnable
                    // and as an end condition, the thing dies.
                    Socket temp = dorsalin.util.Helper.newSocket("127.0.0.1", m_port, this, true);
                    if (temp != null)
                    {
                        dorsalin.util.Helper.close(temp);
                    }
                }
                catch (Exception)
                {
                }
            }
            if (!m_singleAccept)
            {
                // don't close if it is single accept
                closeListener();
                try
                {
                    m_server.Close();
                }
                catch (Exception)
                {
                }
                m_server = null;
            }
            m_listenerThread = null;
        }

        /// <summary>
        /// Returns the configured port until start binds, and the bound port after that.
        /// </summary>
        public int getLocalPort()
        {
            return m_port;
        }

        /// <summary>
        /// Subclasses override this to choose between per-connection threads and inline handling,
        /// and whether the receive timeout is applied in run.
        /// </summary>
        public virtual bool isBlockingConnection()
        {
            return true;
        }

        public virtual bool isLockedToLocalIP()
        {
            return false;
        }

        public Boolean isEnabled()
        {
            return m_enabled;
        }
    }
}
