using System;

using dorsalin.util;

/*
 * Account ID with a friendly name, ordered by protocol, name and userid.
 */
namespace dorsalin.db
{
	public class FriendlyName : AccountID
	{
		protected		String		name;

		public FriendlyName(String protocol, String userid, String name) : base(protocol, userid)
		{
			this.name	= name;
		}

		public String getName()
		{
			return name;
		}

		/// <summary>
		/// Orders by protocol, then name, then userid. The comparisons are culture-sensitive and
		/// throw if o is not a FriendlyName or any field is null.
		/// </summary>
		public override int CompareTo(Object o)
		{
			FriendlyName	x	= (FriendlyName) o;
			int		cmp	= protocol.CompareTo(x.protocol);
			if (cmp == 0)
			 	cmp = name.CompareTo(x.name);
			if (cmp == 0)
				cmp = userid.CompareTo(x.userid);
			return cmp;
		}
	}
}
