/*
 * Compares two DBEmailNotif records by one named field, reading each value through its getter.
 * Text fields compare case-insensitively after the getters strip space padding, freq compares
 * numerically, and an unknown field logs a warning and returns 0.
 */
using System;

using dorsalin.log;
using dorsalin.util;
using dorsalin.db;
namespace dorsalin.db
{
    /// <summary>
    ///  Object comparator for the table 'email_notif'
    ///  Useful during search-comparisons etc.
    /// </summary>
    public class DBEmailNotifComparator : ChainedComparator
    {
        /// <summary>
        /// See <code>ChainedComparator.compare</code>
        /// </summary>
        public override int compare(Object obj1, Object obj2, String field) {
            // InvalidCastException possible if incorrect objects passed
            DBEmailNotif a1 = (DBEmailNotif)obj1;
            DBEmailNotif a2 = (DBEmailNotif)obj2;
            // Passing true ignores case, so "Mail" and "mail" return 0.
            if ("server".Equals(field)) {
                return string.Compare(a1.getServer(), a2.getServer(), true);
            }
            if ("from".Equals(field)) {
                return string.Compare(a1.getFrom(), a2.getFrom(), true);
            }
            if ("to".Equals(field)) {
                return string.Compare(a1.getTo(), a2.getTo(), true);
            }
            if ("subject".Equals(field)) {
                return string.Compare(a1.getSubject(), a2.getSubject(), true);
            }
            if ("freq".Equals(field)) {
                int i1 = a1.getFreq();
                int i2 = a2.getFreq();
                // Explicit comparisons instead of i1 - i2 keep values like int.MinValue and 1 from
                // overflowing into a wrong sign.
                if (i1 > i2) { return 1; } if (i1 == i2) { return 0; } return -1;
            }
            if ("freqqual".Equals(field)) {
                return string.Compare(a1.getFreqqual(), a2.getFreqqual(), true);
            }
            if ("rules".Equals(field)) {
                return string.Compare(a1.getRules(), a2.getRules(), true);
            }
            // Returning 0 makes an unknown field rank both objects as equal.
            log().warn("Could not compare for property : " + field); return 0;
        }
    }
}
