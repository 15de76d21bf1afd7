/*
 * Wraps one stored record holding a single boolean, which is read lazily through a reader and
 * written through a writer, and adds a comparator on that boolean. The getter caches the stored
 * value on first use. The setter copies the current value into the writer before writing the new
 * one. commit differs from the member records: an object loaded from storage is written back at
 * the reader's record id, and only an object with no reader creates a new record and fires the
 * callback.
 */
namespace dorsalin.db
{
    using System;
    using System.Collections;
    using System.Text;
    using dorsalin.log;
    using dorsalin.util;

    public class DBLoginACLEnabled : LogCapability, DBIFeatureEnabled, AppDBObject
    {
        #region Instance Variables
        private const int FIELDCOUNT = 1;
        public const byte TYPE = 64;

        /// <summary>
        /// Null for a new record. commit also checks it to choose between writing in place and
        /// creating a new record.
        /// </summary>
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone = false;

        private DBCommitCallback commitCallback;

        private bool enabled;

        /// <summary>
        /// A single bit that tracks whether enabled has been cached or set.
        /// </summary>
        BitArray fieldsRead = new BitArray(FIELDCOUNT);
        #endregion

        #region Constructors
        
        public DBLoginACLEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
        {
            this.reader = reader;
            this.writer = writer;
            this.id = id;
            this.commitCallback = commitCallback;
        }
        #endregion
        
        #region AppDBObject Implementation
        public int getID()
        {
            return this.id;
        }
        public byte getType()
        {
            return TYPE;
        }
        public byte getTypeCode()
        {
            return TYPE;
        }
        
        public bool isEnabled()
        {
            return getEnabled();
        }
        public bool getEnabled()
        {
            // The first call reads slot 0 from the reader. A new record with no reader needs
            // setEnabled before this is called.
            if (fieldsRead.Get(0))
            {
                return this.enabled;
            }

            fieldsRead.Set(0, true);
            this.enabled = this.reader.getBoolean(0);
            return this.enabled;
        }
        public DBIFeatureEnabled  setEnabled( bool enabled)
        {
        	// Priming before the assignment lets the new value overwrite the copied stored value
        	// in slot 0.
        	initWriter();
        	this.enabled = enabled;
            this.writer.setBoolean(0, enabled);
			this.fieldsRead.Set(0, true);
            return this;
        }

        public AppDBObject readAll()
        {
            getEnabled();
            return this;
        }

        public DBLoginACLEnabled copy(DBLoginACLEnabled  src)
        {
            // Has no effect once this writer is primed, because initWriter returns early.
            initWriter(src);
            return this;
        }

        private void initWriter()
        {
            initWriter(this);
        }

        private void initWriter(DBLoginACLEnabled  src)
        {
            if (this.initWriterDone)
            {
                return;
            }
            this.writer.setFieldCount(FIELDCOUNT);
            // Set before setEnabled runs, since setEnabled calls back into initWriter and would
            // otherwise recurse.
            this.initWriterDone = true;
            // No reader means a new record, so the writer starts at false.
            if (src.reader == null)
            {
                setEnabled(false);
                return;
            }
            setEnabled(src.getEnabled());
        }
        public AppDBObject  discardChanges()
        {
            // The cached value and its read bit are kept, so the next setter or commit primes the
            // writer from the last value set.
            this.initWriterDone = false;
            return this;
        }

        public AppDBObject  commit()
        {
            // Makes sure slot 0 is filled even if commit follows no setter.
            initWriter();

            this.writer.setTypeCode(getTypeCode());

            // A loaded record is written at its own stored id through createAt. This path returns
            // without calling the commit callback.
            if (this.reader != null)
            {
                this.writer.createAt(this.reader.getID());
                return this;
            }
            // Only a record with no reader reaches create and the callback.
            this.writer.create();
            if (this.commitCallback != null)
            {
                this.commitCallback.commitDone(this);
            }
            return this;
        }
        public System.String[] getPropertyNames()
        {
            return PROPERTY_NAMES;
        }
        public int getPropertyCount()
        {
            return FIELDCOUNT;
        }
        public AppDBObject  set(System.String name, System.String value)
        {
            // Matches the name exactly, including case. Any other name is logged and ignored.
            if ("enabled".Equals(name))
            {
                setEnabled(TypeConv.toBoolean(value));
                return this;
            }
            else
            {
                this.log().warn("Could not setProperty : " + name + "=" + value);
            }
            return this;
        }

        public System.String get(System.String name)
        {
            if ("enabled".Equals(name))
            {
                return TypeConv.toString(getEnabled());
            }
            else
            {
                this.log().warn("Could not getProperty : " + name);
            }
            // An unknown name returns null after the warning.
            return null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("id=0x" + Helper.toHexString(this.id));
            // Shows the field directly, so false appears if the value was never read or set.
            sb.Append(", enabled=" + this.enabled);
            return sb.ToString();
        }
        #endregion

        #region Local static variables
        private static System.String[] PROPERTY_NAMES = new System.String[] { "enabled" };
        #endregion
    }
   
    public class DBLoginACLEnabledComparator : ChainedComparator
    {
        public override int  compare(System.Object obj1, System.Object obj2, System.String field)
        {
            // The casts throw InvalidCastException for objects of any other type.
            DBLoginACLEnabled  record1 = (DBLoginACLEnabled ) obj1;
            DBLoginACLEnabled  record2 = (DBLoginACLEnabled ) obj2;
            if ("enabled".Equals(field))
            {
                // Orders by the difference of the TypeConv.toInt values of the two flags, so equal
                // flags give 0.
                return TypeConv.toInt(record1.getEnabled()) - TypeConv.toInt(record2.getEnabled());
            }
            else
            {
                // An unknown field name is logged and the pair compares as equal.
                this.log().warn("Could not compare for property : " + field);
            }
            return 0;
        }
    }
}
