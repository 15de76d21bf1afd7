/*
 * Orders DBConversation0 objects by one named property. from, to and protocol compare
 * case-insensitively through String.Compare, where a null string sorts before any other. The three
 * int fields use a three-way test. Both arguments must be DBConversation0 or the casts throw. An
 * unknown field logs a warning and returns 0.
 */
using System;
using dorsalin.util;
using dorsalin.log;

#pragma warning disable 1591

namespace dorsalin.db
{
public class DBConversation0Comparator : ChainedComparator
{
    public override int compare(object obj1, object obj2, String field)
    {
        DBConversation0 left = (DBConversation0)obj1;
        DBConversation0 right = (DBConversation0)obj2;
        if("protocol".Equals(field))
        {
            return String.Compare(left.getProtocol(), right.getProtocol(), true);
        }
        if("from".Equals(field))
        {
            return String.Compare(left.getFrom(), right.getFrom(), true);
        }
        if("to".Equals(field))
        {
            return String.Compare(left.getTo(), right.getTo(), true);
        }
        if("messageCount".Equals(field))
        {
            // Uses a three-way test rather than subtraction, which can overflow. For example,
            // int.MinValue minus 1 wraps to int.MaxValue and flips the sign of the result.
            int sleft = left.getMessageCount();
            int sright = right.getMessageCount();
            return (sleft<sright) ? -1 : ((sleft==sright) ? 0 : 1);
        }
        if("startTime".Equals(field))
        {
            int sleft = left.getStartTime();
            int sright = right.getStartTime();
            return (sleft<sright) ? -1 : ((sleft==sright) ? 0 : 1);
        }
        if("endTime".Equals(field))
        {
            int sleft = left.getEndTime();
            int sright = right.getEndTime();
            return (sleft<sright) ? -1 : ((sleft==sright) ? 0 : 1);
        }
        log().warn("Could not compare for property : " + field);
        return 0;
    }
}
}

#pragma warning restore 1591
