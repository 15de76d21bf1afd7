/*
 * Orders two DBAudioMember records by the field named in the call: protocol, userid or enabled. An
 * unknown name logs a warning, and the two records compare as equal.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{
	public class  DBAudioMemberComparator : ChainedComparator {
	public override int compare(object obj1, object obj2, System.String field){
		DBAudioMember item1 = (DBAudioMember) obj1;
		DBAudioMember item2 = (DBAudioMember) obj2;

		// Ignores case; a null value sorts before any string.
		if("protocol".Equals(field))
			return string.Compare(item1.getProtocol(), item2.getProtocol(), true);
		if("userid".Equals(field))
			return string.Compare(item1.getUserid(), item2.getUserid(), true);
		if("enabled".Equals(field))
			return item1.getEnabled() == item2.getEnabled() ? 0 : 
				item1.getEnabled() ? 1 : -1 ;
		this.log().warn("Could not compare for property : " + field);
		return 0;
	}
}}
