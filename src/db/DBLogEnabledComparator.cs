/*
 * Orders DBLogEnabled records by a named field for ChainedComparator, with "enabled" as the only
 * field handled.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{

    public class DBLogEnabledComparator : ChainedComparator
    {

        public override int compare(Object obj1, Object obj2, String field)
        {
            // The casts throw InvalidCastException if either argument is another type.
            DBLogEnabled e1 = (DBLogEnabled)obj1;
            DBLogEnabled e2 = (DBLogEnabled)obj2;
            if (("enabled").Equals(field))
            {
                return TypeConv.toInt(e1.getEnabled()) - TypeConv.toInt(e2.getEnabled());
            }
            // An unrecognized field is logged and the result is 0.
            log().warn("Could not compare for property : " + field);
            return 0;
        }
    }
}
