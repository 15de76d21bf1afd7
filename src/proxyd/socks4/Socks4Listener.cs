using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.proxy.core;
using dorsalin.proxy.pdu.socks4pdu;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;
using Constants = dorsalin.proxy.core.Constants;

namespace dorsalin.proxyd.socks4
{
	/// <summary>
	/// SOCKS4 proxy daemon ("proxyd-socks4"). Each client sends one CONNECT or BIND request and is
	/// answered SUCCESS or FAILURE; after SUCCESS the two connections are relayed. A connection to
	/// the port of one of the IM proxies runs through that proxy's packet factory, so IM clients
	/// configured for SOCKS get the same policies and archive as those using the IM proxies.
	/// </summary>
	public class Socks4Listener : AbstractListener
	{
		private const int REQUEST_WAIT_MSEC = 30000;
		private const int BIND_WAIT_MSEC = 120000;
		private const int PAUSE_MSEC = 100;

		private static string[] IM_PROXIES = { "proxy-aim", "proxy-msn", "proxy-yim" };

		/// <summary>
		/// Connections the IM factories opened ahead of their client's CONNECT, keyed by client
		/// address and destination.
		/// </summary>
		private Hashtable m_pending = Hashtable.Synchronized(new Hashtable());

		public override void handleConnection(Socket incoming)
		{
			if (!cSocks4ProxydConf().isEnabled())
			{
				Helper.close(incoming);
				return;
			}

			Connection client = new Connection(incoming, "incoming", true);
			try
			{
				PDU req = readRequest(client);
				if (req is CONNECT)
					connect(client, (CONNECT)req);
				else if (req is BIND)
					bind(client, (BIND)req);
				else
					client.close();
			}
			catch (Exception e)
			{
				log().warn("socks4 request failed: " + e.Message);
				reply(client, new FAILURE());
				client.close();
			}
		}

		/// <summary>
		/// Reads until a whole request is in; bytes the client sent after it are kept for the relay.
		/// Returns null when the client closes or sends nothing in time.
		/// </summary>
		private PDU readRequest(Connection client)
		{
			int n = 0;
			for (int i = 0; i < REQUEST_WAIT_MSEC / PAUSE_MSEC; i++)
			{
				int r = client.readFromOffset(n, PAUSE_MSEC);
				if (r < 0)
					return null;
				n += r;
				if (n == 0)
					continue;

				Buffer buf = Buffer.wrap(client.buffer, 0, n);
				try
				{
					PDU req = buf.get(1) == 2 ? (PDU)new BIND() : new CONNECT();
					req.read(buf);
					if (buf.hasRemaining())
						client.pushback = buf.getRemaining();
					return req;
				}
				catch (BufferUnderflowException)
				{
				}
			}
			return null;
		}

		private void connect(Connection client, CONNECT req)
		{
			string clientIP = client.getRemoteAddress();
			string host = req.getIP0() + "." + req.getIP1() + "." + req.getIP2() + "." + req.getIP3();
			int port = req.getPort() & 0xffff;

			Connection upconn = null;
			PacketFactory pf = null;
			object[] pending = (object[])m_pending[key(clientIP, host, port)];
			if (pending != null)
			{
				m_pending.Remove(key(clientIP, host, port));
				upconn = (Connection)pending[0];
				pf = (PacketFactory)pending[1];
			}
			else if (isPortAllowed(port))
			{
				Socket outgoing = Helper.newSocket(host, port, this, true);
				if (outgoing != null)
				{
					upconn = new Connection(outgoing, "outgoing", false);
					pf = getFactory(port);
				}
			}
			else
			{
				log().warn("socks4 connection to banned port: " + clientIP + "->" + host + ":" + port);
			}

			if (upconn == null)
			{
				reply(client, new FAILURE().setPort(req.getPort()).setIP0(req.getIP0()).setIP1(req.getIP1()).setIP2(req.getIP2()).setIP3(req.getIP3()));
				client.close();
				return;
			}
			reply(client, new SUCCESS().setPort(req.getPort()).setIP0(req.getIP0()).setIP1(req.getIP1()).setIP2(req.getIP2()).setIP3(req.getIP3()));

			string connInfo = clientIP + "->" + upconn.sockdesc;
			if (isInfoEnabled())
				log().info("Connected " + connInfo);
			if (pf != null)
			{
				pf.setConnInfo(connInfo);
				((BasePacketFactory)pf).setProxydClientIP(clientIP);
			}
			new ProxyFlow(client, upconn, pf, null, true, false).start();
		}

