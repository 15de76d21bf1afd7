/*
 * Keeps a set of objects as the keys of a Hashtable, with a cached array of them as strings. add
 * and remove drop the cache, so strValues rebuilds it on its next call.
 */
using System;
using System.Collections;

namespace dorsalin.util  {
    public class CollSet {
        //------------------------------------------------------------------------
        private Hashtable map = new Hashtable();
        private String[]  m_strValues = null;

	    public CollSet add(Object v) {
            // The stored value is non-null, which is what contains tests for.
            map[v] = "";
            m_strValues = null;
            return this;
        }
        
        public void remove(Object k) {
            map.Remove(k);
            m_strValues = null;
        }
        
        public bool contains(Object k) {
            return (null!=map[k]);
        }
                
        public String[] strValues() {
            if (null==m_strValues) {
                String[] s = new String[map.Count];
                // Every member must be a string for this copy to succeed. Hashtable gives no fixed
                // order, and the cached array is shared by all callers until the next change.
                map.Keys.CopyTo(s, 0);
                m_strValues = s; 
            }
            return m_strValues;
        }

    } // CollSet   
} // namespace
