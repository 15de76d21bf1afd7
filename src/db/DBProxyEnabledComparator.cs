/*
 * Orders two DBProxyEnabled objects by a named property. For "enabled" it returns the difference
 * of their TypeConv.toInt values; any other name logs a warning and reports them equal.
 */
using System;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db {
	
	public class DBProxyEnabledComparator : ChainedComparator{

		public override int compare(Object obj1, Object obj2, string field){
			DBProxyEnabled dbobj1 = (DBProxyEnabled) obj1;
			DBProxyEnabled dbobj2 = (DBProxyEnabled) obj2;
			if("enabled".Equals(field)) return TypeConv.toInt(dbobj1.getEnabled()) - TypeConv.toInt(dbobj2.getEnabled());
			log().warn("Could not compare for property : " + field);
			return 0;
		}

	}	
}
