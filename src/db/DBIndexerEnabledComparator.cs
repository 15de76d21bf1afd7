/*
 * Orders DBIndexerEnabled records by a named field for ChainedComparator, and "enabled" is the
 * only field handled.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{

    public class DBIndexerEnabledComparator : ChainedComparator
    {

        public override int compare(Object obj1, Object obj2, String field)
        {
            // The casts throw InvalidCastException if either object is not a DBIndexerEnabled.
            DBIndexerEnabled e1 = (DBIndexerEnabled)obj1;
            DBIndexerEnabled e2 = (DBIndexerEnabled)obj2;
            if (("enabled").Equals(field))
            {
                return TypeConv.toInt(e1.getEnabled()) - TypeConv.toInt(e2.getEnabled());
            }
            // An unknown field name is logged and both records count as equal.
            log().warn("Could not compare for property : " + field);
            return 0;
        }
    }
}
