/*
 * Orders DBPresenceEnabled records by the enabled flag, using the difference of the two
 * TypeConv.toInt values.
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
public class DBPresenceEnabledComparator : ChainedComparator
{

    public override int compare(object obj1,object obj2 , string field) {
        DBPresenceEnabled o1 = (DBPresenceEnabled)obj1;
        DBPresenceEnabled o2 = (DBPresenceEnabled)obj2;
        if ("enabled".Equals(field))
            return TypeConv.toInt(o1.getEnabled()) - TypeConv.toInt(o2.getEnabled());

        // Any field other than enabled is logged and treated as equal.
        log().warn("Could not compare for property : "+field);
        return 0;
    }
}
}
