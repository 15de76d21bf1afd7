/*
 * Admin-only command that deletes one word replacement rule, chosen by the numeric id parameter,
 * and then sends the browser to the tpl template, or to admin_txtreplace when tpl is absent.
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
	public class AdminTxtReplaceRmCmd : BaseCmd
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
            int id = pmap.get("id").getInt();
			String tpl = pmap.get("tpl", "admin_txtreplace").getString();

			LookupCapability.cArchive().removeTxtReplace(null,id);

			// Control leaves by throwing RedirectException instead of returning.
			throw new RedirectException("/?tpl=" + tpl);
		}
	}
}
