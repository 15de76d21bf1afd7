/*
 * Sorts DBNotifRecipientEnabled objects on their enabled flag for a ChainedComparator; the result
 * is the difference of the two flags after TypeConv.toInt.
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBNotifRecipientEnabledComparator : ChainedComparator
 {
    public override int compare(object obj1, object obj2, string field)
    {
        DBNotifRecipientEnabled o1 = (DBNotifRecipientEnabled)obj1;
        DBNotifRecipientEnabled o2 = (DBNotifRecipientEnabled)obj2;
        if ("enabled".Equals(field))
        {
            return TypeConv.toInt(o1.getEnabled()) - TypeConv.toInt(o2.getEnabled());
        }
        else
        {
            // For any other field, a warning is logged and 0 is returned, so the order is left to
            // the chain.
            this.log().warn("Could not compare for property : " + field);
        }
        return 0;
    }
 }
}
