/*
 * Compares two DBContentBlockEnabled records by "enabled", sorting disabled before enabled; any
 * other field name logs a warning, and the pair counts as equal.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{
	public class DBContentBlockEnabledComparator : ChainedComparator {
	public override int compare(object obj1, object obj2, System.String field){
		DBContentBlockEnabled item1 = (DBContentBlockEnabled) obj1;
		DBContentBlockEnabled item2 = (DBContentBlockEnabled) obj2;

		if("enabled".Equals(field))
			return item1.getEnabled() == item2.getEnabled() ? 0 : 
				item1.getEnabled() ? 1 : -1 ;
		this.log().warn("Could not compare for property : " + field);
		return 0;
	}
}}
