/*
 * Orders DBPresence records by one named field: protocol and buddy compare case-insensitively with
 * String.Compare, and count, startTime and endTime compare numerically.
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
public class DBPresenceComparator : ChainedComparator
{

    /// <summary>
    /// Casting both arguments throws InvalidCastException for any other type; values come from the
    /// lazy getters.
    /// </summary>
    public override int compare(object obj1,object obj2 , string field) {
        DBPresence o1 = (DBPresence)obj1;
        DBPresence o2 = (DBPresence)obj2;
        if ("protocol".Equals(field))
            return (String.Compare(o1.getProtocol(),o2.getProtocol(),true));

        if ("buddy".Equals(field))
            return (String.Compare(o1.getBuddy(),o2.getBuddy(),true));

        if ("count".Equals(field)) {
            int i1 = o1.getCount();
            int i2 = o2.getCount();
            // Branching instead of subtracting returns -1, 0 or 1 without overflow; for example,
            // count 5 against 9 gives -1.
            if (i1 <= i2)
                return (i1 == i2 ? 0 : -1);
            return 1;
        }

        if ("startTime".Equals(field)) {
            int i1 = o1.getStartTime();
            int i2 = o2.getStartTime();
            if (i1 <= i2)
                return (i1 == i2 ? 0 : -1);
            return 1;
        }

        if ("endTime".Equals(field)) {
            int i1 = o1.getEndTime();
            int i2 = o2.getEndTime();
            if (i1 <= i2)
                return (i1 == i2 ? 0 : -1);
            return 1;
        }

        // Unknown fields are logged and the pair is treated as equal.
        log().warn("Could not compare for property : "+field);
        return 0;
    }
}
}
