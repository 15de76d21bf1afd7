using System;
using System.Text;
using System.Collections;

using dorsalin.log;
using dorsalin.util;
using dorsalin.db;
namespace dorsalin.db
{
    /// <summary>
    ///  Object mapping for the table 'cp_strict_sec_enabled'
    /// </summary>
    public class DBCPStrictSecEnabled : LogCapability, DBIFeatureEnabled, AppDBObject
    {
        /// <summary>
        /// Must match the length of PROPERTY_NAMES and the field indexes used with the reader and
        /// writer, since getPropertyCount reports it and the writer is sized from it.
        /// </summary>
        private const int FIELDCOUNT = 1;
        /// <summary>
        /// Written into every commit through setTypeCode; each record class here uses its own code.
        /// </summary>
        public const byte TYPE = 34;

        /// <summary>
        /// Null for a record not yet stored; commit then creates a new row instead of writing at
        /// the reader's ID.
        /// </summary>
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;
        private bool enabled;
        /// <summary>
        /// One bit per field: set once the field holds a value read from the reader or set by the
        /// caller, so a getter never goes back to the reader and never overwrites a pending change.
        /// </summary>
        private BitArray fieldsRead = new BitArray(FIELDCOUNT);

        public DBCPStrictSecEnabled(DBRObject reader,
                                    DBWObject writer,
                                    int id,
                                    DBCommitCallback commitCallback)
        {
            this.reader = reader;
            this.writer = writer;
            this.id = id;
            this.commitCallback = commitCallback;
        }

        /// <summary>
        ///  Return the ID associated with this object
        /// </summary>
        /// <returns>the ID</returns>
        public int getID() { return id; }
        /// <summary>
        ///  Return the type associated with this object
        /// </summary>
        /// <returns>the type code</returns>
        public byte getType() { return TYPE; }
        /// <summary>
        ///  Return the type associated with this object
        /// </summary>
        /// <returns>the type code</returns>
        public byte getTypeCode() { return TYPE; }
        /// <returns>the value of 'enabled'.
        /// (wrapper for getEnabled)
        /// </returns>
        public bool isEnabled() { return getEnabled(); }
        /// <summary>
        ///  Get the value of the field 'enabled'
        /// </summary>
        /// <returns>the value of 'enabled'</returns>
        public bool getEnabled() {
            // A field that was set is already marked read, so this returns the buffered value and
            // not the stored one.
            if (fieldsRead.Get(0)) { return enabled; }
            // The bit is set before the read, so if getBoolean throws the field later reads as
            // false.
            fieldsRead.Set(0, true);
            enabled = reader.getBoolean(0);
            return enabled;
        }
        /// <summary>
        ///  Set the value of the field 'enabled'
        /// </summary>
        /// <param name="enabled">the new value</param
        /// <returns>this</returns>
        public DBIFeatureEnabled setEnabled(bool enabled) {
            // initWriter must run before the field is assigned, because initWriter itself calls
            // setEnabled with the source value and would overwrite the new one.
            initWriter();
            this.enabled = enabled;
            writer.setBoolean(0, enabled);
            fieldsRead.Set(0, true);
            return this;
        }
        /// <summary>
        ///  Read all properties of this for later use
        /// </summary>
        /// <returns>this</returns>
        public AppDBObject readAll() {
            getEnabled();
            return this;
        }
        /// <summary>
        ///  Copy the values from <code>src</code>
        ///  to this
        /// </summary>
        /// <param name="src">object from where the values are to be copied</param>
        /// <returns>this</returns>
        public DBCPStrictSecEnabled copy(DBCPStrictSecEnabled src) {
            // Has an effect only before the first change; once this object has set a field,
            // copying from src does nothing until discardChanges.
            initWriter(src);
            return this;
        }
        /// <summary>
        ///  Initialize the writer to blank values
        /// </summary>
        private void initWriter() {
            initWriter(this);
        }
        /// <summary>
        ///  Initialize the writer with the values in <code>src</code>
        /// </summary>
        /// <param name="src">the source objects values</param>
        private void initWriter(DBCPStrictSecEnabled src) {
            // Guards against recursion: the setters called below call initWriter again and return
            // here.
            if (initWriterDone) { return; }
            // The field count is set before the guard flag so the setters called below write into
            // a sized buffer.
            writer.setFieldCount(FIELDCOUNT);
            // The flag is set before the setters run; setting it later would let each setter
            // re-enter and fill the writer again.
            initWriterDone = true;
            // With no stored row to copy from, every field starts at its blank value.
            if (src.reader == null) {
                setEnabled(false);
                return;
            }
            setEnabled(src.getEnabled());
        }
        public AppDBObject discardChanges() {
            // The flag and the read marks are reset: the writer buffer and the cached value are
            // kept, but the next getEnabled or initWriter takes the stored value again.
            initWriterDone = false;
            if (reader != null) fieldsRead.SetAll(false);
            return this;
        }
        /// <summary>
        /// Commit the changes to DB.
        /// If this was an existing object, it will be updated,
        /// else will be created new.
        /// </summary>
        /// <returns>this</returns>
        public AppDBObject commit() {
            // A commit with no prior set still fills every writer field, either from the stored
            // row or from blank values.
            initWriter();
            writer.setTypeCode(getTypeCode());
            if (reader != null) {
                // Existing rows are rewritten at the reader's ID, and the commit callback is not
                // called on this path.
                writer.createAt(reader.getID());
                return this;
            }
            writer.create();
            if (commitCallback != null) {
                // Only a newly created record notifies the callback.
                commitCallback.commitDone(this);
            }
            return this;
        }
        /// <summary>
        /// Order must match the field indexes used with the reader and writer.
        /// </summary>
        private static String[]  PROPERTY_NAMES = {"enabled"};
        /// <summary>
        ///  Return an array of accessible property names
        /// </summary>
        /// <returns>an array of accessible property names</returns>
        public String[] getPropertyNames() { return PROPERTY_NAMES; }
        /// <summary>
        ///  Return the number of accessible properties
        /// </summary>
        /// <returns>the number of accessible properties</returns>
        public int getPropertyCount() { return FIELDCOUNT; }
        /// <summary>
        ///  Set the specified property to the specified value
        /// </summary>
        /// <param name="name">the property to set</param>
        /// <param name="value">the value to set it to</param>
        /// <returns>this</returns>
        public AppDBObject set(String name, String value) {
            if ("enabled".Equals(name)) {
                setEnabled(TypeConv.toBoolean(value)); return this;
            }
            // An unknown name is logged and ignored, so a misspelled property changes nothing and
            // raises no error.
            log().warn("Could not setProperty : " + name + "=" + value);
            return this;
        }
        /// <summary>
        ///  Get the value of the specified peoperty
        /// </summary>
        /// <param name="name">the name of the property</param>
        /// <returns>the value</returns>
        public String get(String name) {
            if ("enabled".Equals(name)) {
                return TypeConv.toString(getEnabled());
            }
            // Callers must handle null for an unknown name.
            log().warn("Could not getProperty : " + name); return null;
        }
        /// <summary>
        ///  String representation of this object.
        /// </summary>
        /// <returns>String repr. of this</returns>
        public override String ToString() {
            StringBuilder buff = new StringBuilder();
            buff.Append("id=0x" + Helper.toHexString(id));
            // Uses the cached field without reading it, so a field never read or set shows false.
            buff.Append(", enabled=" + enabled);
            return buff.ToString();
        }
        
    }
}