		/// <summary>
		/// Listens on a fresh port for the one connection the client expects from its peer; the
		/// first reply names that port, the second the peer that connected.
		/// </summary>
		private void bind(Connection client, BIND req)
		{
			Socket server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			Socket accepted = null;
			try
			{
				server.Bind(new IPEndPoint(IPAddress.Any, 0));
				server.Listen(1);
				int localPort = ((IPEndPoint)server.LocalEndPoint).Port;
				reply(client, success(IPAddress.Parse(ComponentRegistry.getProxyIPAddress()), localPort));

				if (!server.Poll(BIND_WAIT_MSEC * 1000, SelectMode.SelectRead))
					throw new Exception("no connection on bound port " + localPort);
				accepted = server.Accept();
			}
			finally
			{
				Helper.close(server);
			}
			IPEndPoint peer = (IPEndPoint)accepted.RemoteEndPoint;
			reply(client, success(peer.Address, peer.Port));

			accepted.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 200);
			new ProxyFlow(client, new Connection(accepted, "outgoing", false), null, null, true, false).start();
		}

		private static SUCCESS success(IPAddress addr, int port)
		{
			byte[] ip = addr.GetAddressBytes();
			return new SUCCESS().setPort((short)port).setIP0(ip[0]).setIP1(ip[1]).setIP2(ip[2]).setIP3(ip[3]);
		}

		private void reply(Connection client, PDU pdu)
		{
			try
			{
				Buffer buf = Buffer.allocate(8);
				pdu.write(buf);
				client.write(buf.flip());
			}
			catch (Exception e)
			{
				log().warn("socks4 reply failed: " + e.Message);
			}
		}

		/// <summary>
		/// The packet factory of the IM proxy listening on this port, or null for other ports.
		/// </summary>
		private PacketFactory getFactory(int port)
		{
			for (int i = 0; i < IM_PROXIES.Length; i++)
			{
				ListenerImpl li = ComponentRegistry.get(IM_PROXIES[i]) as ListenerImpl;
				if (li != null && li.getLocalPort() == port)
					return li.getFactoryCreator().getFactory();
			}
			return null;
		}

		/// <summary>
		/// With the whitelist on, only the allowed ports may be reached; otherwise every port but
		/// the banned ones. Both lists are port numbers separated by spaces or commas.
		/// </summary>
		public bool isPortAllowed(int port)
		{
			if (cProxyPortWhiteListConf().isEnabled())
				return isPortListed(Constants.ALLOWED_PROXYD_PORTS_NAME, port);
			return !isPortListed(Constants.BANNED_PROXYD_PORTS_NAME, port);
		}

		private bool isPortListed(string name, int port)
		{
			string ports = cArchive().getProperty(name);
			if (ports == null)
				return false;
			string[] list = Helper.split(ports, " ,");
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i].Trim().Equals(port.ToString()))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Hands over a connection an IM factory opened for its SOCKS client (a server redirect):
		/// the client's CONNECT to that destination then uses it, with the given factory, instead of
		/// a new connection. The destination is keyed by the address actually connected to.
		/// </summary>
		public void addConnection(string clientIP, string host, int port, Connection conn, PacketFactory factory)
		{
			if (isInfoEnabled())
				log().info("pending " + clientIP + "->" + host + ":" + port);
			object[] old = (object[])m_pending[key(clientIP, conn.getRemoteAddress(), port)];
			if (old != null)
				((Connection)old[0]).close();
			m_pending[key(clientIP, conn.getRemoteAddress(), port)] = new object[] { conn, factory };
		}

		private static string key(string clientIP, string host, int port)
		{
			return clientIP + "->" + host + ":" + port;
		}
	}
}
