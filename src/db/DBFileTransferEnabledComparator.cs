using System;
using dorsalin.util;

namespace dorsalin.db
{
    /// <summary>
    /// Implementation if the comparator interface for sorting.  The object is expected to be a DBFileTransferEnabled.
	/// Fields that are allowed for sorting are :
	/// <ul>
    /// <li>enabled
	/// </ul>
    /// </summary>
    public class DBFileTransferEnabledComparator : ChainedComparator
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
		    DBFileTransferEnabled object1 = (DBFileTransferEnabled) obj1;
		    DBFileTransferEnabled object2 = (DBFileTransferEnabled) obj2;
        
		    // false sorts before true; an unknown field is logged and compares as equal.
		    if ("enabled".Equals(field))
        { 	return TypeConv.toInt(object1.getEnabled()) - TypeConv.toInt(object2.getEnabled()); } 
        
		    log().warn("Could not compare for property : " + field);
		    return 0;
	    }
    }
}
