using System;
using dorsalin.util;

namespace dorsalin.db
{
    /// <summary>
    /// Implementation if the comparator interface for sorting.  The object is expected to be a DBFileTransferMember.
	/// Fields that are allowed for sorting are :
	/// <ul>
    /// <li>protocol
    /// <li>userid
    /// <li>enabled
	/// </ul>
    /// </summary>
    public class DBFileTransferMemberComparator : ChainedComparator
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
		    DBFileTransferMember object1 = (DBFileTransferMember) obj1;
		    DBFileTransferMember object2 = (DBFileTransferMember) obj2;
        
		    // Protocol and userid sort case-insensitively, so "Bob" and "bob" compare as equal.
		    if ("protocol".Equals(field))
        { 	return String.Compare(object1.getProtocol(), object2.getProtocol(), true); } 
        
		    if ("userid".Equals(field))
        { 	return String.Compare(object1.getUserid(), object2.getUserid(), true); } 
        
		    // Booleans map to 0 or 1, so false sorts before true; an unknown field is logged and
		    // returns 0.
		    if ("enabled".Equals(field))
        { 	return TypeConv.toInt(object1.getEnabled()) - TypeConv.toInt(object2.getEnabled()); } 
        
		    log().warn("Could not compare for property : " + field);
		    return 0;
	    }
    }
}
