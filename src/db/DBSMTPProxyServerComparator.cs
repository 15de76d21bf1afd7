/*
 * Orders two DBSMTPProxyServer objects by one named property, casting both so that other types
 * throw InvalidCastException. Strings compare case-insensitively through String.Compare, the ports
 * by explicit comparison and the flags by the difference of TypeConv.toInt values. An unknown name
 * logs a warning and yields 0.
 */
using System;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db {
	
	public class DBSMTPProxyServerComparator : ChainedComparator{

		public override int compare(Object obj1, Object obj2, string field){
			DBSMTPProxyServer dbobj1 = (DBSMTPProxyServer) obj1;
			DBSMTPProxyServer dbobj2 = (DBSMTPProxyServer) obj2;
			if("remoteHostname".Equals(field)) return String.Compare(dbobj1.getRemoteHostname(), dbobj2.getRemoteHostname(), true);
			if("remoteAddress".Equals(field)) return String.Compare(dbobj1.getRemoteAddress(), dbobj2.getRemoteAddress(), true);
			if("remotePort".Equals(field)) {
				int val1 = dbobj1.getRemotePort();
				int val2 = dbobj2.getRemotePort();
				// Comparing rather than subtracting keeps the result to -1, 0 or 1 and cannot
				// overflow for any pair of ints.
				return val1<val2 ? -1: (val1==val2 ? 0 : 1);
			}
			if("localPort".Equals(field)) {
				int val1 = dbobj1.getLocalPort();
				int val2 = dbobj2.getLocalPort();
				return val1<val2 ? -1: (val1==val2 ? 0 : 1);
			}
			if("accounts".Equals(field)) return String.Compare(dbobj1.getAccounts(), dbobj2.getAccounts(), true);
			if("encrypt".Equals(field)) return TypeConv.toInt(dbobj1.getEncrypt()) - TypeConv.toInt(dbobj2.getEncrypt());
			if("decrypt".Equals(field)) return TypeConv.toInt(dbobj1.getDecrypt()) - TypeConv.toInt(dbobj2.getDecrypt());
			log().warn("Could not compare for property : " + field);
			return 0;
		}

	}	
}
