/*
 * Orders DBContentRuleOld objects by one named property. Strings compare case-insensitively
 * through String.Compare, pattern uses a three-way test, and false sorts before true for flags.
 * Both arguments must be DBContentRuleOld or the casts throw. An unknown field logs a warning and
 * counts as equal.
 */
using System;
using dorsalin.util;
using dorsalin.log;

#pragma warning disable 1591

namespace dorsalin.db
{
public class DBContentRuleOldComparator : ChainedComparator
{
    public override int compare(object obj1, object obj2, String field)
    {
        DBContentRuleOld left = (DBContentRuleOld)obj1;
        DBContentRuleOld right = (DBContentRuleOld)obj2;
        if("protocol".Equals(field))
        {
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
        if("pattern".Equals(field))
        {
            // Avoids subtraction, which can overflow. For example, int.MinValue minus 1 wraps to
            // int.MaxValue and would give the wrong sign.
            int sleft = left.getPattern();
            int sright = right.getPattern();
            return (sleft<sright) ? -1 : ((sleft==sright) ? 0 : 1);
        }
        if("notif".Equals(field))
        {
            return TypeConv.toInt(left.getNotif()) - TypeConv.toInt(right.getNotif());
        }
        if("block".Equals(field))
        {
            return TypeConv.toInt(left.getBlock()) - TypeConv.toInt(right.getBlock());
        }
        log().warn("Could not compare for property : " + field);
        return 0;
    }
}
}

#pragma warning restore 1591
