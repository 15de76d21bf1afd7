/*
 * Orders DBPermissionEnabled records by the sign of the difference of TypeConv.toInt applied to
 * each enabled flag. Any other field is logged and treated as equal.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{
	public class DBPermissionEnabledComparator : ChainedComparator
	{
		public override int compare(object obj1, object obj2, string field)
		{
			DBPermissionEnabled val1 = ((DBPermissionEnabled) (obj1));
			DBPermissionEnabled val2 = ((DBPermissionEnabled) (obj2));

			if( "enabled".Equals(field))
				return TypeConv.toInt( val1.getEnabled()) - TypeConv.toInt( val2.getEnabled());
			this.log().warn( "Could not compare for property : " + field);
			return 0;
		}
	}
}
