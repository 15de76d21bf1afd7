using System;
using dorsalin.util;
using dorsalin.log;

#pragma warning disable 1591

namespace dorsalin.db
{
/// <summary>
/// Orders DBConversation objects by one named property. The three strings compare
/// case-insensitively through String.Compare, with null sorting first. The four int fields,
/// including secureMessageCount, use an overflow-free three-way test. Both arguments must be
/// DBConversation or the casts throw. An unknown field logs a warning and returns 0, which is the
/// same result as equal values.
/// </summary>
public class DBConversationComparator : ChainedComparator
{
    public override int compare(object obj1, object obj2, String field)
    {
        DBConversation left = (DBConversation)obj1;
        DBConversation right = (DBConversation)obj2;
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
            // Reads through the lazy getters, so each comparison may load a field from that
            // object's reader.
            int sleft = left.getMessageCount();
            int sright = right.getMessageCount();
            // Avoids subtraction because, for example, int.MinValue minus 1 would wrap to
            // int.MaxValue and report the wrong order.
            return (sleft<sright) ? -1 : ((sleft==sright) ? 0 : 1);
        }
        if("secureMessageCount".Equals(field))
        {
            int sleft = left.getSecureMessageCount();
            int sright = right.getSecureMessageCount();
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
