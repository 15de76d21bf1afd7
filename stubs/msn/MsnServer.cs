// Stand-in for the MSN Messenger service (protocol MSNP9) that src/agent/msn and src/proxy/msn talk
// to: a dispatch server (the address clients are configured with; it refers them to the
// notification server), a notification server (sign-in, contact lists, presence, switchboard
// referrals) and a switchboard (chat sessions) on 127.0.0.1, relaying messages between the accounts
// it is given.
// The sign-in ticket is not checked (see PassportServer.cs); an account the server was not given is
// refused with 911. Privacy lists (AL, BL) are kept and listed but not enforced; everyone online
// can see and call everyone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MsnStandIn
{
	public class MsnServer
	{
		private static readonly string[] LISTS = { "FL", "AL", "BL", "RL" };
		private static readonly string STATUSES = " NLN BSY IDL BRB AWY PHN LUN HDN ";

		private class Account
		{
			public string email;
			public string status = "FLN";
			public Peer ns;
			public int listVersion;
			public Dictionary<string, List<string>> lists = new Dictionary<string, List<string>>();

			public bool visible() { return ns != null && status != "FLN" && status != "HDN"; }
		}

		private class Session
		{
			public int id;
			public Dictionary<string, Peer> members = new Dictionary<string, Peer>();
		}

		private readonly IPAddress m_addr;
		private TcpListener m_dispatchListener;
		private TcpListener m_nsListener;
		private TcpListener m_sbListener;
		private readonly object m_lock = new object();
		private readonly Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();
		// switchboard cookies handed out by XFR (cookie -> account) and RNG (cookie -> account, session)
		private readonly Dictionary<string, string> m_xfrCookies = new Dictionary<string, string>();
		private readonly Dictionary<string, KeyValuePair<string, Session>> m_rngCookies = new Dictionary<string, KeyValuePair<string, Session>>();
		private int m_nextSession = 1000;
		private readonly Random m_random = new Random();

		/// <summary>When set, every line read and written is printed here.</summary>
		public TextWriter Trace;

		public MsnServer(IPAddress addr, params string[] accounts)
		{
			m_addr = addr;
			foreach (string a in accounts)
			{
				Account acct = new Account();
				acct.email = a.ToLower();
				foreach (string l in LISTS)
					acct.lists[l] = new List<string>();
				m_accounts[acct.email] = acct;
			}
		}

		/// <summary>The dispatch server's port: the one clients are pointed at.</summary>
		public int Port { get { return ((IPEndPoint)m_dispatchListener.LocalEndpoint).Port; } }
		public int NsPort { get { return ((IPEndPoint)m_nsListener.LocalEndpoint).Port; } }
		public int SbPort { get { return ((IPEndPoint)m_sbListener.LocalEndpoint).Port; } }

		/// <summary>
		/// Starts the servers: the dispatch server on the given port (0 picks a free one), the
		/// notification server on a free port and the switchboard on sbPort (0: a free one).
		/// </summary>
		public MsnServer start(int port, int sbPort = 0)
		{
			m_dispatchListener = new TcpListener(m_addr, port);
			m_dispatchListener.Start();
			m_nsListener = new TcpListener(m_addr, 0);
			m_nsListener.Start();
			m_sbListener = new TcpListener(m_addr, sbPort);
			m_sbListener.Start();
			acceptLoop(m_dispatchListener, p => serveNotification(p, true));
			acceptLoop(m_nsListener, p => serveNotification(p, false));
			acceptLoop(m_sbListener, serveSwitchboard);
			return this;
		}

		public void stop()
		{
			m_dispatchListener.Stop();
			m_nsListener.Stop();
			m_sbListener.Stop();
			lock (m_lock)
			{
				foreach (Account a in m_accounts.Values)
					if (a.ns != null)
						a.ns.close();
			}
		}

		/// <summary>The server's view of an account's list (FL, AL, BL or RL).</summary>
		public string[] getList(string account, string list)
		{
			lock (m_lock)
				return m_accounts[account.ToLower()].lists[list].ToArray();
		}

		private void acceptLoop(TcpListener listener, Action<Peer> serve)
		{
			Thread t = new Thread(() => {
				try
				{
					while (true)
					{
						Peer p = new Peer(listener.AcceptTcpClient(), this);
						Thread c = new Thread(() => serve(p));
						c.IsBackground = true;
						c.Start();
					}
				}
				catch (Exception)
				{
					// listener stopped
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		private string cookie()
		{
			lock (m_random)
				return m_random.Next(100000000, int.MaxValue) + "." + m_random.Next(1000, 9999);
		}

		// ---- notification server ----

		/// <summary>The dispatch server speaks the same until it refers the client on at sign-in.</summary>
		private void serveNotification(Peer p, bool dispatch)
		{
			Account me = null;
			string signingIn = null;
			try
			{
				string line;
				while ((line = p.readLine()) != null)
				{
					string[] t = line.Split(' ');
					string tid = t.Length > 1 ? t[1] : "0";
					if (me == null && " SYN CHG XFR ADD REM ".Contains(" " + t[0] + " "))
					{
						p.send("302 " + tid);
						continue;
					}
					switch (t[0])
					{
					case "VER":
						p.send("VER " + tid + " MSNP9 CVR0");
						break;
					case "CVR":
						p.send("CVR " + tid + " 6.0.0602 6.0.0602 6.0.0602 http://" + m_addr + "/ http://" + m_addr + "/");
						break;
					case "USR":
						if (dispatch && t.Length > 4 && t[2] == "TWN" && t[3] == "I")
						{
							p.send("XFR " + tid + " NS " + m_addr + ":" + NsPort + " 0 " + m_addr + ":" + NsPort);
							return;
						}
						else if (t.Length > 4 && t[2] == "TWN" && t[3] == "I")
						{
							signingIn = t[4].ToLower();
							p.send("USR " + tid + " TWN S lc=1033,id=507,tw=40,fs=1,ru=http%3A%2F%2Fmessenger%2Emsn%2Ecom,ct="
								+ (DateTime.UtcNow - new DateTime(1970, 1, 1)).Ticks / TimeSpan.TicksPerSecond + ",kpp=1,kv=5,ver=2.1.0173.1,tpf=" + cookie());
						}
						else if (t.Length > 4 && t[2] == "TWN" && t[3] == "S" && signingIn != null && m_accounts.ContainsKey(signingIn))
						{
							me = signIn(signingIn, p);
							p.send("USR " + tid + " OK " + me.email + " " + me.email + " 1 0");
						}
						else
						{
							p.send("911 " + tid);
							return;
						}
						break;
					case "SYN":
						sync(me, p, tid, t.Length > 2 ? t[2] : "0");
						break;
					case "CHG":
						if (t.Length > 2 && STATUSES.Contains(" " + t[2] + " "))
							changeStatus(me, p, tid, t[2], string.Join(" ", t, 2, t.Length - 2));
						else
							p.send("201 " + tid);
						break;
					case "PNG":
						p.send("QNG 50");
						break;
					case "XFR":
						if (t.Length > 2 && t[2] == "SB")
						{
							string c = cookie();
							lock (m_lock)
								m_xfrCookies[c] = me.email;
							p.send("XFR " + tid + " SB " + m_addr + ":" + SbPort + " CKI " + c);
						}
						else
							p.send("201 " + tid);
						break;
					case "ADD":
					case "REM":
						if (t.Length > 3)
							changeList(me, p, t[0], tid, t[2], t[3].ToLower());
						else
							p.send("201 " + tid);
						break;
					case "QRY":
						p.readBytes(int.Parse(t[t.Length - 1]));
						p.send("QRY " + tid);
						break;
					case "OUT":
						return;
					default:
						p.send("200 " + tid);
						break;
					}
				}
			}
			catch (Exception)
			{
				// a broken line or a closed connection ends the session
			}
			finally
			{
				if (me != null)
					signOut(me, p);
				p.close();
			}
		}

		private Account signIn(string email, Peer p)
		{
			Peer old;
			Account me;
			lock (m_lock)
			{
				me = m_accounts[email];
				old = me.ns;
				me.ns = p;
				me.status = "FLN";
			}
			// The same account signed in elsewhere: the earlier session is ended.
			if (old != null)
			{
				old.send("OUT OTH");
				old.close();
			}
			return me;
		}

		private void signOut(Account me, Peer p)
		{
			lock (m_lock)
			{
				if (me.ns != p)
					return;
				bool wasVisible = me.visible();
				me.ns = null;
				me.status = "FLN";
				if (wasVisible)
					foreach (Account w in watchers(me))
						w.ns.send("FLN " + me.email);
			}
		}

		/// <summary>Online accounts that have me on their forward list.</summary>
		private List<Account> watchers(Account me)
		{
			List<Account> ret = new List<Account>();
			foreach (Account a in m_accounts.Values)
				if (a != me && a.ns != null && a.lists["FL"].Contains(me.email))
					ret.Add(a);
			return ret;
		}

		private void sync(Account me, Peer p, string tid, string version)
		{
			lock (m_lock)
			{
				if (version == me.listVersion.ToString())
				{
					p.send("SYN " + tid + " " + version);
					return;
				}
				List<string> contacts = new List<string>();
				foreach (string l in LISTS)
					foreach (string c in me.lists[l])
						if (!contacts.Contains(c))
							contacts.Add(c);
				p.send("SYN " + tid + " " + me.listVersion + " " + contacts.Count + " 1");
				p.send("GTC A");
				p.send("BLP AL");
				p.send("LSG 0 Other%20Contacts 0");
				foreach (string c in contacts)
				{
					int mask = 0;
					for (int i = 0; i < LISTS.Length; i++)
						if (me.lists[LISTS[i]].Contains(c))
							mask |= 1 << i;
					p.send("LST " + c + " " + c + " " + mask + ((mask & 1) != 0 ? " 0" : ""));
				}
			}
		}

		private void changeStatus(Account me, Peer p, string tid, string status, string args)
		{
			lock (m_lock)
			{
				bool first = me.status == "FLN";
				bool wasVisible = me.visible();
				me.status = status;
				p.send("CHG " + tid + " " + args);
				// The first status after sign-in brings the presence of the contacts.
				if (first)
					foreach (string c in me.lists["FL"])
						if (m_accounts.ContainsKey(c) && m_accounts[c].visible())
							p.send("ILN " + tid + " " + m_accounts[c].status + " " + c + " " + c);
				foreach (Account w in watchers(me))
				{
					if (me.visible())
						w.ns.send("NLN " + status + " " + me.email + " " + me.email);
					else if (wasVisible)
						w.ns.send("FLN " + me.email);
				}
			}
		}

		private void changeList(Account me, Peer p, string cmd, string tid, string list, string email)
		{
			lock (m_lock)
			{
				if (list != "FL" && list != "AL" && list != "BL")
				{
					p.send("201 " + tid);
					return;
				}
				if (!m_accounts.ContainsKey(email))
				{
					p.send("205 " + tid);
					return;
				}
				Account other = m_accounts[email];
				bool add = cmd == "ADD";
				if (me.lists[list].Contains(email) == add)
				{
					p.send((add ? "215 " : "216 ") + tid);
					return;
				}
				if (add)
					me.lists[list].Add(email);
				else
					me.lists[list].Remove(email);
				me.listVersion++;
				p.send(cmd + " " + tid + " " + list + " " + me.listVersion + " " + email + (add ? " " + email : "") + (add && list == "FL" ? " 0" : ""));
				if (list != "FL")
					return;

				// The other account's reverse list follows my forward list.
				if (add)
					other.lists["RL"].Add(me.email);
				else
					other.lists["RL"].Remove(me.email);
				other.listVersion++;
				if (other.ns != null)
					other.ns.send(cmd + " 0 RL " + other.listVersion + " " + me.email + (add ? " " + me.email : ""));
				if (add && other.visible())
					p.send("ILN " + tid + " " + other.status + " " + email + " " + email);
			}
		}

		// ---- switchboard ----

		private void serveSwitchboard(Peer p)
		{
			string me = null;
			Session s = null;
			try
			{
				string line;
				while ((line = p.readLine()) != null)
				{
					string[] t = line.Split(' ');
					string tid = t.Length > 1 ? t[1] : "0";
					if (s == null && t[0] != "USR" && t[0] != "ANS")
					{
						p.send("911 " + tid);
						return;
					}
					switch (t[0])
					{
					case "USR":
						lock (m_lock)
						{
							string who;
							if (s != null || t.Length < 4 || !m_xfrCookies.TryGetValue(t[3], out who) || who != t[2].ToLower())
							{
								p.send("911 " + tid);
								return;
							}
							m_xfrCookies.Remove(t[3]);
							me = who;
							s = new Session();
							s.id = m_nextSession++;
							s.members[me] = p;
							p.send("USR " + tid + " OK " + me + " " + me);
						}
						break;
					case "ANS":
						lock (m_lock)
						{
							KeyValuePair<string, Session> inv;
							if (s != null || t.Length < 5 || !m_rngCookies.TryGetValue(t[3], out inv)
								|| inv.Key != t[2].ToLower() || inv.Value.id.ToString() != t[4])
							{
								p.send("911 " + tid);
								return;
							}
							m_rngCookies.Remove(t[3]);
							me = inv.Key;
							s = inv.Value;
							int i = 1;
							foreach (string m in s.members.Keys)
								p.send("IRO " + tid + " " + i++ + " " + s.members.Count + " " + m + " " + m);
							foreach (Peer o in s.members.Values)
								o.send("JOI " + me + " " + me);
							s.members[me] = p;
							p.send("ANS " + tid + " OK");
						}
						break;
					case "CAL":
						lock (m_lock)
						{
							string email = t.Length > 2 ? t[2].ToLower() : "";
							if (s.members.ContainsKey(email))
								p.send("215 " + tid);
							else if (!m_accounts.ContainsKey(email) || !m_accounts[email].visible())
								p.send("217 " + tid);
							else
							{
								string c = cookie();
								m_rngCookies[c] = new KeyValuePair<string, Session>(email, s);
								p.send("CAL " + tid + " RINGING " + s.id);
								m_accounts[email].ns.send("RNG " + s.id + " " + m_addr + ":" + SbPort + " CKI " + c + " " + me + " " + me);
							}
						}
						break;
					case "MSG":
						byte[] payload = p.readBytes(int.Parse(t[t.Length - 1]));
						int delivered = 0;
						lock (m_lock)
						{
							foreach (KeyValuePair<string, Peer> m in s.members)
								if (m.Key != me)
								{
									m.Value.send("MSG " + me + " " + me + " " + payload.Length, payload);
									delivered++;
								}
						}
						string ack = t.Length > 3 ? t[2] : "U";
						if (delivered > 0 && (ack == "A" || ack == "D"))
							p.send("ACK " + tid);
						else if (delivered == 0 && ack != "U")
							p.send("NAK " + tid);
						break;
					case "OUT":
						return;
					default:
						p.send("200 " + tid);
						break;
					}
				}
			}
			catch (Exception)
			{
				// a broken line or a closed connection ends the session
			}
			finally
			{
				if (s != null)
					lock (m_lock)
					{
						s.members.Remove(me);
						foreach (Peer o in s.members.Values)
							o.send("BYE " + me);
					}
				p.close();
			}
		}

		/// <summary>One client connection: lines end with CRLF, MSG and QRY bodies are counted bytes.</summary>
		private class Peer
		{
			private readonly TcpClient m_client;
			private readonly Stream m_in;
			private readonly MsnServer m_server;
			private readonly string m_name;

			public Peer(TcpClient client, MsnServer server)
			{
				m_client = client;
				m_in = new BufferedStream(client.GetStream());
				m_server = server;
				m_name = client.Client.RemoteEndPoint.ToString();
			}

			public string readLine()
			{
				StringBuilder b = new StringBuilder();
				int c;
				try
				{
					while ((c = m_in.ReadByte()) != -1 && c != '\n')
						if (c != '\r')
							b.Append((char)c);
				}
				catch (Exception)
				{
					return null;
				}
				if (c == -1)
					return null;
				trace("<", b.ToString());
				return b.ToString();
			}

			public byte[] readBytes(int n)
			{
				byte[] ret = new byte[n];
				for (int off = 0; off < n; )
				{
					int r = m_in.Read(ret, off, n - off);
					if (r <= 0)
						throw new IOException("connection closed");
					off += r;
				}
				return ret;
			}

			/// <summary>Writes a line (and a body) in one piece; a closed peer is ignored.</summary>
			public void send(string line, byte[] payload = null)
			{
				trace(">", line);
				byte[] head = Encoding.UTF8.GetBytes(line + "\r\n");
				byte[] all = new byte[head.Length + (payload == null ? 0 : payload.Length)];
				head.CopyTo(all, 0);
				if (payload != null)
					payload.CopyTo(all, head.Length);
				try
				{
					lock (this)
						m_client.GetStream().Write(all, 0, all.Length);
				}
				catch (Exception)
				{
				}
			}

			public void close()
			{
				try { m_client.Close(); } catch (Exception) { }
			}

			private void trace(string dir, string line)
			{
				TextWriter w = m_server.Trace;
				if (w != null)
					lock (w)
						w.WriteLine(m_name + " " + dir + " " + line);
			}
		}
	}
}
