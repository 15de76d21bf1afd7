/*
 * Orders DBPOP3ProxyServer records by one named field for ChainedComparator: the three strings
 * compare case-insensitively, ports numerically and the two flags by the difference of their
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
public class DBPOP3ProxyServerComparator : ChainedComparator
{

    /// <summary>
    /// Both arguments are cast, so any other type throws InvalidCastException; values come from the
    /// lazy getters.
    /// </summary>
    public override int compare(object obj1,object obj2 , string field) {
        DBPOP3ProxyServer o1 = (DBPOP3ProxyServer)obj1;
        DBPOP3ProxyServer o2 = (DBPOP3ProxyServer)obj2;
        if ("remoteHostname".Equals(field))
            return (String.Compare(o1.getRemoteHostname(),o2.getRemoteHostname(),true));

        if ("remoteAddress".Equals(field))
            return (String.Compare(o1.getRemoteAddress(),o2.getRemoteAddress(),true));

        if ("remotePort".Equals(field)) {
            int i1 = o1.getRemotePort();
            int i2 = o2.getRemotePort();
            // Explicit branches give -1, 0 or 1 without subtracting, so a pair such as
            // int.MinValue against 1 cannot overflow into a wrong sign.
            if (i1 <= i2)
                return (i1 == i2 ? 0 : -1);
            return 1;
        }

        if ("localPort".Equals(field)) {
            int i1 = o1.getLocalPort();
            int i2 = o2.getLocalPort();
            if (i1 <= i2)
                return (i1 == i2 ? 0 : -1);
            return 1;
        }

        if ("accounts".Equals(field))
            return (String.Compare(o1.getAccounts(),o2.getAccounts(),true));

        if ("encrypt".Equals(field))
            return TypeConv.toInt(o1.getEncrypt()) - TypeConv.toInt(o2.getEncrypt());

        if ("decrypt".Equals(field))
            return TypeConv.toInt(o1.getDecrypt()) - TypeConv.toInt(o2.getDecrypt());

        // An unknown field is logged and returns 0, so the pair counts as equal.
        log().warn("Could not compare for property : "+field);
        return 0;
    }
}
}
