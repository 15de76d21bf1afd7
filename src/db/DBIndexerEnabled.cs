using System;
using dorsalin.log;
using dorsalin.util;
using System.Text;
using System.Collections;

namespace dorsalin.db
{
    /// <summary> Represents an instance of [IMADB].IndexerEnabled table which is part of the
    /// sqlimadb database.
    /// The column names of the table are :
    /// id , enabled
    /// </summary>
    public class DBIndexerEnabled : LogCapability, DBIFeatureEnabled, AppDBObject
    {

        /// <summary>
        /// Wraps one IndexerEnabled row. reader is null for a record that does not exist yet;
        /// writer receives any changes.
        /// </summary>
        public DBIndexerEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
        {
            this.reader = reader;
            this.writer = writer;
            this.id = id;
            this.commitCallback = commitCallback;
        }

        public virtual int getID()
        {
            return id;
        }

        public virtual byte getType()
        {
            return TYPE;
        }

        public virtual byte getTypeCode()
        {
            return TYPE;
        }


        public virtual bool isEnabled()
        {
            return getEnabled();
        }

        /// <summary>
        /// Lazy read: column 0 is fetched from reader on the first call and cached after that. A
        /// later call returns the cached or set value without going back to reader.
        /// </summary>
        public virtual bool getEnabled()
        {
            if (fieldsRead [0])
            {
                return enabled;
            }
            fieldsRead [0] = true;
            enabled = reader != null && reader.getBoolean(0);
            return enabled;
        }

        /// <summary>
        /// The writer is prepared first, so the copy done in initWriter happens before this value
        /// overwrites column 0.
        /// </summary>
        public virtual DBIFeatureEnabled setEnabled(bool enabled)
        {
            // On the first change this copies the current field into the writer, or writes the
            // default false for a new record.
            initWriter();
            this.enabled = enabled;
            writer.setBoolean(0, enabled);
            // Marks the field as read so getEnabled returns this value and does not reload it from
            // reader.
            fieldsRead [0] = true;
            return this;
        }

        /// <summary>
        /// Forces the lazy field to load, so the object no longer depends on reader for its value.
        /// </summary>
        public virtual AppDBObject readAll()
        {
            getEnabled();
            return this;
        }

        /// <summary>
        /// Seeds the writer from src, but only if this object's writer has not been prepared yet.
        /// Otherwise it does nothing.
        /// </summary>
        public virtual DBIndexerEnabled copy(DBIndexerEnabled src)
        {
            initWriter(src);
            return this;
        }

        private void  initWriter()
        {
            initWriter(this);
        }

        /// <summary>
        /// Runs once per edit cycle. initWriterDone is set before setEnabled is called, because
        /// setEnabled calls initWriter again and would otherwise recurse without end.
        /// </summary>
        private void  initWriter(DBIndexerEnabled src)
        {
            if (initWriterDone)
            {
                return ;
            }
            else
            {
                writer.setFieldCount(FIELDCOUNT);
                initWriterDone = true;
                // A src without a reader is a new record, so the writer starts from the default
                // false.
                if (src.reader == null)
                {
                    // constructing a new record
                    setEnabled(false);
                    return ;
                }
                else
                {
                    // src is an existing record
                    setEnabled(src.getEnabled());
                    return ;
                }
            }
        }

        /// <summary> to be called by a commit capable object, when a commit is to be discarded
        /// 
        /// </summary>
        public virtual AppDBObject discardChanges()
        {
            // Clears the writer-prepared flag and fieldsRead, so getEnabled reloads the stored
            // value instead of returning the discarded one.
            initWriterDone = false;
            fieldsRead.SetAll(false);
            return this;
        }


        /// <summary> 
        /// to be called by a commit capable object, when a commit is to be written.
        /// </summary>
        public virtual AppDBObject commit()
        {
            // Makes sure the writer holds every field, even when no setter was called.
            initWriter();
            writer.setTypeCode(getTypeCode());
            // This always creates a new row. The callback runs only after the write.
            writer.create();
            if (commitCallback != null)
            {
                commitCallback.commitDone(this);
            }
            return this;

        }

        public virtual String[] getPropertyNames()
        {
            return PROPERTY_NAMES;
        }

        public virtual int getPropertyCount()
        {
            return FIELDCOUNT;
        }

        public virtual AppDBObject set(String name, String value)
        {
            if (("enabled").Equals(name))
            {
                setEnabled(TypeConv.toBoolean(value));
                return this;
            }
            log().warn("Could not setProperty : " + name + "=" + value);
            return this;
        }

        public virtual String get(String name)
        {
            if (("enabled").Equals(name))
            {
                return TypeConv.toString(getEnabled());
            }
            log().warn("Could not getProperty : " + name);
            return null;
        }

        public override String ToString()
        {
            StringBuilder buf = new StringBuilder();
            // Shows the cached field only. It is false if the field was never read or set.
            buf.Append("id=0x" + Helper.toHexString(id));
            buf.Append(", enabled=" + enabled);
            return buf.ToString();
        }

        /* 
        * Here follows the private section
        */
        private static readonly String[] PROPERTY_NAMES = new String[]{"enabled"};

        #region Private project fields

        private const int FIELDCOUNT = 1;

        /// <summary> this flag is a naming convention with the schema and can be used to
        /// distinguish this object type from other object types using the getTypeCode
        /// methods.
        /// </summary>
        public const byte TYPE = 67;
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;
        private bool enabled;
        /// <summary>
        /// One bit per column, kept parallel to FIELDCOUNT and to the column indexes used by the
        /// getters.
        /// </summary>
        private BitArray fieldsRead = new BitArray(FIELDCOUNT);
        #endregion
    }
}
