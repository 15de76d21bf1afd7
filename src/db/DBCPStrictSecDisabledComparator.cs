using System;

using dorsalin.log;
using dorsalin.util;
using dorsalin.db;
namespace dorsalin.db
{
    /// <summary>
    ///  Object comparator for the table 'cp_strict_sec_disabled'
    ///  Useful during search-comparisons etc.
    /// </summary>
    public class DBCPStrictSecDisabledComparator : ChainedComparator
    {
        /// <summary>
        /// See <code>ChainedComparator.compare</code>
        /// </summary>
        public override int compare(Object obj1, Object obj2, String field) {
            // InvalidCastException possible if incorrect objects passed
            DBCPStrictSecDisabled a1 = (DBCPStrictSecDisabled)obj1;
            // Both arguments must be this record type; the cast throws otherwise.
            DBCPStrictSecDisabled a2 = (DBCPStrictSecDisabled)obj2;
            if ("enabled".Equals(field)) {
                // The converted values are subtracted, so with false as 0 and true as 1 the result
                // is -1, 0 or 1.
                return TypeConv.toInt(a1.getEnabled()) - TypeConv.toInt(a2.getEnabled());
            }
            // An unknown field compares as equal, so the sort falls through to other keys.
            log().warn("Could not compare for property : " + field); return 0;
        }
    }
}
