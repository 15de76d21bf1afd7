/*
 * Orders Socks4Proxy objects by one named property; both arguments must be Socks4Proxy, or the
 * casts throw.
 */
using System;
using dorsalin.util;
using dorsalin.log;

namespace dorsalin.db
{
  public class Socks4ProxyComparator : ChainedComparator {
    public override int compare(object obj1, object obj2, string field) {
      Socks4Proxy o1 = (Socks4Proxy) obj1;
      Socks4Proxy o2 = (Socks4Proxy) obj2;

      if ("enabled".Equals(field))
        return TypeConv.toInt(o1.getEnabled()) -
               TypeConv.toInt(o2.getEnabled());
      else
      if ("server".Equals(field))
        return String.Compare(o1.getServer(), o2.getServer(), true);
      else
      if ("port".Equals(field)) {
        // Ports yield -1, 0 or 1 by comparison instead of a subtraction.
        int  j = o1.getPort();
        int  k = o2.getPort();
        if (j > k)
          return 1;
        else
        if (j == k)
          return 0;
        else
          return -1;
      } else {
        // An unknown field makes the two objects rank as equal.
        log().warn("Could not compare for property : "+field);
        return 0;
      }
    }
  }
}
