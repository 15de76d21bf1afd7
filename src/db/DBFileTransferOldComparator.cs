using System;
using dorsalin.util;

namespace dorsalin.db
{
    /// <summary>
    /// Implementation if the comparator interface for sorting.  The object is expected to be a DBFileTransferOld.
	/// Fields that are allowed for sorting are :
	/// <ul>
    /// <li>protocol
    /// <li>from
    /// <li>to
    /// <li>file
    /// <li>directory
    /// <li>time
    /// <li>size
    /// <li>timeTaken
    /// <li>secure
    /// <li>upload
    /// <li>allowed
	/// </ul>
    /// </summary>
    public class DBFileTransferOldComparator : ChainedComparator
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
		    DBFileTransferOld first = (DBFileTransferOld) obj1;
		    DBFileTransferOld second = (DBFileTransferOld) obj2;
        
		    // String comparisons ignore case.
		    if ("protocol".Equals(field))
        { 	return String.Compare(first.getProtocol(), second.getProtocol(), true); } 
        
		    if ("from".Equals(field))
        { 	return String.Compare(first.getFrom(), second.getFrom(), true); } 
        
		    if ("to".Equals(field))
        { 	return String.Compare(first.getTo(), second.getTo(), true); } 
        
		    if ("file".Equals(field))
        { 	return String.Compare(first.getFile(), second.getFile(), true); } 
        
		    if ("directory".Equals(field))
        { 	return String.Compare(first.getDirectory(), second.getDirectory(), true); } 
        
		    if ("time".Equals(field))
        { 
            // Explicit comparison returns -1, 0 or 1. Subtracting, for example int.MaxValue -
            // (-1), would overflow and give a wrong sign.
            int ours = first.getTime(), theirs = second.getTime();
            if (ours > theirs) return 1;
            else if (ours == theirs) return 0;
            else return -1;
        } 
        
		    if ("size".Equals(field))
        { 
            int ours = first.getSize(), theirs = second.getSize();
            if (ours > theirs) return 1;
            else if (ours == theirs) return 0;
            else return -1;
        } 
        
		    if ("timeTaken".Equals(field))
        { 
            int ours = first.getTimeTaken(), theirs = second.getTimeTaken();
            if (ours > theirs) return 1;
            else if (ours == theirs) return 0;
            else return -1;
        } 
        
		    // Booleans map to 0 or 1, so false sorts before true.
		    if ("secure".Equals(field))
        { 	return TypeConv.toInt(first.getSecure()) - TypeConv.toInt(second.getSecure()); } 
        
		    if ("upload".Equals(field))
        { 	return TypeConv.toInt(first.getUpload()) - TypeConv.toInt(second.getUpload()); } 
        
		    if ("allowed".Equals(field))
        { 	return TypeConv.toInt(first.getAllowed()) - TypeConv.toInt(second.getAllowed()); } 
        
		    // An unknown field is logged and the result is 0, so such a sort leaves the order
		    // unchanged.
		    log().warn("Could not compare for property : " + field);
		    return 0;
	    }
    }
}
