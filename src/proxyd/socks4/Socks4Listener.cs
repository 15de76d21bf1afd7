// SKELETON(issue 7)
using System;
using dorsalin.util;
using dorsalin.net;

namespace dorsalin.proxyd.socks4 {
	public class Socks4Listener {
		public bool isPortAllowed(int port) { throw new NotImplementedException("SKELETON(issue 7)"); }
		public void addConnection(string clientIP, string host, int port, Connection conn, PacketFactory factory) { throw new NotImplementedException("SKELETON(issue 7)"); }
	}
}
