using System;

using dorsalin.util;

/**
 * <P>
 * Comparator.
 * </P>
 *
 */
namespace dorsalin.db
{
	public class DBUserComparator : ChainedComparator
	{
		/**
		 * Performs comparison and returns result.
		 * @param obj1 first object to compare.
		 * @param obj2 second object to compare.
		 * @param field field to use for the comparison.
		 * @return comparison result.
		 */
		public override int compare(Object obj1, Object obj2, String field)
		{
			DBUser	a	= (DBUser)obj1;
			DBUser	b	= (DBUser)obj2;
			
			// Protocol and userid are compared ignoring case.
			if ("protocol".Equals(field))
				return String.Compare(a.getProtocol(), b.getProtocol(), true);
		
			if ("userid".Equals(field))
				return String.Compare(a.getUserid(), b.getUserid(), true);
		
			// Gives -1, 0 or 1 from the two flags.
			if ("internalUser".Equals(field))
				return (int)(TypeConv.toInt(a.getInternalUser())) - TypeConv.toInt(b.getInternalUser());
		
			// An unknown field compares as equal.
			log().warn("Could not compare for property : " + field);
			
			return 0;
		}
	}
}
