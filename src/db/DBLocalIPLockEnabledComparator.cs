/*
 * Orders DBLocalIPLockEnabled records by a named field for ChainedComparator, and only "enabled"
 * is recognized.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{

    public class DBLocalIPLockEnabledComparator : ChainedComparator
    {

        public override int compare(Object obj1, Object obj2, String field)
        {
            // Both casts throw InvalidCastException when an argument is not a
            // DBLocalIPLockEnabled.
            DBLocalIPLockEnabled e1 = (DBLocalIPLockEnabled)obj1;
            DBLocalIPLockEnabled e2 = (DBLocalIPLockEnabled)obj2;
            if (("enabled").Equals(field))
            {
                return TypeConv.toInt(e1.getEnabled()) - TypeConv.toInt(e2.getEnabled());
            }
            // Other field names are logged and the records are reported as equal.
            log().warn("Could not compare for property : " + field);
            return 0;
        }
    }
}
