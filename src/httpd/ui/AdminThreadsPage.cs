/*
 * Page handler that sets local encoding on the database and appends only a closing table row and
 * table tag to the buffer.
 */
using System;
using dorsalin.util;

using dorsalin.db;
using dorsalin.proxy;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
	public class AdminThreadsPage : BasePage
	{
		
		public override void  processRequest(IMArchiveDB db, System.String uri, System.String request, System.String user, System.Collections.Hashtable param, System.Text.StringBuilder buf)
		{
            db.getDB().setLocalEncoding(true);
			
				
            ConfigurationMap pmap = new ConfigurationMap(param);
			
			// Only closing tags are written, so the matching row and table must already be open in
			// buf for the page to nest correctly.
			buf.Append("</tr>");
			buf.Append("</table>"); 
	
			
		}
		
        public AdminThreadsPage()
        {
        }
	}
}
