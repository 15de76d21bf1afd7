/*
 * Admin-only command that writes the groupip parameter into groupip.props at the component
 * location, has the archive reload its IP groups, then redirects to tpl (default
 * admin_deployment).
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
	public class AdminUpdateGroupIPCmd : BaseCmd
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
			// A missing groupip parameter becomes an empty string, which is then written as the
			// file's data.
			String groupip = pmap.get("groupip", "").getString();

            Helper.setFileData(ComponentRegistry.getLocation(), "groupip.props", groupip, this);

            LookupCapability.cArchive().reloadIPGroups();

			String tpl = pmap.get("tpl", "admin_deployment").getString();

			throw new RedirectException("/?tpl=" + tpl);
		}
	}
}
