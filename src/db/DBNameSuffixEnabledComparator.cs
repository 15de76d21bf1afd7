/*
 * Compares two DBNameSuffixEnabled objects by their enabled flag for a ChainedComparator,
 * subtracting the second flag's TypeConv.toInt value from the first's.
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBNameSuffixEnabledComparator : ChainedComparator
 {
    public override int compare(object obj1, object obj2, string field)
    {
        DBNameSuffixEnabled o1 = (DBNameSuffixEnabled)obj1;
        DBNameSuffixEnabled o2 = (DBNameSuffixEnabled)obj2;
        if ("enabled".Equals(field))
        {
            return TypeConv.toInt(o1.getEnabled()) - TypeConv.toInt(o2.getEnabled());
        }
        else
        {
            // An unrecognized field is logged and yields 0, so the pair is treated as equal.
            this.log().warn("Could not compare for property : " + field);
        }
        return 0;
    }
 }
}
