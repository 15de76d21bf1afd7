/*
 * Orders DBGroup objects case-insensitively by name, domain or ldapdn. String.Compare with
 * ignoreCase true places a null before any string, and an unrecognised field logs a warning and
 * returns 0.
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{
	
	public class DBGroupComparator:ChainedComparator
	{
		public override int compare(System.Object obj1, System.Object obj2, System.String field)
		{
			
			DBGroup group1 = (DBGroup) obj1;
			DBGroup group2 = (DBGroup) obj2;
			
			if ("name".Equals(field))
			{
				return System.String.Compare(group1.getName(), group2.getName(), true);
			}
			else if ("domain".Equals(field))
			{
				return System.String.Compare(group1.getDomain(), group2.getDomain(), true);
			}
			else if ("ldapdn".Equals(field))
			{
				return System.String.Compare(group1.getLdapdn(), group2.getLdapdn(), true);
			}

			log().warn("Could not compare for property : " + field);
			return 0;
		}
	}
}
