/*
 * Orders DBPresenceStatus records by one named field: the three strings case-insensitively, time
 * numerically, and standard by the difference of TypeConv.toInt values.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Resources;
using System.Collections.Generic;

using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

using Comparator = System.Collections.IComparer;

namespace dorsalin.db {
public class DBPresenceStatusComparator : ChainedComparator
{

    public override int compare(object obj1,object obj2 , string field) {
        DBPresenceStatus o1 = (DBPresenceStatus)obj1;
        DBPresenceStatus o2 = (DBPresenceStatus)obj2;
        if ("identifiedBy".Equals(field))
            return (String.Compare(o1.getIdentifiedBy(),o2.getIdentifiedBy(),true));

        // The branches give -1, 0 or 1 without subtraction, so large times of opposite sign cannot
        // overflow.
        if ("time".Equals(field)) {
            int i1 = o1.getTime();
            int i2 = o2.getTime();
            if (i1 <= i2)
                return (i1 == i2 ? 0 : -1);
            return 1;
        }

        if ("status".Equals(field))
            return (String.Compare(o1.getStatus(),o2.getStatus(),true));

        if ("description".Equals(field))
            return (String.Compare(o1.getDescription(),o2.getDescription(),true));

        if ("standard".Equals(field))
            return TypeConv.toInt(o1.getStandard()) - TypeConv.toInt(o2.getStandard());

        // An unknown field is logged and the pair is treated as equal.
        log().warn("Could not compare for property : "+field);
        return 0;
    }
}
}
