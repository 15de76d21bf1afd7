/*
 * Compares two DBPeriodicReportNotifUser records on one named field, using a case-insensitive
 * String.Compare; both objects must be of that type. An unknown field name is logged and counted
 * as equal.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{
	public class DBPeriodicReportNotifUserComparator : ChainedComparator
	{
		public override int compare(object obj1, object obj2, string field)
		{
			DBPeriodicReportNotifUser val1 = ((DBPeriodicReportNotifUser) (obj1));
			DBPeriodicReportNotifUser val2 = ((DBPeriodicReportNotifUser) (obj2));

			if( "protocol".Equals(field))
				return String.Compare( val1.getProtocol(), val2.getProtocol(), true);
			if( "userid".Equals(field))
				return String.Compare( val1.getUserid(), val2.getUserid(), true);
			if( "emailTo".Equals(field))
				return String.Compare( val1.getEmailTo(), val2.getEmailTo(), true);
			this.log().warn( "Could not compare for property : " + field);
			return 0;
		}
	}
}
