using System;
using dorsalin.log;
using dorsalin.util;
using System.Text;
using System.Collections;

namespace dorsalin.db
{
    /// <summary> Represents an instance of [IMADB].License table which is part of the
    /// sqlimadb database.
    /// The column names of the table are :
    /// id , license
    /// </summary>
    public class DBLicense : LogCapability, AppDBObject
    {

        /// <summary>
        /// Wraps the single License row. reader is null when the row is new.
        /// </summary>
        public DBLicense(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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


        /// <summary>
        /// Lazy read: column 0 is read from reader once and then cached. It may be null if reader
        /// returns null.
        /// </summary>
        public virtual System.String getLicense()
        {
            if (fieldsRead [0])
            {
                return license;
            }
            fieldsRead [0] = true;
            license = reader.getString(0);
            return license;
        }

        /// <summary>
        /// initWriter runs first so that an existing licence is copied into the writer before it is
        /// replaced.
        /// </summary>
        public virtual DBLicense setLicense(System.String license)
        {
            initWriter();
            this.license = license;
            writer.setString(0, license);
            // Marks the field as read, so getLicense returns this value and not the stored one.
            fieldsRead [0] = true;
            return this;
        }

        /// <summary>
        /// Loads the licence into the cache.
        /// </summary>
        public virtual AppDBObject readAll()
        {
            getLicense();
            return this;
        }

        /// <summary>
        /// Seeds the writer from src only if this writer is not yet prepared.
        /// </summary>
        public virtual DBLicense copy(DBLicense src)
        {
            initWriter(src);
            return this;
        }

        private void  initWriter()
        {
            initWriter(this);
        }

        /// <summary>
        /// initWriterDone is set before setLicense, which calls back into initWriter.
        /// </summary>
        private void  initWriter(DBLicense src)
        {
            if (initWriterDone)
            {
                return ;
            }
            else
            {
                writer.setFieldCount(FIELDCOUNT);
                initWriterDone = true;
                // A new record starts with an empty licence string.
                if (src.reader == null)
                {
                    // constructing a new record
                    setLicense("");
                    return ;
                }
                else
                {
                    // src is an existing record
                    setLicense(src.getLicense());
                    return ;
                }
            }
        }

        /// <summary> to be called by a commit capable object, when a commit is to be discarded
        /// 
        /// </summary>
        public virtual AppDBObject discardChanges()
        {
            // Resets only the writer flag. The cached licence stays.
            initWriterDone = false;
            return this;
        }


        /// <summary> 
        /// to be called by a commit capable object, when a commit is to be written.
        /// </summary>
        public virtual AppDBObject commit()
        {
            // Makes sure the writer holds the licence column before create.
            initWriter();
            writer.setTypeCode(getTypeCode());
            // Always creates a new row, and then notifies the callback if one was given.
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
            if (("license").Equals(name))
            {
                // The value passes through TypeConv.toString before it is stored.
                setLicense(TypeConv.toString(value));
                return this;
            }
            log().warn("Could not setProperty : " + name + "=" + value);
            return this;
        }

        public virtual String get(String name)
        {
            if (("license").Equals(name))
            {
                return TypeConv.toString(getLicense());
            }
            log().warn("Could not getProperty : " + name);
            return null;
        }

        public override String ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("id=0x" + Helper.toHexString(id));
            // Shows the cached licence, which is null if it was never read or set.
            buf.Append(", license=" + license);
            return buf.ToString();
        }

        /* 
        * Here follows the private section
        */
        private static readonly String[] PROPERTY_NAMES = new String[]{"license"};

        #region Private project fields

        private const int FIELDCOUNT = 1;

        /// <summary> this flag is a naming convention with the schema and can be used to
        /// distinguish this object type from other object types using the getTypeCode
        /// methods.
        /// </summary>
        public const byte TYPE = 10;
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;
        private System.String license;
        private BitArray fieldsRead = new BitArray(FIELDCOUNT);
        #endregion
    }
}
