/*
 * Orders Socks5Proxy objects by one named property; both arguments must be Socks5Proxy, or the
 * casts throw.
 */
using System;
using dorsalin.util;
using dorsalin.log;

namespace dorsalin.db
{
  public class Socks5ProxyComparator : ChainedComparator {
    public override int compare(object obj1, object obj2, string field) {
      Socks5Proxy o1 = (Socks5Proxy) obj1;
      Socks5Proxy o2 = (Socks5Proxy) obj2;

      // enabled compares as the difference of the TypeConv.toInt values; userid, password and
      // server compare case-insensitively.
      if ("enabled".Equals(field))
        return TypeConv.toInt(o1.getEnabled()) -
               TypeConv.toInt(o2.getEnabled());
      else
      if ("userid".Equals(field))
        return String.Compare(o1.getUserid(), o2.getUserid(), true);
      else
      if ("password".Equals(field))
        return String.Compare(o1.getPassword(), o2.getPassword(), true);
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
