/*
 * Keeps two generations of entries under a lock on the instance. Puts go to the primary table and
 * lookups fall back to the secondary. compact makes the current primary the secondary and starts
 * an empty primary, so an entry not put again before the next compact is dropped then.
 */
using System;
using System.Collections;
using dorsalin.log;

namespace dorsalin.util {

public class DoubleMap : LogCapability {

    //--------------------------------
    // instance members
    //--------------------------------
    private Hashtable primary = new Hashtable();
    private Hashtable secondary = new Hashtable();

    public void put(Object k, Object v) {
        lock(this) {
            primary[k] = v;
        }
    }

    public Object get(Object k) {
        lock(this) {
            Object o = primary[k];
            // A key in the primary shadows any older value for it in the secondary, and a null
            // value counts as absent.
            if (null == o) o = secondary[k];
            return o;
        }
    }

    public Object remove(Object k) {
        lock(this) {
            Object o = primary[k];
            if (null != o) primary.Remove(k);
            Object s = secondary[k];
            if (null != s) secondary.Remove(k);
            // Removes the key from both tables and returns the primary value if there was one,
            // otherwise the secondary one.
            if (null == o) o = s;
            return o;
        }
    }

    // change the secondary with the primary, and clear the primary
    public void compact() {
        lock(this) {
            // The old secondary is discarded here; lookups do not move entries back into the
            // primary.
            secondary = primary;
            primary = new Hashtable();
        }
    }
    
}

}
