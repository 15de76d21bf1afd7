using System;
using System.Net;
using dorsalin.log;
using dorsalin.util;
using dorsalin.db;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.net
{
	public class Socks5Client : UpstreamProxyClient
	{
		public class Socks5ClientAuthMethods : LogCapability, WriteBufferMthd
		{
			private int m_expected;
			public Socks5ClientAuthMethods(int expected)
			{
				m_expected = expected;
			}

			public void writeBuffer(Buffer buf)
			{
				buf.putByte(5); // socks version 5
				buf.putByte(1); // nummethods
				buf.putByte(m_expected);
			}
		}

		public class Socks5ClientAuthMethodsResp : LogCapability, ReadBufferMthd
		{
			private int m_expected;
			
			public Socks5ClientAuthMethodsResp(int expected)
			{
				m_expected = expected;
			}
			
			public bool readBuffer(Buffer buf)
			{
				int ver = buf.getUByte();
				if (ver != 5)
				{
					log().warn("invalid version: " + ver);
					return false;
				}

				int mthd = buf.getUByte();
				if (mthd != m_expected)
				{
					log().warn("unexpected methdod: mthd=" + mthd + ", expected=" + m_expected);
					return false;
				}

				return true;
			}
		}

		public class Socks5ClientCredentials : LogCapability, WriteBufferMthd
		{
			private string m_userid;
			private string m_password;
			public Socks5ClientCredentials(string userid, string password)
			{
				m_userid = userid;
				m_password = password;
			}

			public void writeBuffer(Buffer buf)
			{
				buf.putByte(1); // username/password subnegotiation version
				buf.putString(m_userid);
				buf.putString(m_password);
			}
		}

		public class Socks5ClientCredentialsResp : LogCapability, ReadBufferMthd
		{
			public bool readBuffer(Buffer buf)
			{
				int ver = buf.getUByte();
				if (ver != 1)
				{
					log().warn("invalid version: " + ver);
					return false;
				}

				int mthd = buf.getUByte();
				if (mthd != 0)
				{
					log().warn("unexpected methdod: mthd=" + mthd);
					return false;
				}

				return true;
			}
		}

		public class Socks5ClientConnect : LogCapability, WriteBufferMthd
		{
			private IPAddress m_addr;
			private int m_port;
			public Socks5ClientConnect(IPAddress addr, int port)
			{
				m_addr = addr;
				m_port = port;
			}

			public void writeBuffer(Buffer buf)
			{
				buf.putByte(5); // socks version 5
				buf.putByte(1); // connect
				buf.putByte(0); // future use
				buf.putByte(1);	// ipv4 address type
				buf.put(m_addr.GetAddressBytes());
				buf.putShort((short) m_port);
			}
		}
		
		public class Socks5ClientConnectResp : LogCapability, ReadBufferMthd
		{
			public bool readBuffer(Buffer buf)
			{
				int ver = buf.getUByte();
				if (ver != 5)
				{
					log().warn("invalid version: " + ver);
					return false;
				}

				int resp = buf.getUByte();
				if (resp != 0)
				{
					log().warn("connection rejected: " + resp);
					return false;
				}

				buf.get(); // reserved

				int atype = buf.getUByte();
				if (atype == 1) // ipv4
				{
					buf.getBytes(4);
				}
				else if (atype == 3) // fqn
				{
					buf.getString();
				}
				else if (atype == 4) // ipv6
				{
					buf.getBytes(16);
				}
				buf.getBytes(2);

				return true;
			}
		}

		protected override bool connect(UpstreamProxyConf conf, Connection conn, IPAddress addr, int port)
		{
			int expectedAuthMethod = conf.getUserID().Length > 0 ? 2 : 0;

			ConnectionUtil.write(conn, new Socks5ClientAuthMethods(expectedAuthMethod));
			bool ok = ConnectionUtil.read(conn, new Socks5ClientAuthMethodsResp(expectedAuthMethod));
			if (!ok)
			{
				return false;
			}
			if (expectedAuthMethod == 2)
			{
				ConnectionUtil.write(conn, new Socks5ClientCredentials(conf.getUserID(), conf.getPassword()));
				ok = ConnectionUtil.read(conn, new Socks5ClientCredentialsResp());
				if (!ok)
				{
					return false;
				}
			}

			ConnectionUtil.write(conn, new Socks5ClientConnect(addr, port));
			return ConnectionUtil.read(conn, new Socks5ClientConnectResp());
		}
	}
}
