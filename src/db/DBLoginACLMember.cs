/*
 * Holds one stored three-field record (two strings and a boolean) behind a reader of stored values
 * and a writer for the next version, together with a comparator over the same fields. Each getter
 * fetches its field from the reader once and caches it, tracking this with one bit per field. Each
 * setter first fills the writer with all current fields, so untouched fields carry over, and then
 * overwrites its own slot. commit fills the writer if no setter did, tags it with the type code,
 * creates the record and calls back. Here discardChanges also forgets the cached values of a
 * loaded record, so later getters read storage again.
 */
namespace dorsalin.db
{
    using System;
    using System.Collections;
    using System.Text;
    using dorsalin.log;
    using dorsalin.util;

    public class DBLoginACLMember : LogCapability, DBIFeatureMember, AppDBObject
    {
        #region Instance Variables
        private const int FIELDCOUNT = 3;
        public const byte TYPE = 65;

        /// <summary>
        /// Null for a record not yet stored. Getters for unset fields depend on it, and
        /// discardChanges clears cached values only when it is present.
        /// </summary>
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        /// <summary>
        /// Marks that the writer already holds a full copy of the fields. It is cleared by
        /// discardChanges.
        /// </summary>
        private bool initWriterDone = false;

        private DBCommitCallback commitCallback;

        private string protocol;
        private string userid;
        private bool enabled;

        /// <summary>
        /// Bit i is set once field i has been cached from the reader or assigned.
        /// </summary>
        BitArray fieldsRead = new BitArray(FIELDCOUNT);
        #endregion

        #region Constructors
        
        public DBLoginACLMember(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
            // A cache hit skips the reader. A miss sets the bit first and then fetches slot 0.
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
        	// The writer is primed before the new value is stored, so the copy of the old protocol
        	// is overwritten rather than restoring it.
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
        	// The same order as setProtocol: the copy fills every slot, then slot 1 takes the new
        	// user id.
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
            // Touches every getter so all three fields are cached before ToString or a later copy.
            getProtocol();
            getUserid();
            getEnabled();
            return this;
        }

        public DBLoginACLMember copy(DBLoginACLMember  src)
        {
            // Copies from src only if this writer has not been primed yet; otherwise the call does
            // nothing.
            initWriter(src);
            return this;
        }

        private void initWriter()
        {
            initWriter(this);
        }

        private void initWriter(DBLoginACLMember  src)
        {
            if (this.initWriterDone)
            {
                return;
            }
            this.writer.setFieldCount(FIELDCOUNT);
            // Set before the setters run, because each setter calls initWriter and would loop back
            // here.
            this.initWriterDone = true;
            // No reader on the source means a new record, so the writer gets empty strings and
            // false.
            if (src.reader == null)
            {
                setProtocol("");
                setUserid("");
                setEnabled(false);
                return;
            }
            // Each getter fetches from the source's reader if needed. For a self-copy this writes
            // the stored values back into the writer.
            setProtocol(src.getProtocol());
            setUserid(src.getUserid());
            setEnabled(src.getEnabled());
        }
        public AppDBObject  discardChanges()
        {
            this.initWriterDone = false;
            // For a loaded record the read bits are cleared, so getters fetch stored values again
            // and the next setter primes the writer from storage. A new record keeps its bits
            // because there is no reader to reload from.
            if (reader != null) this.fieldsRead.SetAll(false);
            return this;
        }

        public AppDBObject  commit()
        {
            // Covers a commit with no prior setter, which writes stored values or defaults.
            initWriter();

            this.writer.setTypeCode(getTypeCode());

            // create runs before the callback, so the callback sees a record that has been
            // written.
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
            // Matches the name exactly, including case. An unknown name is only logged, and this
            // is still returned.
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
            // Returns null for a name outside the three properties.
            return null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Fields are used directly, so fields that were never fetched print as empty or false.
            // readAll fills them first.
            sb.Append("id=0x" + Helper.toHexString(this.id));
            sb.Append(", protocol=" + this.protocol);
            sb.Append(", userid=" + this.userid);
            sb.Append(", enabled=" + this.enabled);
            return sb.ToString();
        }
        #endregion

        #region Local static variables
        /// <summary>
        /// Indices line up with the reader and writer slots: protocol is 0, userid is 1, enabled is
        /// 2.
        /// </summary>
        private static System.String[] PROPERTY_NAMES = new System.String[] { "protocol", "userid", "enabled" };
        #endregion
    }
   
    public class DBLoginACLMemberComparator : ChainedComparator
    {
        public override int  compare(System.Object obj1, System.Object obj2, System.String field)
        {
            // Both arguments must be DBLoginACLMember, or the cast throws InvalidCastException.
            DBLoginACLMember  record1 = (DBLoginACLMember ) obj1;
            DBLoginACLMember  record2 = (DBLoginACLMember ) obj2;
            if ("protocol".Equals(field))
            {
                // Compares ignoring case; a null value sorts before any non-null one.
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
                // An unknown field name is logged and the records count as equal.
                this.log().warn("Could not compare for property : " + field);
            }
            return 0;
        }
    }
}
