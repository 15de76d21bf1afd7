using System;
using dorsalin.util;

namespace dorsalin.db
{
	/// <summary>
	/// Sorts by enabled, false first; unknown fields are logged and compare as equal.
	/// </summary>
	public class DBContentPolicyEnabledComparator : ChainedComparator {
	public override int compare(object obj1, object obj2, System.String field){
		DBContentPolicyEnabled item1 = (DBContentPolicyEnabled) obj1;
		DBContentPolicyEnabled item2 = (DBContentPolicyEnabled) obj2;

		if("enabled".Equals(field))
			return item1.getEnabled() == item2.getEnabled() ? 0 : 
				item1.getEnabled() ? 1 : -1 ;
		this.log().warn("Could not compare for property : " + field);
		return 0;
	}
}}
