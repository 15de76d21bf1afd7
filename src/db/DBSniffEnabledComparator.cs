/*
 * Orders two DBSniffEnabled objects by "enabled" through the difference of their TypeConv.toInt
 * values; any other name logs a warning and returns 0.
 */
using System;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db {
	
	public class DBSniffEnabledComparator : ChainedComparator{

		public override int compare(Object obj1, Object obj2, string field){
			DBSniffEnabled dbobj1 = (DBSniffEnabled) obj1;
			DBSniffEnabled dbobj2 = (DBSniffEnabled) obj2;
			if("enabled".Equals(field)) return TypeConv.toInt(dbobj1.getEnabled()) - TypeConv.toInt(dbobj2.getEnabled());
			log().warn("Could not compare for property : " + field);
			return 0;
		}

	}	
}
