/*
 * Orders two DBCamMember records by protocol, userid or enabled, as named in the call; both string
 * fields compare without regard to case.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{
	public class DBCamMemberComparator : ChainedComparator {
	public override int compare(object obj1, object obj2, System.String field){
		DBCamMember item1 = (DBCamMember) obj1;
		DBCamMember item2 = (DBCamMember) obj2;

		if("protocol".Equals(field))
			return string.Compare(item1.getProtocol(), item2.getProtocol(), true);
		if("userid".Equals(field))
			return string.Compare(item1.getUserid(), item2.getUserid(), true);
		// Disabled sorts before enabled: true against false gives 1, false against true gives -1.
		if("enabled".Equals(field))
			return item1.getEnabled() == item2.getEnabled() ? 0 : 
				item1.getEnabled() ? 1 : -1 ;
		this.log().warn("Could not compare for property : " + field);
		return 0;
	}
}}
