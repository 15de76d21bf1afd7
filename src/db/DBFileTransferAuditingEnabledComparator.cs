using System;
using dorsalin.util;

namespace dorsalin.db
{
    /// <summary>
    /// Implementation if the comparator interface for sorting.  The object is expected to be a DBFileTransferAuditingEnabled.
	/// Fields that are allowed for sorting are :
	/// <ul>
    /// <li>enabled
	/// </ul>
    /// </summary>
    public class DBFileTransferAuditingEnabledComparator : ChainedComparator
    {	
        /// <summary>
        /// Compares the fields between two objects.
        /// </summary>
        /// <param name="obj1">The first object (or ours).</param>
        /// <param name="obj2">The second object (or theirs).</param>
        /// <param name="field">The property field.</param>
        /// <returns></returns>
        public override int compare(Object obj1, Object obj2, String field)
	    {
		    DBFileTransferAuditingEnabled object1 = (DBFileTransferAuditingEnabled) obj1;
		    DBFileTransferAuditingEnabled object2 = (DBFileTransferAuditingEnabled) obj2;
        
		    // false sorts before true: the result is -1, 0 or 1. An unknown field is logged and
		    // treated as equal.
		    if ("enabled".Equals(field))
        { 	return TypeConv.toInt(object1.getEnabled()) - TypeConv.toInt(object2.getEnabled()); } 
        
		    log().warn("Could not compare for property : " + field);
		    return 0;
	    }
    }
}
