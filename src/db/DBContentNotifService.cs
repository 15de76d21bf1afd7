// SKELETON(issue 5)
using System;
using dorsalin.net;

namespace dorsalin.db
{
	public class DBContentNotifService
	{
		public void addListener(AbstractListener l) { throw new NotImplementedException("SKELETON(issue 5)"); }
		public void runPeriodicReport(int id) { throw new NotImplementedException("SKELETON(issue 5)"); }
	}
}
