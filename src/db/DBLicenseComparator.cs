/*
 * Orders DBLicense records by a named field, and "license" is the only field it recognizes.
 */
using System;
using dorsalin.util;

namespace dorsalin.db
{

    public class DBLicenseComparator : ChainedComparator
    {

        public override int compare(Object obj1, Object obj2, String field)
        {
            DBLicense e1 = (DBLicense)obj1;
            DBLicense e2 = (DBLicense)obj2;
            if (("license").Equals(field))
            {
                // String.Compare with ignoreCase true treats "abc" and "ABC" as equal, and a null
                // license sorts before any non-null one.
                return String.Compare(e1.getLicense(), e2.getLicense(), true);
            }
            log().warn("Could not compare for property : " + field);
            return 0;
        }
    }
}
