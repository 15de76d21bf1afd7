/*
 * Admin-only command that reads a "policy" parameter and, if it is non-empty, loads that
 * configuration and imports it through PolicyImportExport. Either way it then redirects to a
 * template page, which is "admin_deployment" by default.
 */
using dorsalin.framework;
using System.Collections;
using dorsalin.net;
using dorsalin.db;

namespace dorsalin.httpd.ui
{
	/// <summary>Import system configuration from a policy file.
	/// 
	/// </summary>
	public class AdminImportPolicyCmd : BaseCmd
	{
		public override bool isAdminCmd()
		{
			return true;
		}

		/// <exception cref="dorsalin.httpd.ui.RedirectException">Redirect URL
		/// </exception>
		public override void processRequest(string uri, string request
			, string user, Hashtable param, Connection output)
		{
			ConfigurationMap map = new ConfigurationMap(param);
		
			string policy = map.get("policy", "").getString();
			string tpl    = map.get("tpl",    "admin_deployment").getString();
			
			// An empty or absent policy skips the import but still redirects.
			if (policy.Length > 0)
			{
				Configuration conf =
					ConfigurationImpl.load(policy); // load filename from param

				PolicyImportExport pex = new PolicyImportExport();				
				pex.importconf((IMArchiveDB) null, conf);
			}
			
			// The redirect is signalled by throwing. With no tpl parameter, it goes to
			// /?tpl=admin_deployment.
			throw new RedirectException("/?tpl=" + tpl);
		}
	}
}
