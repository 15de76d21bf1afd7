/*
 * Admin-only command that runs the periodic report for the requested id and then redirects to a
 * template page by throwing RedirectException.
 */
using System.Collections;
using dorsalin.net;
using dorsalin.framework;
using dorsalin.db;

namespace dorsalin.httpd.ui
{
	public class AdminGenPeriodicReportCmd : BaseCmd
	{
        public override bool isAdminCmd()
        {
            return true;
        }

        public override void processRequest(string uri, string request, string user, Hashtable param, Connection output)
        {
            ConfigurationMap conf = new ConfigurationMap(param);
            int id = conf.get("id","0").getInt();
            // id defaults to 0 when absent. The redirect is thrown only after runPeriodicReport
            // returns, so an exception from it propagates instead of redirecting.
            cBackground().runPeriodicReport(id);
            throw new RedirectException("/?tpl="+conf.get("tpl","admin_periodicreport").getString());
	    }
	}
}
