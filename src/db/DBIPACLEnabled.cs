using System;
using dorsalin.log;
using dorsalin.util;
using System.Text;
using System.Collections;

namespace dorsalin.db
{
    /// <summary> Represents an instance of [IMADB].IPACLEnabled table which is part of the
    /// sqlimadb database.
    /// The column names of the table are :
    /// id , enabled
    /// </summary>
    public class DBIPACLEnabled : LogCapability, DBIFeatureEnabled, AppDBObject
    {

        /// <summary>
        /// Wraps one IPACLEnabled row. reader is null for a new record; writer receives the
        /// changes.
        /// </summary>
        public DBIPACLEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
        /// Lazy read: column 0 is fetched from reader once and cached. Set values take precedence
        /// after that.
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
        /// initWriter runs first so that an existing row's value is copied in before it is
        /// overwritten.
        /// </summary>
        public virtual DBIFeatureEnabled setEnabled(bool enabled)
        {
            initWriter();
            this.enabled = enabled;
            writer.setBoolean(0, enabled);
            // Marks the field as read so a later get does not reload the old stored value.
            fieldsRead [0] = true;
            return this;
        }

        /// <summary>
        /// Loads the lazy field so the object holds its value without going back to reader.
        /// </summary>
        public virtual AppDBObject readAll()
        {
            getEnabled();
            return this;
        }

        /// <summary>
        /// Seeds the writer from src only if this writer is not prepared yet.
        /// </summary>
        public virtual DBIPACLEnabled copy(DBIPACLEnabled src)
        {
            initWriter(src);
            return this;
        }

        private void  initWriter()
        {
            initWriter(this);
        }

        /// <summary>
        /// initWriterDone is set before setEnabled because setEnabled calls initWriter again.
        /// </summary>
        private void  initWriter(DBIPACLEnabled src)
        {
            if (initWriterDone)
            {
                return ;
            }
            else
            {
                writer.setFieldCount(FIELDCOUNT);
                initWriterDone = true;
                // A source with no reader is treated as new and gets the default false.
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
            // Resets the writer flag and fieldsRead, so cached values are reloaded.
            initWriterDone = false;
            fieldsRead.SetAll(false);
            return this;
        }


        /// <summary> 
        /// to be called by a commit capable object, when a commit is to be written.
        /// </summary>
        public virtual AppDBObject commit()
        {
            // Fills the writer with all fields before the row is written.
            initWriter();
            writer.setTypeCode(getTypeCode());
            // An existing record is rewritten at its reader's ID and returns early, so
            // commitCallback is not called on this path.
            if (reader != null)
            {
                writer.createAt(reader.getID());
                return this;
            }
            // Only a new record is created here, and only this path notifies the callback.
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
            // Prints the cached field, which is false if it was never read or set.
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
        public const byte TYPE = 81;
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;
        private bool enabled;
        /// <summary>
        /// One bit per column, kept in step with FIELDCOUNT.
        /// </summary>
        private BitArray fieldsRead = new BitArray(FIELDCOUNT);
        #endregion
    }
}
