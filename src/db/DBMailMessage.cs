/*
 * Represents one stored record of seven fields (four strings, an int time and two booleans), read
 * lazily through a reader and written through a writer, plus a comparator that orders such records
 * by one named field. A getter reads its slot from the reader only on first use and keeps the
 * value, with a bit per slot recording that it is cached. A setter first primes the writer with
 * all seven current values, so a single change still produces a full record, and then replaces its
 * own slot. commit primes the writer if needed, tags it with the type code, creates the record and
 * notifies the optional callback. The string-keyed set and get convert text values through
 * TypeConv.
 */
namespace dorsalin.db
{
    using System;
    using System.Collections;
    using System.Text;
    using dorsalin.log;
    using dorsalin.util;

    public class DBMailMessage : LogCapability, AppDBObject
    {
        #region Instance Variables
        private const int FIELDCOUNT = 7;
        public const byte TYPE = 15;

        /// <summary>
        /// Null for a new message. Unset getters then have nothing to read from, so set a field
        /// before reading it.
        /// </summary>
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        /// <summary>
        /// Once true, setters and commit skip the full copy into the writer until discardChanges
        /// clears it.
        /// </summary>
        private bool initWriterDone = false;

        private DBCommitCallback commitCallback;

        private string from;
        private string to;
        private string subject;
        private string spamID;
        private int time;
        private bool secure;
        private bool outgoing;

        /// <summary>
        /// Seven bits, one per slot from 0 (from) to 6 (outgoing).
        /// </summary>
        BitArray fieldsRead = new BitArray(FIELDCOUNT);
        #endregion

        #region Constructors
        
