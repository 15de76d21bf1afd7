/*
 * Orders DBGameMember objects by one named field. Protocol and userid compare case-insensitively,
 * enabled compares by the difference of its TypeConv.toInt values, and an unknown field logs a
 * warning and returns 0.
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{
	
	public class DBGameMemberComparator:ChainedComparator
	{
		public override int compare(System.Object obj1, System.Object obj2, System.String field)
		{
			
			// An argument of any other type makes these casts throw InvalidCastException.
			DBGameMember gameMember1 = (DBGameMember) obj1;
			DBGameMember gameMember2 = (DBGameMember) obj2;
			
			if ("protocol".Equals(field))
			{
				return System.String.Compare(gameMember1.getProtocol(), gameMember2.getProtocol(), true);
			}
			else if ("userid".Equals(field))
			{
				return System.String.Compare(gameMember1.getUserid(), gameMember2.getUserid(), true);
			}
			else if ("enabled".Equals(field))
			{
				return TypeConv.toInt(gameMember1.getEnabled()) - TypeConv.toInt(gameMember2.getEnabled());
			}

			log().warn("Could not compare for property : " + field);
			return 0;
		}
	}
}
