/*
 * Orders two HttpProxy records by one named field for a ChainedComparator, returning a negative,
 * zero or positive result.
 */
using System;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db {
public class HttpProxyComparator : ChainedComparator {
    public override int compare(object obj1, object obj2, String field) {
	// Both arguments must be HttpProxy; a non-null object of any other type throws
	// InvalidCastException.
	HttpProxy httpPr1=(HttpProxy)obj1;
	HttpProxy httpPr2=(HttpProxy)obj2;

	if ("enabled".Equals(field)) {
	    // The difference of the converted flags gives the sign of the order.
	    return TypeConv.toInt(httpPr1.getEnabled())-TypeConv.toInt(httpPr2.getEnabled());
	} else if ("realm".Equals(field)) {
	    // Text fields compare case-insensitively, so "Proxy" and "proxy" are equal.
	    return String.Compare(httpPr1.getRealm(), httpPr2.getRealm(), true);
	} else if ("userid".Equals(field)) {
	    return String.Compare(httpPr1.getUserid(), httpPr2.getUserid(), true);
	} else if ("password".Equals(field)) {
	    return String.Compare(httpPr1.getPassword(), httpPr2.getPassword(), true);
	} else if ("server".Equals(field)) {
	    return String.Compare(httpPr1.getServer(), httpPr2.getServer(), true);
	} else if ("port".Equals(field)) {
	    int v1 = httpPr1.getPort();
	    int v2 = httpPr2.getPort();
	    // Compares explicitly instead of returning v1-v2, which could overflow, e.g. int.MinValue
	    // minus 1.
	    if (v1<v2) return -1;
	    else if (v1==v2) return 0;
	    else return 1;
	}
	// An unknown field name is logged and both records count as equal.
	log().warn("Could not compare for property : "+field);
	return 0;
    }
}
}
