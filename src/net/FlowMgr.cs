using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using dorsalin.framework;
using dorsalin.log;
using dorsalin.proxy;
using dorsalin.proxy.core;
using dorsalin.util;

namespace dorsalin.net
{
	public class FlowMgr : LookupCapability, Startable, Stopable, Configurable, Runnable
	{
		protected System.Threading.Thread m_thread;
		private volatile bool m_running;

		public virtual void start()
		{
			if (!m_enabled)
			{
				return;
			}

			m_running = true;
			m_thread = Helper.startThread("flowmgr", this);
		}

		public virtual void stop()
		{
			if (m_thread != null)
			{
				m_running = false;
				m_thread = null;
			}
		}
		
		public virtual void configure(Configuration conf)
		{
			m_enabled = conf.getChild("enabled").getValue().getBoolean();
		}

		public bool isEnabled()
		{
			return m_enabled;
		}

		public void remove(Connection conn)
		{
			if (conn == null)
			{
				return;
			}
			remove(conn.sockdesc);
		}

		public void remove(string sockdesc)
		{
			if (!m_enabled)
			{
				return;
			}

			lock(m_changed)
			{
				m_changed.set(true);
			}
			m_map.Remove(sockdesc);

			log().info("remove: " + sockdesc);
		}

		public void add(ProxyFlow flow, Connection conn)
		{
			if (!m_enabled)
			{
				return;
			}

			lock(m_changed)
			{
				m_changed.set(true);
			}
			string key = conn.sockdesc;
			FlowMgrEntry entry = (FlowMgrEntry) m_map[key];
			if (entry != null)
			{
				entry.flow.close();
			}
			entry = new FlowMgrEntry(flow, conn.socket);
			m_map[key] = entry;

			log().info("add: " + key);
		}

        public void run()
        {
            ArrayList socklist = new ArrayList();

            while (m_running)
            {
                try
                {
                    long pollStartTime = cTimeOffset().currTimeMillis();

                    lock (m_changed)
                    {
                        if (m_changed.get())
                        {
                            socklist.Clear();
                            
                            foreach (FlowMgrEntry e in m_map.Values)
                            {
                                socklist.Add(e.socket);
                            }
                        }
                        m_changed.set(false);
                    }
           
                    ArrayList readlist = new ArrayList(socklist);

                    if (readlist.Count > 0)
                    {
                        Socket.Select(readlist, null, null, 1000); // 1 sec
                    }

                    int len = readlist.Count;

                    for (int i = 0; i < len; ++i)
                    {
                        Socket sock = (Socket) readlist[i];
                        try
                        {
							string key = ((IPEndPoint) sock.RemoteEndPoint).Address.ToString() + ":" + ((IPEndPoint) sock.RemoteEndPoint).Port;
							FlowMgrEntry entry = (FlowMgrEntry) m_map[key];

                            if (entry != null)
                            {
                                entry.flow.processflow();
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    int pollFinTime = (int)(cTimeOffset().currTimeMillis() - pollStartTime);

                    if (pollFinTime < 40) // 40 is rather arbitrary
                    {
                        try
                        {
                            System.Threading.Thread.Sleep(50 - pollFinTime); // yield for 50ms minus the elapsed time so far
                        }
                        catch (System.Exception)
                        {
                            break;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    log().error("flow mgr failed", e);
                }
            }
        }

		public bool closeIfStale()
		{
			if (!m_enabled)
			{
				return true;
			}

			string[] keyArray = new string[m_map.Count];
			m_map.Keys.CopyTo(keyArray, 0);
			
			try
			{
				for (int i = 0; i < keyArray.Length; i++)
				{
					string key = (string) keyArray[i];
					FlowMgrEntry entry = (FlowMgrEntry) m_map[key];
					if (entry != null && entry.flow != null)
					{
						entry.flow.closeIfStale();
					}
				}
			}
			catch (System.Exception e)
			{
				log().error("close if stale failed: " + e.Message);
			}

			return true;
		}

		private Hashtable m_map = System.Collections.Hashtable.Synchronized(new Hashtable());
		private BoolRef m_changed = new BoolRef();

        public class FlowMgrEntry
        {
            public dorsalin.proxy.core.ProxyFlow flow;
            public Socket socket;
            
            public FlowMgrEntry(dorsalin.proxy.core.ProxyFlow flow, Socket socket)
            {
                this.flow = flow;
                this.socket = socket;
            }
        };

        private bool m_enabled;
	}
}
