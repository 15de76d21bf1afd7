/*
 * Compares two DBCamEnabled records on "enabled" only: equal values give 0, otherwise the enabled
 * one sorts higher; other names log a warning and give 0.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{
	public class DBCamEnabledComparator : ChainedComparator {
	public override int compare(object obj1, object obj2, System.String field){
		DBCamEnabled item1 = (DBCamEnabled) obj1;
		DBCamEnabled item2 = (DBCamEnabled) obj2;

		if("enabled".Equals(field))
			return item1.getEnabled() == item2.getEnabled() ? 0 : 
				item1.getEnabled() ? 1 : -1 ;
		this.log().warn("Could not compare for property : " + field);
		return 0;
	}
}}
