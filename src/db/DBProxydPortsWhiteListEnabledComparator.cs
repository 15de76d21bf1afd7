/*
 * Orders two DBProxydPortsWhiteListEnabled objects by the "enabled" property, using the difference
 * of their TypeConv.toInt values. Both arguments are cast, so another type throws
 * InvalidCastException; an unknown name logs and returns 0.
 */
using System;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db {
	
	public class DBProxydPortsWhiteListEnabledComparator : ChainedComparator{

		public override int compare(Object obj1, Object obj2, string field){
			DBProxydPortsWhiteListEnabled dbobj1 = (DBProxydPortsWhiteListEnabled) obj1;
			DBProxydPortsWhiteListEnabled dbobj2 = (DBProxydPortsWhiteListEnabled) obj2;
			if("enabled".Equals(field)) return TypeConv.toInt(dbobj1.getEnabled()) - TypeConv.toInt(dbobj2.getEnabled());
			log().warn("Could not compare for property : " + field);
			return 0;
		}

	}	
}
