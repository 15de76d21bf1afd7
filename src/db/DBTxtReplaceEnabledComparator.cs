using System;

using dorsalin.util;

/**
 * <code>DBTxtReplaceEnabledComparator</code> compares objects
 * of type <code>DBTxtReplaceEnabled</code>, returning on of the 
 * following:
 *<UL><LI> 0 if objects match exactly.</LI>
 *<LI>any negative number if first object is "less" than second object.</LI>
 *<LI>any positive number if first object is "greater" than second object.</LI></UL>
 */
namespace dorsalin.db
{
	public class DBTxtReplaceEnabledComparator : ChainedComparator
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
			// Both objects must be DBTxtReplaceEnabled, or the cast throws.
			DBTxtReplaceEnabled	a	= (DBTxtReplaceEnabled)obj1;
			DBTxtReplaceEnabled	b	= (DBTxtReplaceEnabled)obj2;
			
			// Gives -1, 0 or 1 from the two flags.
			if ("enabled".Equals(field))
				return (int)(TypeConv.toInt(a.getEnabled())) - TypeConv.toInt(b.getEnabled());
		
			// An unknown field compares as equal.
			log().warn("Could not compare for property : " + field);
			
			return 0;
		}
	}
}
