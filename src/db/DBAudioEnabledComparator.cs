/*
 * Orders two DBAudioEnabled records by a named field; only "enabled" is handled, with enabled
 * sorting after disabled, and any other name logs a warning.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{
	public class  DBAudioEnabledComparator : ChainedComparator {
	public override int compare(object obj1, object obj2, System.String field){
		DBAudioEnabled item1 = (DBAudioEnabled) obj1;
		DBAudioEnabled item2 = (DBAudioEnabled) obj2;

		{
			if("enabled".Equals(field))
				return item1.getEnabled() == item2.getEnabled() ? 0 : 
					item1.getEnabled() ? 1 : -1 ;
		}
		this.log().warn("Could not compare for property : " + field);
		return 0;
	}
}}
