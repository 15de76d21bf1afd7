using System;
using dorsalin.log;
using dorsalin.util;
using dorsalin.proxy.pdu.socks4pdu;
using dorsalin.db;
using System.Net;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.net
{
	public class Socks4Client : UpstreamProxyClient
	{
		public class Socks4ClientConnect : LogCapability, WriteBufferMthd
		{
			private IPAddress m_addr;
			private int m_port;
			public Socks4ClientConnect(IPAddress addr, int port)
			{
				m_addr = addr;
				m_port = port;
			}

			public void writeBuffer(Buffer buf)
			{
				byte[] addr = m_addr.GetAddressBytes();
				PDU conn = new CONNECT().setPort((short) m_port).setIP0(addr[0]).setIP1(addr[1]).setIP2(addr[2]).setIP3(addr[3]);
				conn.write(buf);
			}
		}

		public class Socks4ClientConnectResp : LogCapability, ReadBufferMthd
		{
			public bool readBuffer(Buffer buf)
			{
				int ver = buf.getUByte();
				if (ver != 0 && ver != 4) // SOCKS4 replies carry version 0; this program's own SOCKS4 server sends 4
				{
					log().warn("invalid version: " + ver);
					return false;
				}

				int resp = buf.getUByte();
				if (resp != 90) // request granted
				{
					log().warn("connection rejected: " + resp);
					return false;
				}

				buf.getBytes(2);
				buf.getBytes(4);

				return true;
			}
		}

		protected override bool connect(UpstreamProxyConf conf, Connection conn, IPAddress addr, int port)
		{
			ConnectionUtil.write(conn, new Socks4ClientConnect(addr, port));
			return ConnectionUtil.read(conn, new Socks4ClientConnectResp());
		}
	}
}
