/*
 * Orders DBNameValue objects by name or by value for a ChainedComparator, comparing the
 * padding-stripped strings case-insensitively with String.Compare.
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBNameValueComparator : ChainedComparator
 {
    public override int compare(object obj1, object obj2, string field)
    {
        DBNameValue o1 = (DBNameValue)obj1;
        DBNameValue o2 = (DBNameValue)obj2;
        if ("name".Equals(field))
        {
            return String.Compare(o1.getName(), o2.getName(), true);
        }
        else
        if ("value".Equals(field))
        {
            return String.Compare(o1.getValue(), o2.getValue(), true);
        }
        else
        {
            // Any other field name is logged, and the pair counts as equal.
            this.log().warn("Could not compare for property : " + field);
        }
        return 0;
    }
 }
}
