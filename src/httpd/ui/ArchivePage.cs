// SKELETON(issue 4)
using System;
using System.Collections;
using System.Text;
using dorsalin.db;

namespace dorsalin.httpd.ui
{
	public class ArchivePage : BasePage
	{
		public override void processRequest(IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf) { throw new NotImplementedException("SKELETON(issue 4)"); }
	}
}