        public DBMailMessage(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
        
        public string getFrom()
        {
            // The first call fetches slot 0 from the reader; later calls return the cached string.
            if (fieldsRead.Get(0))
            {
                return this.from;
            }

            fieldsRead.Set(0, true);
            this.from = this.reader.getString(0);
            return this.from;
        }
        public DBMailMessage  setFrom( string from)
        {
        	// Priming first means that for a stored message from "x", setFrom("y") has the writer
        	// hold "x" from the copy and then "y".
        	initWriter();
        	this.from = from;
            this.writer.setString(0, from);
			this.fieldsRead.Set(0, true);
            return this;
        }
        
        public string getTo()
        {
            if (fieldsRead.Get(1))
            {
                return this.to;
            }

            fieldsRead.Set(1, true);
            this.to = this.reader.getString(1);
            return this.to;
        }
        public DBMailMessage  setTo( string to)
        {
        	initWriter();
        	this.to = to;
            this.writer.setString(1, to);
			this.fieldsRead.Set(1, true);
            return this;
        }
        
        public string getSubject()
        {
            if (fieldsRead.Get(2))
            {
                return this.subject;
            }

            fieldsRead.Set(2, true);
            this.subject = this.reader.getString(2);
            return this.subject;
        }
        /// <summary>
        /// Like every setter here, it returns this so calls can be chained, for example
        /// setTo(t).setSubject(s).
        /// </summary>
        public DBMailMessage  setSubject( string subject)
        {
        	initWriter();
        	this.subject = subject;
            this.writer.setString(2, subject);
			this.fieldsRead.Set(2, true);
            return this;
        }
        
        public string getSpamID()
        {
            if (fieldsRead.Get(3))
            {
                return this.spamID;
            }

            fieldsRead.Set(3, true);
            this.spamID = this.reader.getString(3);
            return this.spamID;
        }
        public DBMailMessage  setSpamID( string spamID)
        {
        	initWriter();
        	this.spamID = spamID;
            this.writer.setString(3, spamID);
			this.fieldsRead.Set(3, true);
            return this;
        }
        
        public int getTime()
        {
            // The int is taken from slot 4 as stored, with no conversion.
            if (fieldsRead.Get(4))
            {
                return this.time;
            }

            fieldsRead.Set(4, true);
            this.time = this.reader.getInt(4);
            return this.time;
        }
        public DBMailMessage  setTime( int time)
        {
        	// The copy into the writer happens before slot 4 receives the new time, so the new
        	// value is the one kept.
        	initWriter();
        	this.time = time;
            this.writer.setInt(4, time);
			this.fieldsRead.Set(4, true);
            return this;
        }
        
        /// <summary>
        /// Alias of getSecure, so both names share the same cache.
        /// </summary>
        public bool isSecure()
        {
            return getSecure();
        }
        public bool getSecure()
        {
            if (fieldsRead.Get(5))
            {
                return this.secure;
            }

            fieldsRead.Set(5, true);
            this.secure = this.reader.getBoolean(5);
            return this.secure;
        }
        public DBMailMessage  setSecure( bool secure)
        {
        	initWriter();
        	this.secure = secure;
            this.writer.setBoolean(5, secure);
			this.fieldsRead.Set(5, true);
            return this;
        }
        
        public bool isOutgoing()
        {
            return getOutgoing();
        }
        public bool getOutgoing()
        {
            // Slot 6 is fetched from the reader only when its bit is clear.
            if (fieldsRead.Get(6))
            {
                return this.outgoing;
            }

            fieldsRead.Set(6, true);
            this.outgoing = this.reader.getBoolean(6);
            return this.outgoing;
        }
        public DBMailMessage  setOutgoing( bool outgoing)
        {
        	initWriter();
        	this.outgoing = outgoing;
            this.writer.setBoolean(6, outgoing);
			this.fieldsRead.Set(6, true);
            return this;
        }

        /// <summary>
        /// Calls all seven getters so every field is cached, which ToString needs to show real
        /// values.
        /// </summary>
        public AppDBObject readAll()
        {
            getFrom();
            getTo();
            getSubject();
            getSpamID();
            getTime();
            getSecure();
            getOutgoing();
            return this;
        }

        public DBMailMessage copy(DBMailMessage  src)
        {
            // Primes this writer from src, unless a setter, commit or earlier copy already primed
            // it.
            initWriter(src);
            return this;
        }

        private void initWriter()
        {
            initWriter(this);
        }

        private void initWriter(DBMailMessage  src)
        {
            if (this.initWriterDone)
            {
                return;
            }
            this.writer.setFieldCount(FIELDCOUNT);
            // Must be set before the setters below, because each of them calls initWriter again.
            this.initWriterDone = true;
            // A source with no reader is a new message, so strings start empty, time at 0 and both
            // flags at false.
            if (src.reader == null)
            {
                setFrom("");
                setTo("");
                setSubject("");
                setSpamID("");
                setTime(0);
                setSecure(false);
                setOutgoing(false);
                return;
            }
            // The getters fetch any uncached slot of src from its reader, and the setters write
            // each value into this writer and cache.
            setFrom(src.getFrom());
            setTo(src.getTo());
            setSubject(src.getSubject());
            setSpamID(src.getSpamID());
            setTime(src.getTime());
            setSecure(src.getSecure());
            setOutgoing(src.getOutgoing());
        }
        public AppDBObject  discardChanges()
        {
            // Only the flag is reset, and cached values and bits stay. The next setter or commit
            // primes the writer from the values last set, not from storage.
            this.initWriterDone = false;
            return this;
        }

        public AppDBObject  commit()
        {
            // Makes sure all seven slots are written even if no setter ran.
            initWriter();

            this.writer.setTypeCode(getTypeCode());

            // The callback, when one was given, runs after create.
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
            // Names must match exactly, including case. Unknown names are logged and ignored, and
            // this is still returned.
            if ("from".Equals(name))
            {
                setFrom(TypeConv.toString(value));
                return this;
            }
            else if ("to".Equals(name))
            {
                setTo(TypeConv.toString(value));
                return this;
            }
            else if ("subject".Equals(name))
            {
                setSubject(TypeConv.toString(value));
                return this;
            }
            else if ("spamID".Equals(name))
            {
                setSpamID(TypeConv.toString(value));
                return this;
            }
            else if ("time".Equals(name))
            {
                // The text is converted with TypeConv.toInt before being stored in slot 4.
                setTime(TypeConv.toInt(value));
                return this;
            }
            else if ("secure".Equals(name))
            {
                setSecure(TypeConv.toBoolean(value));
                return this;
            }
            else if ("outgoing".Equals(name))
            {
                setOutgoing(TypeConv.toBoolean(value));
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
            if ("from".Equals(name))
            {
                return TypeConv.toString(getFrom());
            }
            else if ("to".Equals(name))
            {
                return TypeConv.toString(getTo());
            }
            else if ("subject".Equals(name))
            {
                return TypeConv.toString(getSubject());
            }
            else if ("spamID".Equals(name))
            {
                return TypeConv.toString(getSpamID());
            }
            else if ("time".Equals(name))
            {
                return TypeConv.toString(getTime());
            }
            else if ("secure".Equals(name))
            {
                return TypeConv.toString(getSecure());
            }
            else if ("outgoing".Equals(name))
            {
                return TypeConv.toString(getOutgoing());
            }
            else
            {
                this.log().warn("Could not getProperty : " + name);
            }
            // Unknown names return null after the warning.
            return null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Uses the fields directly, so values never fetched show as null, 0 or false.
            sb.Append("id=0x" + Helper.toHexString(this.id));
            sb.Append(", from=" + this.from);
            sb.Append(", to=" + this.to);
            sb.Append(", subject=" + this.subject);
            sb.Append(", spamID=" + this.spamID);
            sb.Append(", time=" + this.time);
            sb.Append(", secure=" + this.secure);
            sb.Append(", outgoing=" + this.outgoing);
            return sb.ToString();
        }
        #endregion

        #region Local static variables
        /// <summary>
        /// Order matches the slot indices, and the length equals FIELDCOUNT.
        /// </summary>
        private static System.String[] PROPERTY_NAMES = new System.String[] { "from", "to", "subject", "spamID", "time", "secure", "outgoing" };
        #endregion
    }
   
    public class DBMailMessageComparator : ChainedComparator
    {
        public override int  compare(System.Object obj1, System.Object obj2, System.String field)
        {
            // Both arguments must be DBMailMessage or the cast throws InvalidCastException.
            // Getters may fetch from either reader.
            DBMailMessage  record1 = (DBMailMessage ) obj1;
            DBMailMessage  record2 = (DBMailMessage ) obj2;
            if ("from".Equals(field))
            {
                // String fields compare ignoring case, and null sorts before any non-null value.
                return System.String.Compare(record1.getFrom(), record2.getFrom(), true);
            }
            else if ("to".Equals(field))
            {
                return System.String.Compare(record1.getTo(), record2.getTo(), true);
            }
            else if ("subject".Equals(field))
            {
                return System.String.Compare(record1.getSubject(), record2.getSubject(), true);
            }
            else if ("spamID".Equals(field))
            {
                return System.String.Compare(record1.getSpamID(), record2.getSpamID(), true);
            }
            else if ("time".Equals(field))
            {
                // Explicit comparisons return only -1, 0 or 1 and cannot overflow. A subtraction
                // such as int.MaxValue - (-1) would wrap to a negative result.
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
                // Flags are ordered by the difference of their TypeConv.toInt values, so equal
                // flags give 0.
                return TypeConv.toInt(record1.getSecure()) - TypeConv.toInt(record2.getSecure());
            }
            else if ("outgoing".Equals(field))
            {
                return TypeConv.toInt(record1.getOutgoing()) - TypeConv.toInt(record2.getOutgoing());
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
