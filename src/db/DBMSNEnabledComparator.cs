/*
 * Orders DBMSNEnabled objects by their enabled flag for a ChainedComparator, returning the
 * difference of the two flags' TypeConv.toInt values.
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBMSNEnabledComparator : ChainedComparator
 {
    public override int compare(object obj1, object obj2, string field)
    {
        DBMSNEnabled o1 = (DBMSNEnabled)obj1;
        DBMSNEnabled o2 = (DBMSNEnabled)obj2;
        if ("enabled".Equals(field))
        {
            return TypeConv.toInt(o1.getEnabled()) - TypeConv.toInt(o2.getEnabled());
        }
        else
        {
            this.log().warn("Could not compare for property : " + field);
        }
        // Any other field name is logged, and the pair counts as equal.
        return 0;
    }
 }
}
