using System;
using dorsalin.log;
using dorsalin.util;
using System.Text;
using System.Collections;

namespace dorsalin.db
{
    /// <summary> Represents an instance of [IMADB].LoginAcctsEnabled table which is part of the
    /// sqlimadb database.
    /// The column names of the table are :
    /// id , enabled
    /// </summary>
    public class DBLoginAcctsEnabled : LogCapability, DBIFeatureEnabled, AppDBObject
    {

        /// <summary>
        /// Wraps one LoginAcctsEnabled row. reader is null for a new record.
        /// </summary>
        public DBLoginAcctsEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
        /// Lazy read: column 0 is fetched from reader once and then cached.
        /// </summary>
        public virtual bool getEnabled()
        {
            if (fieldsRead [0])
            {
                return enabled;
            }
            fieldsRead [0] = true;
            enabled = reader.getBoolean(0);
            return enabled;
        }

        /// <summary>
        /// The writer is prepared first, so the stored value is copied before being replaced.
        /// </summary>
        public virtual DBIFeatureEnabled setEnabled(bool enabled)
        {
            initWriter();
            this.enabled = enabled;
            writer.setBoolean(0, enabled);
            // Marks the field as read so get returns this value.
            fieldsRead [0] = true;
            return this;
        }

        /// <summary>
        /// Loads the field into the cache.
        /// </summary>
        public virtual AppDBObject readAll()
        {
            getEnabled();
            return this;
        }

        /// <summary>
        /// Seeds the writer from src only if it is not already prepared.
        /// </summary>
        public virtual DBLoginAcctsEnabled copy(DBLoginAcctsEnabled src)
        {
            initWriter(src);
            return this;
        }

        private void  initWriter()
        {
            initWriter(this);
        }

        /// <summary>
        /// The flag is set before setEnabled, which calls initWriter again.
        /// </summary>
        private void  initWriter(DBLoginAcctsEnabled src)
        {
            if (initWriterDone)
            {
                return ;
            }
            else
            {
                writer.setFieldCount(FIELDCOUNT);
                initWriterDone = true;
                // A new record defaults to false.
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
            // The writer flag is reset. For an existing record the cached value is dropped.
            initWriterDone = false;
            if (reader != null)
            {
                fieldsRead.SetAll(false);
            }
            return this;
        }


        /// <summary> 
        /// to be called by a commit capable object, when a commit is to be written.
        /// </summary>
        public virtual AppDBObject commit()
        {
            initWriter();
            writer.setTypeCode(getTypeCode());
            // An existing row is rewritten at reader's ID and returns early, so the callback runs
            // only for a new row.
            if (reader != null)
            {
                writer.createAt(reader.getID());
                return this;
            }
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
            buf.Append("id=0x" + Helper.toHexString(id));
            // Shows the cached field, which is false if it was never loaded.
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
        public const byte TYPE = 62;
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;
        private bool enabled;
        private BitArray fieldsRead = new BitArray(FIELDCOUNT);
        #endregion
    }
}
