/*
 * Admin-only command that adds a stored group to a feature's intra-group setting. It looks up the
 * feature's config component under "<feature>-config", applies it using a new database connection,
 * then redirects to the tpl page.
 */
using System.Collections;
using dorsalin.framework;
using dorsalin.db;
using dorsalin.net;

namespace dorsalin.httpd.ui
{
	public class AdminIntraGroupAddCmd : BaseCmd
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

			int	id			= map.get("id").getInt();
			string feature	 	= map.get("feature").getString();
			string tpl	 		= map.get("tpl").getString();
			
			// A feature "x" resolves to the registry key "x-config".
			DBFeatureConfig config = (DBFeatureConfig) ComponentRegistry.get(
				feature + "-config");
				
			IMArchiveDB db = new IMArchiveDBImpl(false);
			try
			{
				DBGroup	group = db.getGroup(id);
				config.addToIntraGroup(db, group);
			}
			finally
			{
				// Runs even when the lookup or update throws, but the redirect is then skipped.
				db.close();
			}
			
			throw new RedirectException("/?tpl=" + tpl);
		}
	}
}
