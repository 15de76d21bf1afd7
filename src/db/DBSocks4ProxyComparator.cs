/*
 * Orders two DBSocks4Proxy objects by a named property. enabled uses the difference of
 * TypeConv.toInt values, server is compared case-insensitively with String.Compare, and port by
 * explicit comparison giving -1, 0 or 1. Any other name logs a warning and returns 0.
 */
using System;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db {
	
	public class DBSocks4ProxyComparator : ChainedComparator{

		public override int compare(Object obj1, Object obj2, string field){
			DBSocks4Proxy dbobj1 = (DBSocks4Proxy) obj1;
			DBSocks4Proxy dbobj2 = (DBSocks4Proxy) obj2;
			if("enabled".Equals(field)) return TypeConv.toInt(dbobj1.getEnabled()) - TypeConv.toInt(dbobj2.getEnabled());
			if("server".Equals(field)) return String.Compare(dbobj1.getServer(), dbobj2.getServer(), true);
			if("port".Equals(field)) {
				int val1 = dbobj1.getPort();
				int val2 = dbobj2.getPort();
				return val1<val2 ? -1: (val1==val2 ? 0 : 1);
			}
			log().warn("Could not compare for property : " + field);
			return 0;
		}

	}	
}
