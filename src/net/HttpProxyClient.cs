using System;
using System.Text;
using System.Net;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.net
{
	public class HttpProxyClient : UpstreamProxyClient
	{
		public class HttpProxyClientConnect : LogCapability, WriteBufferMthd
		{
			private IPAddress m_addr;
			private int m_port;
			private string m_auth;
			public HttpProxyClientConnect(IPAddress addr, int port, string userid, string password)
			{
				m_addr = addr;
				m_port = port;
				if (userid != null &&
							password != null &&
								userid.Length > 0)
				{
				 	m_auth = "Basic " + Helper.toBase64String(userid + ":" + password);
				}
				else
				{
					m_auth = null;
				}
			}

			public void writeBuffer(Buffer buf)
			{
				StringBuilder result = new StringBuilder();
				result.Append("CONNECT " + m_addr.ToString() + ":" + m_port + " HTTP/1.1\r\n");
				if (m_auth != null)
				{
					result.Append("Proxy-Authorization: " + m_auth + "\r\n");
				}
				result.Append("\r\n");

				buf.put(Helper.getBytes(result.ToString()));
			}
		}

		public class HttpProxyClientConnectResp : LogCapability, ReadBufferMthd
		{
			public bool readBuffer(Buffer buf)
			{
				string respStatus = null;
				string respLine;
				do
				{
					respLine = BufHelper.readLine(buf, true);
					if (respStatus == null)
					{
						respStatus = respLine;
					}
				} while(respLine.Length != 0);
				
				if (respStatus != null && respStatus.Length > 9 && respStatus[9] == '2')
				{
					return true;
				}

				log().warn("connection rejected: " + respStatus);
				return false;
			}
		}

		protected override bool connect(UpstreamProxyConf conf, Connection conn, IPAddress addr, int port)
		{
			ConnectionUtil.write(conn, new HttpProxyClientConnect(addr, port, conf.getUserID(), conf.getPassword()));
			return ConnectionUtil.read(conn, new HttpProxyClientConnectResp());
		}
	}
}
