/*
 * Orders DBLoginAcctsEnabled records by a named field for ChainedComparator, and only "enabled" is
 * recognized.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{

    public class DBLoginAcctsEnabledComparator : ChainedComparator
    {

        public override int compare(Object obj1, Object obj2, String field)
        {
            // These casts throw InvalidCastException when either argument is not a
            // DBLoginAcctsEnabled.
            DBLoginAcctsEnabled e1 = (DBLoginAcctsEnabled)obj1;
            DBLoginAcctsEnabled e2 = (DBLoginAcctsEnabled)obj2;
            if (("enabled").Equals(field))
            {
                return TypeConv.toInt(e1.getEnabled()) - TypeConv.toInt(e2.getEnabled());
            }
            // Any other field is logged and the two records compare as equal.
            log().warn("Could not compare for property : " + field);
            return 0;
        }
    }
}
