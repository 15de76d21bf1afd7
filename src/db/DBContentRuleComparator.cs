using System;
using dorsalin.util;
using dorsalin.log;

#pragma warning disable 1591

namespace dorsalin.db
{
/// <summary>
/// Orders content rules by a single named field, for sorting.
/// </summary>
public class DBContentRuleComparator : ChainedComparator
{
    public override int compare(object obj1, object obj2, String field)
    {
        DBContentRule left = (DBContentRule)obj1;
        DBContentRule right = (DBContentRule)obj2;
        if("protocol".Equals(field))
        {
            // Case-insensitive compare, so "AIM" and "aim" count as equal.
            return String.Compare(left.getProtocol(), right.getProtocol(), true);
        }
        if("name".Equals(field))
        {
            return String.Compare(left.getName(), right.getName(), true);
        }
        if("value".Equals(field))
        {
            return String.Compare(left.getValue(), right.getValue(), true);
        }
        if("group".Equals(field))
        {
            return String.Compare(left.getGroup(), right.getGroup(), true);
        }
        log().warn("Could not compare for property : " + field);
        // An unknown field makes every pair compare equal, leaving the order unchanged.
        return 0;
    }
}
}

#pragma warning restore 1591
