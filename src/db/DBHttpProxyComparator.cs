/*
 * Orders DBHttpProxy objects by one named field. Enabled compares by the difference of its
 * TypeConv.toInt values, the string fields compare case-insensitively, and port compares
 * numerically. An unknown field logs a warning and returns 0.
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{
	
	public class DBHttpProxyComparator:ChainedComparator
	{
		public override int compare(System.Object obj1, System.Object obj2, System.String field)
		{
			
			DBHttpProxy httpProxy1 = (DBHttpProxy) obj1;
			DBHttpProxy httpProxy2 = (DBHttpProxy) obj2;
			
			if ("enabled".Equals(field))
			{
				return TypeConv.toInt(httpProxy1.getEnabled()) - TypeConv.toInt(httpProxy2.getEnabled());
			}
			else if ("realm".Equals(field))
			{
				return System.String.Compare(httpProxy1.getRealm(), httpProxy2.getRealm(), true);
			}
			else if ("userid".Equals(field))
			{
				return System.String.Compare(httpProxy1.getUserid(), httpProxy2.getUserid(), true);
			}
			else if ("password".Equals(field))
			{
				return System.String.Compare(httpProxy1.getPassword(), httpProxy2.getPassword(), true);
			}
			else if ("server".Equals(field))
			{
				return System.String.Compare(httpProxy1.getServer(), httpProxy2.getServer(), true);
			}
			else if ("port".Equals(field))
			{
				// Comparing instead of subtracting gives -1, 0 or 1 without int overflow. For
				// example, ports 8080 and 80 give 1.
				if (httpProxy1.getPort() < httpProxy2.getPort())
				{
					return - 1;
				}
				else if (httpProxy1.getPort() > httpProxy2.getPort())
				{
					return 1;
				}
				return 0;
			}

			log().warn("Could not compare for property : " + field);
			return 0;
		}
	}
}
