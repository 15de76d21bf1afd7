/*
 * Relays bytes between two Connections, either copying them unchanged or passing them through a
 * PacketFactory that parses protocol units. The factory can rewrite those units, queue extra ones,
 * or have output sent back to the side it came from. start checks the remote address and then runs
 * one of three drivers: a blocking polling loop, self-re-arming async reads, or (when the flow
 * manager is enabled) external processflow calls paced by resumeProcessing. Every driver funnels
 * into process(node, ar, pauseTime), which updates the last-read time and stale counter. close can
 * run repeatedly: it releases both sides, fires the close callback once and disposes the factory.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using dorsalin.log;
using dorsalin.framework;
using dorsalin.util;
using dorsalin.net;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.core
{
    public class ProxyFlow : LookupCapability, Startable, Stopable
    {
        /// <summary>
        /// The side whose isClient flag is true; the parser uses this flag to tell client lines
        /// from server replies.
        /// </summary>
        protected Connection incoming;
        protected Connection outgoing;
        protected PacketFactory pktFactory;
        /// <summary>
        /// Notified once from close; it is cleared afterwards so a later close does not notify
        /// again.
        /// </summary>
        protected ProxyCloseCallback closeCallback;
        /// <summary>
        /// Passed unchanged to every createProtocolPacket call, so the factory can keep per-flow
        /// data in it across reads.
        /// </summary>
        protected Ref flowArg = new Ref();
        /// <summary>
        /// Reset to true before each parse; a factory that sets it to false makes the output go
        /// back to the connection it was read from instead of the other side.
        /// </summary>
        protected BoolRef forwardPDU = new BoolRef(true);

        private const int PAUSE_TIME = 25;
        /// <summary>
        /// Chooses between the polling loop (true) and async reads (false) in start, and whether
        /// both connections are registered with the flow manager.
        /// </summary>
        private bool blocking;
        private bool serverGreetingOnConnect;
        /// <summary>
        /// Monitor-mode rounds in process(bool) wait on this object until resumeProcessing pulses
        /// it.
        /// </summary>
        private object m_processingLock = new Object();


        public ProxyFlow(Socket sockIncoming, Socket sockOutgoing,
                         PacketFactory pktFactory, ProxyCloseCallback closeCallback,
                         bool blocking, bool serverGreetingOnConnect)
        {
            try
            {
                incoming = new Connection(sockIncoming, "incoming", true);
                outgoing = new Connection(sockOutgoing, "outgoing", false);
                this.pktFactory = pktFactory;
                this.closeCallback = closeCallback;
                this.blocking = blocking;
                this.serverGreetingOnConnect = serverGreetingOnConnect;
            }
            catch (Exception e)
            {
                // A failure here leaves incoming possibly opened; close releases whatever was
                // assigned.
                log().warn("processing failed: " + e.Message);
                close();
            }
        }

        public ProxyFlow(Socket sockIncoming, Connection outgoing,
                         PacketFactory pktFactory, ProxyCloseCallback closeCallback,
                         bool blocking, bool serverGreetingOnConnect)
        {
            try
            {
                incoming = new Connection(sockIncoming, "incoming", true);
                this.outgoing = outgoing;
                this.pktFactory = pktFactory;
                this.closeCallback = closeCallback;
                this.blocking = blocking;
                this.serverGreetingOnConnect = serverGreetingOnConnect;
            }
            catch (Exception e)
            {
                log().warn("processing failed: " + e.Message);
                close();
            }
        }

        public ProxyFlow(Connection incoming, Connection outgoing,
                         PacketFactory pktFactory, ProxyCloseCallback closeCallback,
                         bool blocking, bool serverGreetingOnConnect)
        {
            try
            {
                this.incoming = incoming;
                this.outgoing = outgoing;
                this.pktFactory = pktFactory;
                this.closeCallback = closeCallback;
                this.blocking = blocking;
                this.serverGreetingOnConnect = serverGreetingOnConnect;
            }
            catch (Exception e)
            {
                log().warn("processing failed: " + e.Message);
                close();
            }
        }

        public void start()
        {
            try
            {
                string remoteAddr = incoming.getRemoteAddress();
                // A refused address closes both sockets before any byte is relayed.
                if (cArchive().isRemoteConnectAllowed(remoteAddr) == false)
                {
                    log().error("remote connection not allowed: " + remoteAddr);
                    close();
                    return;
                }

                // used by some proxies
                if (pktFactory != null)
                    pktFactory.setRemoteAddr(remoteAddr);

                if (blocking)
                {
                    // update sockets
                    cFlowMgr().add(this, incoming);
                    // Registration happens only for blocking flows, which close later removes
                    // again.
                    cFlowMgr().add(this, outgoing);
                }

                // continue if not in monitor mode
                if (cFlowMgr().isEnabled())
                    return;

                if (blocking)
                    process(serverGreetingOnConnect);
                else
                {
                    incoming.beginRead(new AsyncCallback(readComplete));
                    outgoing.beginRead(new AsyncCallback(readComplete));
                }
            }
            catch (Exception e)
            {
                log().warn("processing failed: " + e.Message);
                close();
            }
        }

        public void stop()
        {
            close();
        }

        public void setServerGreetingOnConnect(bool b)
        {
            serverGreetingOnConnect = b;
        }

        public bool isServerGreetingOnConnect()
        {
            return serverGreetingOnConnect;
        }

        public void close()
        {
            // After the first close both fields are null, so repeated calls from the loop,
            // callbacks and stop return here.
            if (incoming == null && outgoing == null)
                return;

            cFlowMgr().remove(incoming);
            cFlowMgr().remove(outgoing);

            if (incoming != null)
                incoming.close();
            if (outgoing != null)
                outgoing.close();

            incoming = outgoing = null;

            if (closeCallback != null)
            {
                // Callback failures are swallowed so the factory is still disposed.
                try { closeCallback.proxyFlowDone(); }
                catch (Exception) { }
                closeCallback = null;
            }

            if (pktFactory != null)
            {
                try { pktFactory.dispose(); }
                catch (Exception) { }
                pktFactory = null;
            }
        }

        public bool isClosed()
        {
            // One side gone counts as the whole flow closed, which also stops the other side's
            // async read.
            return isClosed(incoming) || isClosed(outgoing);
        }

        private bool isClosed(Connection node)
        {
            return node == null || node.isClosed();
        }

        private void readComplete(IAsyncResult ar)
        {
            // The cast requires the async state of each read to be the Connection that issued it;
            // only that connection is re-armed.
            Connection node = (Connection)ar.AsyncState;
            if (process(node, ar, -1))
            {
                node.beginRead(new AsyncCallback(readComplete));
                return;
            }
            close();
        }

        public void resumeProcessing()
        {
            lock (m_processingLock)
            {
                Monitor.PulseAll(m_processingLock);
            }
        }

        /// <summary>
        /// Runs exactly one read per side, in the same order process(bool) uses; any false result
        /// or exception closes the flow.
        /// </summary>
        public void processflow()
        {
            try
            {
                // here in talkflow both stream should be monitored
                // irrespective of which read call
                if (serverGreetingOnConnect)
                {
                    if (process(outgoing, null, -1) == false)
                    {
                        close();
                        return;
                    }
                    if (process(incoming, null, -1) == false)
                    {
                        close();
                        return;
                    }
                }
                else
                {
                    if (process(incoming, null, -1) == false)
                    {
                        close();
                        return;
                    }
                    if (process(outgoing, null, -1) == false)
                    {
                        close();
                        return;
                    }
                }
            }
            catch (Exception)
            {
                close();
            }
        }

        private static int s_processing = 0;

        /// <summary>
        /// Loops until a side closes or the parser asks to stop; the finally block closes the flow
        /// on every exit, including exceptions that then reach start's catch. The monitor flag is
        /// read once, so switching the flow manager later does not change how rounds are paced:
        /// monitor rounds wait for resumeProcessing, others sleep 100 ms.
        /// </summary>
        private void process(bool serverGreetingOnConnect)
        {
            try
            {
                bool monitor = cFlowMgr().isEnabled();
                while (true)
                {
                    s_processing++;
                    
                    // serverGreetingOnConnect = false for clients like aim
                    // serverGreetingOnConnect = true for clients like msn, ftp, email (smtp)
                    // however can use serverGreetingOnConnect = true for aim for
                    // monitoring
                    if (serverGreetingOnConnect)
                    {
                        // incoming = aim server
                        // outgoing = aim client
                        if (process(outgoing, null, -1) == false)
                            break;
                        if (process(incoming, null, -1) == false)
                            break;
                    }
                    else
                    {
                        // incoming = aim client
                        // outgoing = server (example)
                        if (process(incoming, null, -1) == false)
                            break;
                        if (process(outgoing, null, -1) == false)
                            break;
                    }

                    if (monitor)
                    {
                        lock (m_processingLock)
                        {
                            Monitor.Wait(m_processingLock);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }

            }
            finally
            {
                // closes appropriate sockets if need
                close();
            }
        }
        /// <summary>
        /// Returns whether the flow should stay open after handling one read from node. Synchronous
        /// reads use -1 for closed and 0 for no data yet. An async read of 0 bytes means the peer
        /// finished.
        /// </summary>
        protected virtual bool process(Connection node, IAsyncResult ar, int pauseTime)
        {
            if (node.isClosed())
                return false;

            int bytesRead = -1;
            if (ar == null)
            {
                bytesRead = node.read(pauseTime);
                if (bytesRead == -1) // connection closed
                    return false;
                if (bytesRead == 0) // nothing to read yet
                    return !isCloseTimeout();

            }
            else
            {
                // The other side may have closed between issuing this read and its completion.
                if (isClosed()) // connection closed from another node
                    return false;
                bytesRead = node.asynchBytesRead(ar);
                if (bytesRead == 0)
                    return false;
            }

            // Any successful read marks the flow active for both isCloseTimeout and the stale
            // check.
            m_lastReadTimeMillis = cTimeOffset().currTimeMillis();
            m_staleCounter = STALE_RESET_VALUE;

            Connection dest;
            if (pktFactory == null)
            {
                // Without a factory the bytes just read are copied to the opposite side unchanged.
                dest = node == incoming ? outgoing : incoming;
                dest.write(Buffer.wrap(node.buffer, 0, bytesRead));
                return true;
            }

            Buffer output = Buffer.allocate().setAutoIncrEnabled(true).setMaxSize(0);
            if (isDebugEnabled())
                this.log().debug(node.description
                    + " Received " + bytesRead + " bytes");
            // bufferOffset holds the count of earlier bytes left at the start of node.buffer by an
            // incomplete packet, so these are parsed together with the new ones.
            bool keepFlowOpen = processBuffer(node,
                    bytesRead + node.bufferOffset,
                    output);

            dest = node == incoming ? outgoing : incoming;
            output = output.flip();
            if (isDebugEnabled())
                this.log().debug("write " + dest.description
                    + ", " + output.remaining());
            // forwardPDU here holds the value from the last parse in processBuffer's recursion,
            // and it decides the target for the whole batch.
            if (forwardPDU.get())
                dest.write(output);
            else
                node.write(output);
            // Called after the main output is written, so the factory can act once the rewritten
            // data is on its way.
            pktFactory.postWritePDU();
            output.done();

            while (pktFactory.hasPendingPackets())
            {
                // Each queued packet is serialised into its own buffer, and the factory may reset
                // forwardPDU for each one.
                PDU pdu = pktFactory.getPendingPacket(forwardPDU);
                output = Buffer.allocate().setAutoIncrEnabled(true).setMaxSize(0);
                pdu.write(output);
                output = output.flip();
                if (forwardPDU.get())
                    dest.write(output);
                else
                    node.write(output);
                output.done();
            }


            return keepFlowOpen;
        }

        /// <summary>
        /// Parses packets from node.buffer[0..bytesRead) into output, recursing on leftovers.
        /// Example: 100 bytes where the factory consumes 60 gives one packet; the other 40 are
        /// moved to the buffer start and parsed again. If those 40 are incomplete, underflow stores
        /// bufferOffset = 40 and returns true, keeping the earlier packet in output.
        /// </summary>
        private bool processBuffer(Connection node, int bytesRead, Buffer output)
        {
            // process all packets
            if (isDebugEnabled())
                this.log().debug("processBuffer " + node.description
                    + ", " + bytesRead + ", " + output.position());

            Buffer input = Buffer.wrap(node.buffer, 0, bytesRead);
            PDU pdu = null;
            try
            {
                forwardPDU.set(true);
                pdu = pktFactory.createProtocolPacket(input,
                                node.isClient(),
                                flowArg,
                                forwardPDU);
            }
            catch (BufferUnderflowException)
            {
                // not enough data available. wait for more data to be loaded.
                if (isDebugEnabled())
                    this.log().debug(node.description
                        + " Received " + bytesRead
                        + ". Not enough data");
                // Incomplete data stays at the buffer start; the next read is counted on top of
                // these bytes.
                node.bufferOffset = bytesRead;
                if (pktFactory.isAutoIncrReadBuffer())
                    node.incrBuffer();
                return true;
            }
            // A complete parse means nothing is held back for the next read.
            node.bufferOffset = 0;
            int consumed = input.position();
            if (pdu == null)
            {
                // just forward the packet
                output.put(input.getBytes(0, consumed));
            }
            else
                // if pdu = null, then the body has not been consumed
                // forward pdu
                pdu.write(output);

            // Once the factory reports it is done, any leftover bytes are dropped, and false is
            // returned so the flow closes.
            int unconsumed = pktFactory.isProcessingDone() ? 0 : input.remaining();

            // still data left to be processed
            if (unconsumed > 0)
            {
                byte[] b = input.getBytes(unconsumed);
                // Moves the unparsed tail to index 0, since each recursion wraps the buffer from
                // offset 0.
                Array.Copy(b, 0, node.buffer, 0, unconsumed);
                return processBuffer(node, unconsumed, output);
            }
            if (pktFactory.isProcessingDone())
                return false;
            return true;
        }

        public override bool isDebugEnabled()
        {
            // All debug logging in this class is switched off by this override.
            return false;
        }

        // timeout
        private int m_closeTimeMSec = Constants.NOREADCLOSE_MSEC;

        /// <summary>
        /// Returns this so it can be chained after construction; zero or less disables the no-read
        /// timeout.
        /// </summary>
        public ProxyFlow setCloseTimeMSec(int msec)
        {
            this.m_closeTimeMSec = msec;
            return this;
        }

        protected long m_lastReadTimeMillis = -1;

        /// <summary>
        /// Example: with a 30000 ms limit and a last read 40000 ms ago, diff is 40000 &gt; 30000,
        /// so the flow times out. Before the first read the time is -1 and it never times out.
        /// </summary>
        protected bool isCloseTimeout()
        {
            if (m_closeTimeMSec <= 0)
                return false;

            if (m_lastReadTimeMillis <= 0)
                return false;

            int diff = (int)(cTimeOffset().currTimeMillis() - m_lastReadTimeMillis);
            return diff > m_closeTimeMSec;
        }

        // stale check

        private const int STALE_RESET_VALUE = 3;
        /// <summary>
        /// Reset to 3 on every read; each closeIfStale call without a read lowers it.
        /// </summary>
        private int m_staleCounter = STALE_RESET_VALUE;

        /// <summary>
        /// Starting from 3, the calls see 3, 2, 1 and 0 and return false, then the counter is -1
        /// and the fifth call closes the flow.
        /// </summary>
        public bool closeIfStale()
        {
            if (isStale())
            {
                close();
                return true;
            }
            return false;
        }

        private bool isStale()
        {
            if (m_staleCounter >= 0)
            {
                m_staleCounter--;
                return false;
            }

            return true;
        }
    }
}
