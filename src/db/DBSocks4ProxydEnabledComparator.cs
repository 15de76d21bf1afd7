using System;

using dorsalin.util;

/**
 * <code>DBSocks4ProxydEnabledComparator</code> compares objects
 * of type <code>DBSocks4ProxydEnabled</code>, returning on of the 
 * following:
 *<UL><LI> 0 if objects match exactly.</LI>
 *<LI>any negative number if first object is "less" than second object.</LI>
 *<LI>any positive number if first object is "greater" than second object.</LI></UL>
 */
namespace dorsalin.db
{
	public class DBSocks4ProxydEnabledComparator : ChainedComparator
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
			// Both arguments must be of this type, or the cast throws InvalidCastException.
			DBSocks4ProxydEnabled	a	= (DBSocks4ProxydEnabled)obj1;
			DBSocks4ProxydEnabled	b	= (DBSocks4ProxydEnabled)obj2;
			
			// Converts the booleans to ints and subtracts them, so the result is -1, 0 or 1; for
			// example, true against false gives 1.
			if ("enabled".Equals(field))
				return (int)(TypeConv.toInt(a.getEnabled())) - TypeConv.toInt(b.getEnabled());
		
			// An unknown field compares as equal, so a chained comparator falls through to its
			// next field.
			log().warn("Could not compare for property : " + field);
			
			return 0;
		}
	}
}
