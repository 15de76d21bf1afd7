/*
 * Compares two DBPeriodicReportNotif records on one named field for ChainedComparator. String
 * fields use a case-insensitive String.Compare of the unpadded getter values, and int fields
 * return 1, 0 or -1. An unknown field name is logged and treated as equal.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{
	public class DBPeriodicReportNotifComparator : ChainedComparator
	{
		/// <summary>
		/// Both objects must be DBPeriodicReportNotif or the cast throws, and the getters may load
		/// fields lazily from each record's reader.
		/// </summary>
		public override int compare(object obj1, object obj2, string field)
		{
			DBPeriodicReportNotif val1 = ((DBPeriodicReportNotif) (obj1));
			DBPeriodicReportNotif val2 = ((DBPeriodicReportNotif) (obj2));

			if( "server".Equals(field))
				return String.Compare( val1.getServer(), val2.getServer(), true);
			if( "from".Equals(field))
				return String.Compare( val1.getFrom(), val2.getFrom(), true);
			if( "to".Equals(field))
				return String.Compare( val1.getTo(), val2.getTo(), true);
			if( "subject".Equals(field))
				return String.Compare( val1.getSubject(), val2.getSubject(), true);
			if( "emailUserid".Equals(field))
				return String.Compare( val1.getEmailUserid(), val2.getEmailUserid(), true);
			if( "emailPassword".Equals(field))
				return String.Compare( val1.getEmailPassword(), val2.getEmailPassword(), true);
			// Compares explicitly rather than by subtraction; for example, freq 3 against 7
			// returns -1.
			if( "freq".Equals(field))
			{
				int ival1 = val1.getFreq();
				int ival2 = val2.getFreq();
				if( ival1 > ival2)
					return 1;
				if( ival1 == ival2)
					return 0;
				return -1;
			}
			if( "freqqual".Equals(field))
				return String.Compare( val1.getFreqqual(), val2.getFreqqual(), true);
			if( "reportHour".Equals(field))
			{
				int ival1 = val1.getReportHour();
				int ival2 = val2.getReportHour();
				if( ival1 > ival2)
					return 1;
				if( ival1 == ival2)
					return 0;
				return -1;
			}
			this.log().warn( "Could not compare for property : " + field);
			return 0;
		}
	}
}
