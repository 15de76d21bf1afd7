/*
 * Represents one stored five-field record (sender, an int time, a secure flag, message and
 * original message) read lazily through a reader and written through a writer, with a comparator
 * that orders such records by one named field. Each getter fetches its slot from the reader on
 * first use and caches it, with a bit per slot. Each setter primes the writer with all five
 * current values before replacing its own slot, so unchanged fields carry over into the written
 * record. commit does the same priming if no setter ran, tags the type code, creates the record
 * and calls back. discardChanges also drops cached values of a loaded record so later reads come
 * from storage again.
 */
namespace dorsalin.db
{
    using System;
    using System.Collections;
    using System.Text;
    using dorsalin.log;
    using dorsalin.util;

    public class DBMessage : LogCapability, AppDBObject
    {
        #region Instance Variables
        private const int FIELDCOUNT = 5;
        public const byte TYPE = 11;

        /// <summary>
        /// Null for a new record. discardChanges keeps cached values when it is null, since there
        /// is nothing to reload from.
        /// </summary>
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone = false;

        private DBCommitCallback commitCallback;

        private string sender;
        private int time;
        private bool secure;
        private string message;
        private string originalMessage;

        /// <summary>
        /// Five bits, one per slot: sender 0, time 1, secure 2, message 3, originalMessage 4.
        /// </summary>
        BitArray fieldsRead = new BitArray(FIELDCOUNT);
        #endregion

        #region Constructors
        
