using System;
using dorsalin.util;

namespace dorsalin.db
{
    /// <summary>
    /// Implementation if the comparator interface for sorting.  The object is expected to be a DBFileTransfer.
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
    public class DBFileTransferComparator : ChainedComparator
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
		    DBFileTransfer object1 = (DBFileTransfer) obj1;
		    DBFileTransfer object2 = (DBFileTransfer) obj2;
        
		    // String comparisons ignore case, so "Alice" and "alice" compare as equal.
		    if ("protocol".Equals(field))
        { 	return String.Compare(object1.getProtocol(), object2.getProtocol(), true); } 
        
		    if ("from".Equals(field))
        { 	return String.Compare(object1.getFrom(), object2.getFrom(), true); } 
        
		    if ("to".Equals(field))
        { 	return String.Compare(object1.getTo(), object2.getTo(), true); } 
        
		    if ("file".Equals(field))
        { 	return String.Compare(object1.getFile(), object2.getFile(), true); } 
        
		    if ("directory".Equals(field))
        { 	return String.Compare(object1.getDirectory(), object2.getDirectory(), true); } 
        
		    if ("time".Equals(field))
        { 
            // Explicit comparison returns -1, 0 or 1 and avoids the overflow a subtraction would
            // cause at int extremes.
            int t1 = object1.getTime(), t2 = object2.getTime();
            if (t1 > t2) return 1;
            else if (t1 == t2) return 0;
            else return -1;
        } 
        
		    if ("size".Equals(field))
        { 
            int s1 = object1.getSize(), s2 = object2.getSize();
            if (s1 > s2) return 1;
            else if (s1 == s2) return 0;
            else return -1;
        } 
        
		    if ("timeTaken".Equals(field))
        { 
            int t1 = object1.getTimeTaken(), t2 = object2.getTimeTaken();
            if (t1 > t2) return 1;
            else if (t1 == t2) return 0;
            else return -1;
        } 
        
		    // Booleans compare as 0 or 1, so false sorts before true.
		    if ("secure".Equals(field))
        { 	return TypeConv.toInt(object1.getSecure()) - TypeConv.toInt(object2.getSecure()); } 
        
		    if ("upload".Equals(field))
        { 	return TypeConv.toInt(object1.getUpload()) - TypeConv.toInt(object2.getUpload()); } 
        
		    if ("allowed".Equals(field))
        { 	return TypeConv.toInt(object1.getAllowed()) - TypeConv.toInt(object2.getAllowed()); } 
        
		    // An unknown field is logged and the two objects are treated as equal.
		    log().warn("Could not compare for property : " + field);
		    return 0;
	    }
    }
}
