// Stand-in for the Yahoo Messenger chat server that proxy-yim relays to (the real service is gone).
// It speaks the packet format of src/proxy/pdu/yimpdu: "YMSG", a 4-byte version, then big-endian
// payload length (2), service (2), status (4) and session id (4), and a payload of key/value pairs,
// each key and value followed by the bytes C0 80. It signs in anyone (AUTH 0x57, then AUTHRESP
// 0x54; no password check: a sign-in service is not rebuilt), treats every signed-in account as
// everyone's buddy, announces logons (LOGON 0x01), status changes (ISAWAY 0x03, ISBACK 0x04) and
// logoffs (LOGOFF 0x02), and relays chat messages (MESSAGE 0x06, keys 1 from, 5 to, 14 text)
// between two signed-in accounts. It binds with address reuse, so it can share its port with a
// proxy that listens on all addresses of this machine (the IM proxies' upstream port is their own).
//
// Run:  mcs -out:yimserver.exe stubs/yim/YIMServer.cs && mono yimserver.exe [address] [port]
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn.Yim
{
	public class YIMServer
	{
		public const int AUTHRESP = 0x54, AUTH = 0x57, LOGON = 0x01, LOGOFF = 0x02, ISAWAY = 0x03, ISBACK = 0x04, MESSAGE = 0x06;

		private TcpListener m_listener;
		private Hashtable m_online = Hashtable.Synchronized(new Hashtable());
		private int m_session = 1000;

		public static int Main(string[] args)
		{
			YIMServer s = new YIMServer(args.Length > 0 ? args[0] : "127.0.0.1", args.Length > 1 ? int.Parse(args[1]) : 5050);
			Console.WriteLine("yim stand-in listening on " + s.Endpoint);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		public YIMServer(string address, int port)
		{
			m_listener = new TcpListener(IPAddress.Parse(address), port);
			m_listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			m_listener.Start();
			Thread t = new Thread(acceptLoop);
			t.IsBackground = true;
			t.Start();
		}

		public IPEndPoint Endpoint { get { return (IPEndPoint)m_listener.LocalEndpoint; } }

		public void Stop()
		{
			m_listener.Stop();
			foreach (Client c in new ArrayList(m_online.Values))
				c.Close();
		}

		private void acceptLoop()
		{
			try
			{
				while (true)
				{
					Client c = new Client(this, m_listener.AcceptTcpClient());
					Thread t = new Thread(c.Run);
					t.IsBackground = true;
					t.Start();
				}
			}
			catch (Exception) { }
		}

		/// <summary>One packet: header fields and the key/value pairs in order.</summary>
		public class Packet
		{
			public int Service, Status, Session;
			public ArrayList Pairs = new ArrayList();

			public Packet(int service, int status, int session) { Service = service; Status = status; Session = session; }

			public Packet Add(string key, string value) { Pairs.Add(new string[] { key, value }); return this; }

			public string Get(string key)
			{
				foreach (string[] kv in Pairs)
					if (kv[0] == key) return kv[1];
				return null;
			}

			public byte[] ToBytes()
			{
				MemoryStream body = new MemoryStream();
				foreach (string[] kv in Pairs)
				{
					foreach (string s in kv)
					{
						byte[] b = Encoding.UTF8.GetBytes(s);
						body.Write(b, 0, b.Length);
						body.WriteByte(0xC0);
						body.WriteByte(0x80);
					}
				}
				MemoryStream m = new MemoryStream();
				m.Write(Encoding.ASCII.GetBytes("YMSG"), 0, 4);
				m.Write(new byte[] { 0, 0x10, 0, 0 }, 0, 4);
				put(m, (int)body.Length, 2);
				put(m, Service, 2);
				put(m, Status, 4);
				put(m, Session, 4);
				body.WriteTo(m);
				return m.ToArray();
			}

			private static void put(Stream s, int v, int n)
			{
				for (int i = n - 1; i >= 0; i--)
					s.WriteByte((byte)(v >> (8 * i)));
			}

			/// <summary>Reads one packet; null at the end of the stream.</summary>
			public static Packet Read(Stream s)
			{
				byte[] h = readFully(s, 20);
				if (h == null) return null;
				if (Encoding.ASCII.GetString(h, 0, 4) != "YMSG") throw new IOException("not a YMSG packet");
				int len = (h[8] << 8) | h[9];
				Packet p = new Packet((h[10] << 8) | h[11], (h[12] << 24) | (h[13] << 16) | (h[14] << 8) | h[15],
					(h[16] << 24) | (h[17] << 16) | (h[18] << 8) | h[19]);
				byte[] body = readFully(s, len);
				if (body == null) return null;
				ArrayList parts = new ArrayList();
				int start = 0;
				for (int i = 0; i + 1 < body.Length; i++)
				{
					if (body[i] == 0xC0 && body[i + 1] == 0x80)
					{
						parts.Add(Encoding.UTF8.GetString(body, start, i - start));
						start = i + 2;
						i++;
					}
				}
				for (int i = 0; i + 1 < parts.Count; i += 2)
					p.Add((string)parts[i], (string)parts[i + 1]);
				return p;
			}

			private static byte[] readFully(Stream s, int n)
			{
				byte[] b = new byte[n];
				int got = 0;
				while (got < n)
				{
					int r = s.Read(b, got, n - got);
					if (r <= 0) return null;
					got += r;
				}
				return b;
			}
		}

		private class Client
		{
			private YIMServer m_server;
			private TcpClient m_tcp;
			private Stream m_stream;
			private string m_id;
			private int m_session;

			public Client(YIMServer server, TcpClient tcp)
			{
				m_server = server;
				m_tcp = tcp;
				m_stream = tcp.GetStream();
			}

			public void Send(Packet p)
			{
				byte[] b = p.ToBytes();
				lock (this) m_stream.Write(b, 0, b.Length);
			}

			public void Close()
			{
				try { m_tcp.Close(); } catch (Exception) { }
			}

			public void Run()
			{
				try
				{
					Packet p;
					while ((p = Packet.Read(m_stream)) != null)
						handle(p);
				}
				catch (Exception) { }
				logoff();
				Close();
			}

			private void handle(Packet p)
			{
				switch (p.Service)
				{
				case AUTH:
					Send(new Packet(AUTH, 1, 0).Add("1", p.Get("1")).Add("94", Guid.NewGuid().ToString("N")).Add("13", "1"));
					break;
				case AUTHRESP:
					logon(p.Get("0") ?? p.Get("1"));
					break;
				case MESSAGE:
					Client to = (Client)m_server.m_online[p.Get("5") ?? ""];
					if (m_id != null && to != null)
						to.Send(new Packet(MESSAGE, 1, to.m_session).Add("4", m_id).Add("5", to.m_id).Add("14", p.Get("14") ?? "").Add("97", "1"));
					break;
				case ISAWAY:
				case ISBACK:
					if (m_id != null)
						broadcast(new Packet(p.Service, 1, 0).Add("7", m_id).Add("10", p.Get("10") ?? "0").Add("19", p.Get("19") ?? ""));
					break;
				case LOGOFF:
					logoff();
					break;
				}
			}

			private void logon(string id)
			{
				m_id = id;
				m_session = Interlocked.Increment(ref m_server.m_session);
				ArrayList others = new ArrayList(m_server.m_online.Values);
				m_server.m_online[id] = this;
				Packet reply = new Packet(LOGON, 0, m_session).Add("0", id).Add("1", id).Add("8", others.Count.ToString());
				foreach (Client c in others)
					reply.Add("7", c.m_id).Add("10", "0");
				Send(reply);
				foreach (Client c in others)
					c.Send(new Packet(LOGON, 0, c.m_session).Add("7", id).Add("10", "0"));
			}

			private void logoff()
			{
				if (m_id == null || m_server.m_online[m_id] != this)
					return;
				m_server.m_online.Remove(m_id);
				broadcast(new Packet(LOGOFF, 0, 0).Add("7", m_id));
			}

			private void broadcast(Packet p)
			{
				foreach (Client c in new ArrayList(m_server.m_online.Values))
				{
					if (c != this)
					{
						try { c.Send(p); } catch (Exception) { }
					}
				}
			}
		}
	}
}
