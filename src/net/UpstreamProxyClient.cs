using System;
using dorsalin.log;
using dorsalin.proxy;
using dorsalin.util;
using dorsalin.db;
using System.Net;
using System.Net.Sockets;

namespace dorsalin.net
{
	public abstract class UpstreamProxyClient : LookupCapability
	{
		public Connection connect(UpstreamProxyConf conf, IPAddress addr, int port)
		{
			try
			{
				Socket socket = Helper.newSocket(conf.getServer(), conf.getPort(), this, true);
				Connection conn = new Connection(socket, "upp-" + addr.ToString() + ":" + port, false);
				bool ok = true;
				try
				{
					ok = connect(conf, conn, addr, port);
				}
				finally
				{
					if (!ok)
					{
						conn.close();
						conn = null;
					}
				}
				return conn;
			}
			catch (System.Exception)
			{
			}

			return null;
		}
		
		abstract protected bool connect(UpstreamProxyConf conf, Connection conn, IPAddress addr, int port);
	}
}
