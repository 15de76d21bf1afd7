/*
 * Orders DBIPACLEnabled records by a named field for ChainedComparator, and only "enabled" is
 * recognized.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{

    public class DBIPACLEnabledComparator : ChainedComparator
    {

        public override int compare(Object obj1, Object obj2, String field)
        {
            // These casts throw InvalidCastException when either argument is of another type.
            DBIPACLEnabled e1 = (DBIPACLEnabled)obj1;
            DBIPACLEnabled e2 = (DBIPACLEnabled)obj2;
            if (("enabled").Equals(field))
            {
                return TypeConv.toInt(e1.getEnabled()) - TypeConv.toInt(e2.getEnabled());
            }
            // Any other field name is logged and reported as equal.
            log().warn("Could not compare for property : " + field);
            return 0;
        }
    }
}
