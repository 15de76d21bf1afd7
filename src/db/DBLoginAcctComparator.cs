/*
 * Orders DBLoginAcct records by any one of its five fields, named as in PROPERTY_NAMES. The four
 * strings compare case-insensitively and dirType compares numerically.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{

    public class DBLoginAcctComparator : ChainedComparator
    {

        public override int compare(Object obj1, Object obj2, String field)
        {
            DBLoginAcct e1 = (DBLoginAcct)obj1;
            DBLoginAcct e2 = (DBLoginAcct)obj2;
            if (("userID").Equals(field))
            {
                // A null value sorts before any string, and two nulls are equal.
                return String.Compare(e1.getUserID(), e2.getUserID(), true);
            }
            if (("password").Equals(field))
            {
                return String.Compare(e1.getPassword(), e2.getPassword(), true);
            }
            if (("name").Equals(field))
            {
                return String.Compare(e1.getName(), e2.getName(), true);
            }
            if (("dirID").Equals(field))
            {
                return String.Compare(e1.getDirID(), e2.getDirID(), true);
            }
            if (("dirType").Equals(field))
            {
                int i1 = e1.getDirType();
                int i2 = e2.getDirType();
                // Explicit comparisons instead of subtraction keep the sign right for extreme
                // values, such as int.MinValue against 1.
                return i1 < i2 ? - 1 : (i1 == i2 ? 0 : 1);
            }
            // Unknown names are logged and reported as equal.
            log().warn("Could not compare for property : " + field);
            return 0;
        }
    }
}
