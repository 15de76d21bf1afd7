/*
 * Orders DBPeerNameSuffixEnabled objects by enabled for a ChainedComparator; both arguments must
 * be of that type, or the cast throws InvalidCastException.
 */
using System;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBPeerNameSuffixEnabledComparator : ChainedComparator
 {
    public override int compare(object obj1, object obj2, string field)
    {
        DBPeerNameSuffixEnabled o1 = (DBPeerNameSuffixEnabled)obj1;
        DBPeerNameSuffixEnabled o2 = (DBPeerNameSuffixEnabled)obj2;
        if ("enabled".Equals(field))
        {
            return TypeConv.toInt(o1.getEnabled()) - TypeConv.toInt(o2.getEnabled());
        }
        else
        {
            // Other fields are logged and compare as equal.
            this.log().warn("Could not compare for property : " + field);
        }
        return 0;
    }
 }
}
