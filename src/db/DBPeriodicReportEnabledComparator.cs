/*
 * Sorts DBPeriodicReportEnabled objects by the enabled flag for a ChainedComparator, subtracting
 * the second flag's TypeConv.toInt value from the first's.
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBPeriodicReportEnabledComparator : ChainedComparator
 {
    public override int compare(object obj1, object obj2, string field)
    {
        DBPeriodicReportEnabled o1 = (DBPeriodicReportEnabled)obj1;
        DBPeriodicReportEnabled o2 = (DBPeriodicReportEnabled)obj2;
        if ("enabled".Equals(field))
        {
            return TypeConv.toInt(o1.getEnabled()) - TypeConv.toInt(o2.getEnabled());
        }
        else
        {
            // A field other than "enabled" is logged and yields 0, leaving the pair equal.
            this.log().warn("Could not compare for property : " + field);
        }
        return 0;
    }
 }
}