        public DBMessage(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
        
        public string getSender()
        {
            // Slot 0 is fetched from the reader only on the first call, or the first call after
            // discardChanges on a loaded record.
            if (fieldsRead.Get(0))
            {
                return this.sender;
            }

            fieldsRead.Set(0, true);
            this.sender = this.reader.getString(0);
            return this.sender;
        }
        public DBMessage  setSender( string sender)
        {
        	// Priming before the assignment keeps the new sender: the copy writes the old value
        	// into slot 0, and the next lines replace it.
        	initWriter();
        	this.sender = sender;
            this.writer.setString(0, sender);
			this.fieldsRead.Set(0, true);
            return this;
        }
        
        public int getTime()
        {
            if (fieldsRead.Get(1))
            {
                return this.time;
            }

            fieldsRead.Set(1, true);
            this.time = this.reader.getInt(1);
            return this.time;
        }
        public DBMessage  setTime( int time)
        {
        	// The same pattern applies to slot 1: full copy first, then the new time.
        	initWriter();
        	this.time = time;
            this.writer.setInt(1, time);
			this.fieldsRead.Set(1, true);
            return this;
        }
        
        public bool isSecure()
        {
            return getSecure();
        }
        public bool getSecure()
        {
            if (fieldsRead.Get(2))
            {
                return this.secure;
            }

            fieldsRead.Set(2, true);
            this.secure = this.reader.getBoolean(2);
            return this.secure;
        }
        public DBMessage  setSecure( bool secure)
        {
        	initWriter();
        	this.secure = secure;
            this.writer.setBoolean(2, secure);
			this.fieldsRead.Set(2, true);
            return this;
        }
        
        public string getMessage()
        {
            if (fieldsRead.Get(3))
            {
                return this.message;
            }

            fieldsRead.Set(3, true);
            // The bit is set before the fetch, so the slot is read at most once per cache cycle.
            this.message = this.reader.getString(3);
            return this.message;
        }
        public DBMessage  setMessage( string message)
        {
        	initWriter();
        	this.message = message;
            this.writer.setString(3, message);
			this.fieldsRead.Set(3, true);
            return this;
        }
        
        public string getOriginalMessage()
        {
            if (fieldsRead.Get(4))
            {
                return this.originalMessage;
            }

            fieldsRead.Set(4, true);
            this.originalMessage = this.reader.getString(4);
            return this.originalMessage;
        }
        /// <summary>
        /// Does not touch the message slot; each field is written independently.
        /// </summary>
        public DBMessage  setOriginalMessage( string originalMessage)
        {
        	initWriter();
        	this.originalMessage = originalMessage;
            this.writer.setString(4, originalMessage);
			this.fieldsRead.Set(4, true);
            return this;
        }

        /// <summary>
        /// Caches all five fields, which ToString relies on to show stored values.
        /// </summary>
        public AppDBObject readAll()
        {
            getSender();
            getTime();
            getSecure();
            getMessage();
            getOriginalMessage();
            return this;
        }

        public DBMessage copy(DBMessage  src)
        {
            // Has no effect if this writer is already primed; otherwise it fills it from src.
            initWriter(src);
            return this;
        }

        private void initWriter()
        {
            initWriter(this);
        }

        private void initWriter(DBMessage  src)
        {
            if (this.initWriterDone)
            {
                return;
            }
            this.writer.setFieldCount(FIELDCOUNT);
            // Set before the setters below, because each setter calls initWriter and would
            // otherwise recurse.
            this.initWriterDone = true;
            // No reader on the source means a new record: empty strings, time 0, secure false.
            if (src.reader == null)
            {
                setSender("");
                setTime(0);
                setSecure(false);
                setMessage("");
                setOriginalMessage("");
                return;
            }
            // For a self-copy this writes each stored or cached value back into the writer.
            setSender(src.getSender());
            setTime(src.getTime());
            setSecure(src.getSecure());
            setMessage(src.getMessage());
            setOriginalMessage(src.getOriginalMessage());
        }
        public AppDBObject  discardChanges()
        {
            this.initWriterDone = false;
            // A loaded record forgets its cache so getters reread storage and the next setter
            // primes the writer from stored values. A new record keeps its set values.
            if (reader != null) this.fieldsRead.SetAll(false);
            return this;
        }

        public AppDBObject  commit()
        {
            // Fills all five slots when commit comes without a prior setter.
            initWriter();

            this.writer.setTypeCode(getTypeCode());

            // create comes before the optional callback, so the callback sees the written record.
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
            // Exact, case-sensitive names. Anything else is logged and ignored, and this is still
            // returned.
            if ("sender".Equals(name))
            {
                setSender(TypeConv.toString(value));
                return this;
            }
            else if ("time".Equals(name))
            {
                // The text is converted through TypeConv.toInt before being stored.
                setTime(TypeConv.toInt(value));
                return this;
            }
            else if ("secure".Equals(name))
            {
                setSecure(TypeConv.toBoolean(value));
                return this;
            }
            else if ("message".Equals(name))
            {
                setMessage(TypeConv.toString(value));
                return this;
            }
            else if ("originalMessage".Equals(name))
            {
                setOriginalMessage(TypeConv.toString(value));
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
            if ("sender".Equals(name))
            {
                return TypeConv.toString(getSender());
            }
            else if ("time".Equals(name))
            {
                return TypeConv.toString(getTime());
            }
            else if ("secure".Equals(name))
            {
                return TypeConv.toString(getSecure());
            }
            else if ("message".Equals(name))
            {
                return TypeConv.toString(getMessage());
            }
            else if ("originalMessage".Equals(name))
            {
                return TypeConv.toString(getOriginalMessage());
            }
            else
            {
                this.log().warn("Could not getProperty : " + name);
            }
            // Names outside the five properties give null.
            return null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Prints the fields directly; values never fetched show as null, 0 or false.
            sb.Append("id=0x" + Helper.toHexString(this.id));
            sb.Append(", sender=" + this.sender);
            sb.Append(", time=" + this.time);
            sb.Append(", secure=" + this.secure);
            sb.Append(", message=" + this.message);
            sb.Append(", originalMessage=" + this.originalMessage);
            return sb.ToString();
        }
        #endregion

        #region Local static variables
        /// <summary>
        /// Positions match the slot indices, and the length matches FIELDCOUNT.
        /// </summary>
        private static System.String[] PROPERTY_NAMES = new System.String[] { "sender", "time", "secure", "message", "originalMessage" };
        #endregion
    }
   
    public class DBMessageComparator : ChainedComparator
    {
        public override int  compare(System.Object obj1, System.Object obj2, System.String field)
        {
            // Both arguments must be DBMessage, or the cast throws InvalidCastException.
            DBMessage  record1 = (DBMessage ) obj1;
            DBMessage  record2 = (DBMessage ) obj2;
            if ("sender".Equals(field))
            {
                // Compares ignoring case, and a null sender sorts first.
                return System.String.Compare(record1.getSender(), record2.getSender(), true);
            }
            else if ("time".Equals(field))
            {
                // Returns only -1, 0 or 1. Subtracting the two times could overflow for values of
                // opposite sign near the int limits.
                int compareVar1 = record1.getTime();
                int compareVar2 = record2.getTime();
                if (compareVar1 > compareVar2)
                    return 1;
                if (compareVar1 < compareVar2)
                    return - 1;
                return 0;
            }
            else if ("secure".Equals(field))
            {
                // Orders by the difference of the TypeConv.toInt values of the two flags, so equal
                // flags give 0.
                return TypeConv.toInt(record1.getSecure()) - TypeConv.toInt(record2.getSecure());
            }
            else if ("message".Equals(field))
            {
                return System.String.Compare(record1.getMessage(), record2.getMessage(), true);
            }
            else if ("originalMessage".Equals(field))
            {
                return System.String.Compare(record1.getOriginalMessage(), record2.getOriginalMessage(), true);
            }
            else
            {
                // An unknown field name is logged and the records compare as equal.
                this.log().warn("Could not compare for property : " + field);
            }
            return 0;
        }
    }
}
