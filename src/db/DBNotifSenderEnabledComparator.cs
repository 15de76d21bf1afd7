/*
 * Compares DBNotifSenderEnabled objects by enabled for a ChainedComparator, returning the
 * TypeConv.toInt difference of the two flags.
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBNotifSenderEnabledComparator : ChainedComparator
 {
    public override int compare(object obj1, object obj2, string field)
    {
        DBNotifSenderEnabled o1 = (DBNotifSenderEnabled)obj1;
        DBNotifSenderEnabled o2 = (DBNotifSenderEnabled)obj2;
        if ("enabled".Equals(field))
        {
            return TypeConv.toInt(o1.getEnabled()) - TypeConv.toInt(o2.getEnabled());
        }
        else
        {
            // Unknown fields are logged and compare as equal.
            this.log().warn("Could not compare for property : " + field);
        }
        return 0;
    }
 }
}
