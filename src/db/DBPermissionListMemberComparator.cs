/*
 * Compares two DBPermissionListMember records on one named field. Strings use a case-insensitive
 * String.Compare, and enabled uses the difference of TypeConv.toInt applied to each flag. An
 * unknown field name is logged and counted as equal.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{
	public class DBPermissionListMemberComparator : ChainedComparator
	{
		public override int compare(object obj1, object obj2, string field)
		{
			DBPermissionListMember val1 = ((DBPermissionListMember) (obj1));
			DBPermissionListMember val2 = ((DBPermissionListMember) (obj2));

			if( "protocol".Equals(field))
				return String.Compare( val1.getProtocol(), val2.getProtocol(), true);
			if( "userid".Equals(field))
				return String.Compare( val1.getUserid(), val2.getUserid(), true);
			if( "enabled".Equals(field))
				return TypeConv.toInt( val1.getEnabled()) - TypeConv.toInt( val2.getEnabled());
			this.log().warn( "Could not compare for property : " + field);
			return 0;
		}
	}
}
