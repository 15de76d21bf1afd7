/*
 * Wraps one stored three-field record (two strings and a boolean) with a reader for the stored
 * values and a writer for the next version, and adds a comparator that sorts such records by one
 * named field. Each getter reads its field from the reader on first use and caches it, marking the
 * field in a bit set. Each setter first fills the writer with every current field and then
 * overwrites its own slot. commit fills the writer the same way if no setter has run, stamps the
 * type code, creates the record and notifies the optional callback. The string-keyed set and get
 * reach the same fields by the names in the static name list.
 */
namespace dorsalin.db
{
    using System;
    using System.Collections;
    using System.Text;
    using dorsalin.log;
    using dorsalin.util;

    public class DBLogListMember : LogCapability, DBIFeatureMember, AppDBObject
    {
        #region Instance Variables
        private const int FIELDCOUNT = 3;
        public const byte TYPE = 14;

        /// <summary>
        /// Null for a record that is not stored yet. Getters for fields that were never set need
        /// it, while initWriter falls back to defaults when it is null.
        /// </summary>
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        /// <summary>
        /// True once the writer holds a full copy of the fields. It guards initWriter so that copy
        /// happens only once per edit cycle.
        /// </summary>
        private bool initWriterDone = false;

        private DBCommitCallback commitCallback;

        private string protocol;
        private string userid;
        private bool enabled;

        /// <summary>
        /// One bit per field index, set once that field's value has been cached from the reader or
        /// assigned by a setter.
        /// </summary>
        BitArray fieldsRead = new BitArray(FIELDCOUNT);
        #endregion

        #region Constructors
        
