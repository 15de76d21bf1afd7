/*
 * Admin-only command that sets the upstream proxy to SOCKS4, SOCKS5 or HTTP from request
 * parameters, commits the change through a fresh archive database handle, and then reloads the
 * upstream proxy service from that handle.
 */
using System;
using System.Collections;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.util;
using dorsalin.proxy;

namespace dorsalin.httpd.ui
{
	public class AdminUpstreamProxyConf : BaseCmd
	{
        public override bool isAdminCmd()
        {
            return true;
        }

		public override void processRequest(
			String uri, String request,
			String user,
			Hashtable param,
			Connection output
			)
		{
			ConfigurationMap pmap = new ConfigurationMap(param);
			String tpl = pmap.get("tpl", "admin_deployment").getString();
			String type = pmap.get("type", "").getString();
			String server = pmap.get("server", "").getString();
			// A missing port parameter is read as 0.
			int port = pmap.get("port", "0").getInt();
			String userid = pmap.get("userid", "").getString();
			String password = pmap.get("password", "").getString();
			String realm = pmap.get("realm", "").getString();

			IMArchiveDB db = new IMArchiveDBImpl(false);

			try
			{
				// Each branch disables the other two proxy kinds before enabling the chosen one,
				// so the chosen kind ends up the only one enabled. An unrecognised or empty type
				// changes nothing, but the reload still runs.
				if (type.Equals("socks4"))
				{
					db.getSocks5Proxy().setEnabled(false).commit();
					db.getHttpProxy().setEnabled(false).commit();

					// SOCKS4 stores only the server and port; userid and password apply to SOCKS5
					// and HTTP, and realm applies only to HTTP.
					db.getSocks4Proxy().
						setEnabled(true).
						setServer(server).
						setPort(port).
						commit();
				}
				else if (type.Equals("socks5"))
				{
					db.getSocks4Proxy().setEnabled(false).commit();
					db.getHttpProxy().setEnabled(false).commit();

					db.getSocks5Proxy().
						setEnabled(true).
						setServer(server).
						setPort(port).
						setUserid(userid).
						setPassword(password).
						commit();

				}
				else if (type.Equals("http"))
				{
					db.getSocks4Proxy().setEnabled(false).commit();
					db.getSocks5Proxy().setEnabled(false).commit();

					db.getHttpProxy().
						setEnabled(true).
						setServer(server).
						setPort(port).
						setUserid(userid).
						setPassword(password).
						setRealm(realm).
						commit();
				}

				LookupCapability.cUpstreamProxy().reload(db);
			}
			finally
			{
				// The handle is closed even when a commit or the reload throws; in that case the
				// redirect is not reached.
				db.close();
			}

			throw new RedirectException("/?tpl=" + tpl);
		}
	}
}
