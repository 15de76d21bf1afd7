/*
 * Orders DBGameEnabled objects by their "enabled" flag, using the difference of the TypeConv.toInt
 * values; any other field name logs a warning and compares as equal (0).
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{
	
	public class DBGameEnabledComparator:ChainedComparator
	{
		public override int compare(System.Object obj1, System.Object obj2, System.String field)
		{
			
			DBGameEnabled gameEnabled1 = (DBGameEnabled) obj1;
			DBGameEnabled gameEnabled2 = (DBGameEnabled) obj2;
			
			if ("enabled".Equals(field))
			{
				return TypeConv.toInt(gameEnabled1.getEnabled()) - TypeConv.toInt(gameEnabled2.getEnabled());
			}

			log().warn("Could not compare for property : " + field);
			return 0;
		}
	}
}