        public DBLogListMember(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
        
        public string getProtocol()
        {
            // Only the first call reaches the reader. Later calls, and calls after setProtocol,
            // return the cached value.
            if (fieldsRead.Get(0))
            {
                return this.protocol;
            }

            fieldsRead.Set(0, true);
            this.protocol = this.reader.getString(0);
            return this.protocol;
        }
        public DBIFeatureMember  setProtocol( string protocol)
        {
        	// initWriter runs first so that for a stored record with protocol "a",
        	// setProtocol("b") fills slot 0 with "a" through the copy and then overwrites it with
        	// "b".
        	initWriter();
        	this.protocol = protocol;
            this.writer.setString(0, protocol);
			this.fieldsRead.Set(0, true);
            return this;
        }
        
        public string getUserid()
        {
            if (fieldsRead.Get(1))
            {
                return this.userid;
            }

            fieldsRead.Set(1, true);
            this.userid = this.reader.getString(1);
            return this.userid;
        }
        public DBIFeatureMember  setUserid( string userid)
        {
        	initWriter();
        	this.userid = userid;
            this.writer.setString(1, userid);
			this.fieldsRead.Set(1, true);
            return this;
        }
        
        public bool isEnabled()
        {
            return getEnabled();
        }
        public bool getEnabled()
        {
            if (fieldsRead.Get(2))
            {
                return this.enabled;
            }

            fieldsRead.Set(2, true);
            this.enabled = this.reader.getBoolean(2);
            return this.enabled;
        }
        public DBIFeatureMember  setEnabled( bool enabled)
        {
        	initWriter();
        	this.enabled = enabled;
            this.writer.setBoolean(2, enabled);
			this.fieldsRead.Set(2, true);
            return this;
        }

        public AppDBObject readAll()
        {
            // Forces every lazy getter so all fields are cached, for example before ToString,
            // which reads the fields directly.
            getProtocol();
            getUserid();
            getEnabled();
            return this;
        }

        public DBLogListMember copy(DBLogListMember  src)
        {
            // Fills this writer from the fields of src. It does nothing if this writer was already
            // primed by an earlier setter, copy or commit.
            initWriter(src);
            return this;
        }

        private void initWriter()
        {
            initWriter(this);
        }

        private void initWriter(DBLogListMember  src)
        {
            if (this.initWriterDone)
            {
                return;
            }
            this.writer.setFieldCount(FIELDCOUNT);
            // The flag is set before the setters below run, because each setter calls initWriter
            // again and would otherwise recurse without end.
            this.initWriterDone = true;
            // A source with no reader is a new record, so the writer gets empty strings and false
            // instead of stored values.
            if (src.reader == null)
            {
                setProtocol("");
                setUserid("");
                setEnabled(false);
                return;
            }
            // When src is this, each getter returns the cached or stored value and the setter
            // writes it back. Untouched fields therefore keep their stored values in the writer.
            setProtocol(src.getProtocol());
            setUserid(src.getUserid());
            setEnabled(src.getEnabled());
        }
        public AppDBObject  discardChanges()
        {
            // Only the flag is cleared; cached values and read bits stay. The next setter or
            // commit therefore primes the writer from the values last set, not from storage.
            this.initWriterDone = false;
            return this;
        }

        public AppDBObject  commit()
        {
            // Makes sure the writer holds all fields even when no setter ran: stored values for a
            // loaded record, defaults for a new one.
            initWriter();

            this.writer.setTypeCode(getTypeCode());

            this.writer.create();
            // The callback runs only after create, and is skipped when none was passed to the
            // constructor.
            if (this.commitCallback != null)
            {
                this.commitCallback.commitDone(this);
            }
            return this;
        }
        public System.String[] getPropertyNames()
        {
            // Returns the same static array to every caller and every instance.
            return PROPERTY_NAMES;
        }
        public int getPropertyCount()
        {
            return FIELDCOUNT;
        }
        public AppDBObject  set(System.String name, System.String value)
        {
            // Names must match exactly, including case. An unknown name is logged and ignored, and
            // this is returned either way.
            if ("protocol".Equals(name))
            {
                setProtocol(TypeConv.toString(value));
                return this;
            }
            else if ("userid".Equals(name))
            {
                setUserid(TypeConv.toString(value));
                return this;
            }
            else if ("enabled".Equals(name))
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
            if ("protocol".Equals(name))
            {
                return TypeConv.toString(getProtocol());
            }
            else if ("userid".Equals(name))
            {
                return TypeConv.toString(getUserid());
            }
            else if ("enabled".Equals(name))
            {
                return TypeConv.toString(getEnabled());
            }
            else
            {
                this.log().warn("Could not getProperty : " + name);
            }
            // An unknown name yields null after the warning.
            return null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Fields are read directly, so any field not yet fetched or set shows its default
            // (null or false). Call readAll first to get every value.
            sb.Append("id=0x" + Helper.toHexString(this.id));
            sb.Append(", protocol=" + this.protocol);
            sb.Append(", userid=" + this.userid);
            sb.Append(", enabled=" + this.enabled);
            return sb.ToString();
        }
        #endregion

        #region Local static variables
        /// <summary>
        /// The order matches the field indices used with the reader and writer, and the length
        /// equals FIELDCOUNT.
        /// </summary>
        private static System.String[] PROPERTY_NAMES = new System.String[] { "protocol", "userid", "enabled" };
        #endregion
    }
   
    public class DBLogListMemberComparator : ChainedComparator
    {
        public override int  compare(System.Object obj1, System.Object obj2, System.String field)
        {
            // Both objects must be DBLogListMember or the cast throws InvalidCastException. The
            // getters may trigger a reader fetch on either record.
            DBLogListMember  record1 = (DBLogListMember ) obj1;
            DBLogListMember  record2 = (DBLogListMember ) obj2;
            if ("protocol".Equals(field))
            {
                // Compares ignoring case; a null string sorts before any non-null one.
                return System.String.Compare(record1.getProtocol(), record2.getProtocol(), true);
            }
            else if ("userid".Equals(field))
            {
                return System.String.Compare(record1.getUserid(), record2.getUserid(), true);
            }
            else if ("enabled".Equals(field))
            {
                // Orders by the difference of the TypeConv.toInt values of the two flags, so equal
                // flags give 0.
                return TypeConv.toInt(record1.getEnabled()) - TypeConv.toInt(record2.getEnabled());
            }
            else
            {
                // An unknown field name is logged and the pair counts as equal.
                this.log().warn("Could not compare for property : " + field);
            }
            return 0;
        }
    }
}
