/*
 * Orders DBCPArchiveDisabled objects by a named property. The only known name is "enabled", where
 * false sorts before true through the difference of the flags as ints. Any other name logs a
 * warning and compares equal.
 */
using System;
using dorsalin.util;
using dorsalin.log;

#pragma warning disable 1591

namespace dorsalin.db
{
public class DBCPArchiveDisabledComparator : ChainedComparator
{
    public override int compare(object obj1, object obj2, String field)
    {
        DBCPArchiveDisabled left = (DBCPArchiveDisabled)obj1;
        DBCPArchiveDisabled right = (DBCPArchiveDisabled)obj2;
        if("enabled".Equals(field))
        {
            return TypeConv.toInt(left.getEnabled()) - TypeConv.toInt(right.getEnabled());
        }
        log().warn("Could not compare for property : " + field);
        return 0;
    }
}
}

#pragma warning restore 1591
