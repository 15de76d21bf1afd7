using System;

using dorsalin.util;
using dorsalin.log;

/**
 * <code>DBSocks5ProxyComparator</code> compares objects
 * of type <code>DBSocks5Proxy</code>, returning on of the 
 * following:
 *<UL><LI> 0 if objects match exactly.</LI>
 *<LI>any negative number if first object is "less" than second object.</LI>
 *<LI>any positive number if first object is "greater" than second object.</LI></UL>
 */
namespace dorsalin.db
{
	public class DBSocks5ProxyComparator : ChainedComparator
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
			DBSocks5Proxy	a	= (DBSocks5Proxy)obj1;
			DBSocks5Proxy	b	= (DBSocks5Proxy)obj2;
			
			// Boolean difference gives -1, 0 or 1.
			if ("enabled".Equals(field))
				return (int)(TypeConv.toInt(a.getEnabled())) - TypeConv.toInt(b.getEnabled());
		
			// String comparisons ignore case, so "Host" and "host" compare as equal.
			if ("userid".Equals(field))
				return String.Compare(a.getUserid(), b.getUserid(), true);
		
			if ("password".Equals(field))
				return String.Compare(a.getPassword(), b.getPassword(), true);
		
			if ("server".Equals(field))
				return String.Compare(a.getServer(), b.getServer(), true);
		
			if ("port".Equals(field))
			{
				// Compares explicitly instead of subtracting, which avoids int overflow for
				// extreme port values.
				int	ai	= a.getPort();
				int	bi	= b.getPort();
				return ai > bi ? 1 : (ai == bi) ? 0 : -1;
			}
		
			// An unknown field is logged and treated as equal.
			log().warn("Could not compare for property : " + field);
			
			return 0;
		}
	}
}
