// Stand-in for the AIM service (the OSCAR authorization and BOS servers) that the program's AIM
// proxy relays to; the real service can't be reached from here. Authorization: a sign-on (MD5
// style, SNAC 17,06 / 17,02, or the older channel-1 sign-on) gets the authorization reply with
// the BOS address (TLV 5, "host:port") and a fresh cookie (TLV 6); any password is taken, there
// is no account store. BOS: takes the cookie once, keeps the signed-on screen names, relays ICBM
// messages (4,6 in, 4,7 out) between them and sends buddy arrival and departure (3,0xB / 3,0xC)
// to those that listed the screen name (3,4). Login and BOS may share one listener: a channel-1
// hello that carries a cookie starts a BOS session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AimStub
{
	public class AimServer
	{
		private Socket m_login;
		private Socket m_bos;
		private Dictionary<string, string> m_cookies = new Dictionary<string, string>();
		private Dictionary<string, Session> m_online = new Dictionary<string, Session>();
		private Random m_random = new Random();

		/// <summary>Where sign-on, messages and presence are told; silent unless set.</summary>
		public TextWriter Log = TextWriter.Null;

		/// <summary>
		/// Listens for sign-ons on login, and for BOS sessions on bos, or on login too when bos is
		/// null. Port 0 takes a free port.
		/// </summary>
		public AimServer(IPEndPoint login, IPEndPoint bos)
		{
			m_login = listen(login);
			m_bos = bos == null ? null : listen(bos);
		}

		public IPEndPoint LoginEndPoint { get { return (IPEndPoint)m_login.LocalEndPoint; } }

		public void Start()
		{
			accept(m_login);
			if (m_bos != null)
				accept(m_bos);
		}

		public void Stop()
		{
			m_login.Close();
			if (m_bos != null)
				m_bos.Close();
			lock (m_online)
				foreach (Session s in new List<Session>(m_online.Values))
					s.Flap.Close();
		}

		/// <summary>An IPv6 listener takes IPv6 only, so it can share a port with an IPv4 one.</summary>
		private static Socket listen(IPEndPoint ep)
		{
			Socket s = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			if (ep.AddressFamily == AddressFamily.InterNetworkV6)
				s.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, true);
			s.Bind(ep);
			s.Listen(20);
			return s;
		}

		private void accept(Socket server)
		{
			Thread t = new Thread(delegate()
			{
				while (true)
				{
					Socket c;
					try { c = server.Accept(); }
					catch (Exception) { return; }
					Thread ct = new Thread(delegate() { serve(c); });
					ct.IsBackground = true;
					ct.Start();
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		private void serve(Socket sock)
		{
			FlapStream f = new FlapStream(sock);
			try
			{
				f.Write(1, Oscar.U32(1));
				Flap hello = f.Read();
				if (hello == null || hello.Channel != 1)
					return;
				var tlvs = Oscar.Tlvs(hello.Data, 4, hello.Data.Length);
				byte[] cookie = Oscar.Find(tlvs, 6);
				byte[] sn = Oscar.Find(tlvs, 1);
				if (cookie != null)
					bos(f, cookie);
				else if (sn != null)
					f.Write(4, authReply(Oscar.Ascii(sn), sock)); // the older sign-on is answered on channel 4
				else
					login(f, sock);
			}
			catch (Exception e)
			{
				Log.WriteLine("connection failed: " + e.Message);
			}
			finally
			{
				f.Close();
			}
		}

		/// <summary>MD5-style sign-on: key request 17,06 gets a key (17,07); login 17,02 gets 17,03.</summary>
		private void login(FlapStream f, Socket sock)
		{
			Flap p;
			while ((p = f.Read()) != null && p.Channel != 4)
			{
				if (p.Channel != 2 || p.Family != 0x17)
					continue;
				byte[] body = p.Body;
				byte[] sn = Oscar.Find(Oscar.Tlvs(body, 0, body.Length), 1);
				if (p.Subtype == 0x06)
				{
					f.WriteSnac(0x17, 0x07, Oscar.Cat(Oscar.U16(10), Oscar.Ascii(m_random.Next(1000000000).ToString("D10"))));
				}
				else if (p.Subtype == 0x02 && sn != null)
				{
					f.WriteSnac(0x17, 0x03, authReply(Oscar.Ascii(sn), sock));
					return;
				}
			}
		}

		/// <summary>TLVs of the authorization reply: screen name, BOS address, a new cookie.</summary>
		private byte[] authReply(string sn, Socket sock)
		{
			byte[] cookie = new byte[256];
			lock (m_cookies)
			{
				m_random.NextBytes(cookie);
				m_cookies[Convert.ToBase64String(cookie)] = sn;
			}
			IPEndPoint ep = (IPEndPoint)(m_bos ?? sock).LocalEndPoint;
			Log.WriteLine("authorized " + sn);
			return Oscar.Cat(Oscar.Tlv(1, Oscar.Ascii(sn)), Oscar.Tlv(5, Oscar.Ascii(ep.Address + ":" + ep.Port)), Oscar.Tlv(6, cookie));
		}

		private void bos(FlapStream f, byte[] cookie)
		{
			string sn;
			lock (m_cookies)
			{
				string key = Convert.ToBase64String(cookie);
				if (!m_cookies.TryGetValue(key, out sn))
					return;
				m_cookies.Remove(key);
			}
			Session s = new Session(sn, f);
			f.WriteSnac(1, 3, Oscar.Cat(Oscar.U16(1), Oscar.U16(2), Oscar.U16(3), Oscar.U16(4)));
			try
			{
				Flap p;
				while ((p = f.Read()) != null && p.Channel != 4)
				{
					if (p.Channel != 2)
						continue;
					if (p.Family == 1 && p.Subtype == 2)
						ready(s);
					else if (p.Family == 3 && (p.Subtype == 4 || p.Subtype == 5))
						buddies(s, p.Body, p.Subtype == 4);
					else if (p.Family == 4 && p.Subtype == 6)
						relay(s, p.Body);
				}
			}
			finally
			{
				signoff(s);
			}
		}

		/// <summary>Client ready (1,2): the screen name is online; arrivals go both ways.</summary>
		private void ready(Session s)
		{
			List<Session> others;
			lock (m_online)
			{
				Session old;
				if (m_online.TryGetValue(s.Key, out old))
					old.Flap.Close();
				m_online[s.Key] = s;
				others = new List<Session>(m_online.Values);
			}
			Log.WriteLine("signed on " + s.ScreenName);
			foreach (Session o in others)
			{
				if (o == s)
					continue;
				if (o.Watches(s.Key))
					o.Flap.WriteSnac(3, 0x0B, userInfo(s));
				if (s.Watches(o.Key))
					s.Flap.WriteSnac(3, 0x0B, userInfo(o));
			}
		}

		/// <summary>Add (3,4) or remove (3,5) buddies, a list of one-byte-length screen names.</summary>
		private void buddies(Session s, byte[] body, bool add)
		{
			for (int p = 0; p < body.Length; p += 1 + body[p])
			{
				string key = Oscar.Normalize(Oscar.Ascii(Oscar.Slice(body, p + 1, body[p])));
				lock (s.Buddies)
				{
					if (add)
						s.Buddies.Add(key);
					else
						s.Buddies.Remove(key);
				}
				Session o = add && s.Online ? find(key) : null;
				if (o != null)
					s.Flap.WriteSnac(3, 0x0B, userInfo(o));
			}
		}

		/// <summary>
		/// Outgoing ICBM (4,6: cookie, channel, recipient, TLVs) goes to the recipient as 4,7 (cookie,
		/// channel, sender's user info, the message TLVs); the sender gets the ack (4,0xC) it asked
		/// for with TLV 3, or error 4 (4,1) when the recipient is not signed on.
		/// </summary>
		private void relay(Session s, byte[] body)
		{
			byte[] head = Oscar.Slice(body, 0, 10);
			string to = Oscar.Ascii(Oscar.Slice(body, 11, body[10]));
			int p = 11 + body[10];
			Session r = find(Oscar.Normalize(to));
			if (r == null)
			{
				s.Flap.WriteSnac(4, 0x01, Oscar.U16(4));
				return;
			}
			var tlvs = Oscar.Tlvs(body, p, body.Length);
			MemoryStream m = new MemoryStream();
			foreach (var t in tlvs)
				if (t.Key != 3 && t.Key != 6)
				{
					byte[] b = Oscar.Tlv(t.Key, t.Value);
					m.Write(b, 0, b.Length);
				}
			r.Flap.WriteSnac(4, 0x07, Oscar.Cat(head, userInfo(s), m.ToArray()));
			Log.WriteLine("message " + s.ScreenName + " -> " + r.ScreenName);
			if (Oscar.Find(tlvs, 3) != null)
				s.Flap.WriteSnac(4, 0x0C, Oscar.Cat(head, Oscar.Str8(r.ScreenName)));
		}

		private void signoff(Session s)
		{
			List<Session> others;
			lock (m_online)
			{
				Session cur;
				if (!m_online.TryGetValue(s.Key, out cur) || cur != s)
					return;
				m_online.Remove(s.Key);
				others = new List<Session>(m_online.Values);
			}
			s.Online = false;
			Log.WriteLine("signed off " + s.ScreenName);
			foreach (Session o in others)
				if (o.Watches(s.Key))
				{
					try { o.Flap.WriteSnac(3, 0x0C, Oscar.Cat(Oscar.Str8(s.ScreenName), Oscar.U16(0), Oscar.U16(0))); }
					catch (Exception) { }
				}
		}

		private Session find(string key)
		{
			Session s;
			lock (m_online)
				return m_online.TryGetValue(key, out s) ? s : null;
		}

		/// <summary>User info: screen name, warning level, TLVs user class (1) and sign-on time (3).</summary>
		private static byte[] userInfo(Session s)
		{
			return Oscar.Cat(Oscar.Str8(s.ScreenName), Oscar.U16(0), Oscar.U16(2),
				Oscar.Tlv(1, Oscar.U16(0x10)), Oscar.Tlv(3, Oscar.U32(s.SignOn)));
		}

		private class Session
		{
			public string ScreenName;
			public string Key;
			public FlapStream Flap;
			public HashSet<string> Buddies = new HashSet<string>();
			public bool Online = true;
			public long SignOn = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

			public Session(string sn, FlapStream f)
			{
				ScreenName = sn;
				Key = Oscar.Normalize(sn);
				Flap = f;
			}

			public bool Watches(string key)
			{
				lock (Buddies)
					return Buddies.Contains(key);
			}
		}

		/// <summary>
		/// AimStub.exe listen-address:port [bos-address:port], e.g. [::1]:5190. Runs until its
		/// input ends.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: AimStub.exe <address:port> [<bos address:port>]");
				return 2;
			}
			AimServer server = new AimServer(endPoint(args[0]), args.Length > 1 ? endPoint(args[1]) : null);
			server.Log = Console.Out;
			server.Start();
			Console.WriteLine("AIM stand-in listening on " + args[0] + (args.Length > 1 ? ", BOS on " + args[1] : ""));
			while (Console.In.ReadLine() != null) { }
			server.Stop();
			return 0;
		}

		private static IPEndPoint endPoint(string s)
		{
			int p = s.LastIndexOf(':');
			return new IPEndPoint(IPAddress.Parse(s.Substring(0, p).Trim('[', ']')), int.Parse(s.Substring(p + 1)));
		}
	}
}
