/*
 * Wraps one LoginAcct row of five fields (userID, password, name, dirID, dirType) behind a lazy
 * read cache and a deferred writer. Getters pull a column from the reader on first use and mark it
 * in fieldsRead. Setters first run initWriter, which fills the writer with every field once, then
 * overwrite their own field. commit sends the type code and the row to the writer and then
 * notifies the commit callback, while discardChanges lets the next edit refill the writer. For
 * each field, the column index, the PROPERTY_NAMES position and the fieldsRead bit are the same
 * number.
 */
using System;
using dorsalin.log;
using dorsalin.util;
using System.Text;
using System.Collections;

namespace dorsalin.db
{
    /// <summary> Represents an instance of [IMADB].LoginAcct table which is part of the
    /// sqlimadb database.
    /// The column names of the table are :
    /// id , userID , password , name , dirID , dirType
    /// </summary>
    public class DBLoginAcct : LogCapability, AppDBObject
    {

        /// <summary>
        /// reader is null for a record that does not exist yet, and initWriter and discardChanges
        /// branch on that. id is only returned by getID and printed by ToString.
        /// </summary>
        public DBLoginAcct(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
        /// Reads column 0 from the reader on the first call only. Later calls, and calls after a
        /// setter, return the cached field. The other getters follow the same pattern with their
        /// own index.
        /// </summary>
        public virtual System.String getUserID()
        {
            if (fieldsRead [0])
            {
                return userID;
            }
            fieldsRead [0] = true;
            userID = reader.getString(0);
            return userID;
        }

        public virtual DBLoginAcct setUserID(System.String userID)
        {
            // initWriter runs before the assignment, so on the first edit it copies all five
            // stored values (or the defaults) into the writer, and the new value then replaces
            // only userID. Example: setUserID("bob") on an existing row writes the stored
            // password, name, dirID and dirType, then "bob".
            initWriter();
            this.userID = userID;
            writer.setString(0, userID);
            // Setting the bit stops a later getUserID from reloading the old value from the
            // reader.
            fieldsRead [0] = true;
            return this;
        }

        public virtual System.String getPassword()
        {
            if (fieldsRead [1])
            {
                return password;
            }
            fieldsRead [1] = true;
            password = reader.getString(1);
            return password;
        }

        public virtual DBLoginAcct setPassword(System.String password)
        {
            initWriter();
            this.password = password;
            writer.setString(1, password);
            fieldsRead [1] = true;
            return this;
        }

        public virtual System.String getName()
        {
            if (fieldsRead [2])
            {
                return name;
            }
            fieldsRead [2] = true;
            name = reader.getString(2);
            return name;
        }

        public virtual DBLoginAcct setName(System.String name)
        {
            initWriter();
            this.name = name;
            writer.setString(2, name);
            fieldsRead [2] = true;
            return this;
        }

        public virtual System.String getDirID()
        {
            if (fieldsRead [3])
            {
                return dirID;
            }
            fieldsRead [3] = true;
            dirID = reader.getString(3);
            return dirID;
        }

        public virtual DBLoginAcct setDirID(System.String dirID)
        {
            initWriter();
            this.dirID = dirID;
            writer.setString(3, dirID);
            fieldsRead [3] = true;
            return this;
        }

        public virtual int getDirType()
        {
            if (fieldsRead [4])
            {
                return dirType;
            }
            fieldsRead [4] = true;
            dirType = reader.getInt(4);
            return dirType;
        }

        public virtual DBLoginAcct setDirType(int dirType)
        {
            initWriter();
            this.dirType = dirType;
            writer.setInt(4, dirType);
            fieldsRead [4] = true;
            return this;
        }

        /// <summary>
        /// Calls every getter so all five columns are cached and ToString can show them.
        /// </summary>
        public virtual AppDBObject readAll()
        {
            getUserID();
            getPassword();
            getName();
            getDirID();
            getDirType();
            return this;
        }

        public virtual DBLoginAcct copy(DBLoginAcct src)
        {
            // Copies src's fields into this object's writer, but only while this writer is not yet
            // prepared; after any setter or commit has run, copy does nothing. If src has no
            // reader, the defaults are written instead of src's values.
            initWriter(src);
            return this;
        }

        private void  initWriter()
        {
            initWriter(this);
        }

        private void  initWriter(DBLoginAcct src)
        {
            // This guard makes the field fill happen once per edit cycle, and discardChanges
            // clears it.
            if (initWriterDone)
            {
                return ;
            }
            else
            {
                // The writer is sized to five fields before any value is set into it.
                writer.setFieldCount(FIELDCOUNT);
                // The flag is set before the setters below run, because each setter calls
                // initWriter again. With the flag set, those nested calls return at once instead
                // of recursing without end.
                initWriterDone = true;
                if (src.reader == null)
                {
                    // constructing a new record
                    setUserID("");
                    setPassword("");
                    setName("");
                    setDirID("");
                    // A new record starts with empty strings and a dirType of 0.
                    setDirType(0);
                    return ;
                }
                else
                {
                    // src is an existing record
                    setUserID(src.getUserID());
                    setPassword(src.getPassword());
                    setName(src.getName());
                    setDirID(src.getDirID());
                    setDirType(src.getDirType());
                    return ;
                }
            }
        }

        /// <summary> to be called by a commit capable object, when a commit is to be discarded
        /// 
        /// </summary>
        public virtual AppDBObject discardChanges()
        {
            // Resets the writer flag and, for an existing record, the read flags so fields are read again.
            initWriterDone = false;
            // When reader is null the read flags stay set, so getters keep returning the in-memory
            // values rather than calling a missing reader.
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
            // Makes sure the writer holds all five fields even if no setter ran. For example, an
            // untouched existing row is written with its stored values.
            initWriter();
            writer.setTypeCode(getTypeCode());
            writer.create();
            if (commitCallback != null)
            {
                // The callback runs only after create returns. DBLinkOnCommit, for one, uses
                // getType and getID to link the record to its parent.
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
            // Names are matched case-sensitively, and a null name matches nothing. Each value is
            // converted through TypeConv and then handed to the normal setter.
            if (("userID").Equals(name))
            {
                setUserID(TypeConv.toString(value));
                return this;
            }
            if (("password").Equals(name))
            {
                setPassword(TypeConv.toString(value));
                return this;
            }
            if (("name").Equals(name))
            {
                setName(TypeConv.toString(value));
                return this;
            }
            if (("dirID").Equals(name))
            {
                setDirID(TypeConv.toString(value));
                return this;
            }
            if (("dirType").Equals(name))
            {
                setDirType(TypeConv.toInt(value));
                return this;
            }
            // Unknown names are logged and ignored, and the object is returned unchanged.
            log().warn("Could not setProperty : " + name + "=" + value);
            return this;
        }

        public virtual String get(String name)
        {
            if (("userID").Equals(name))
            {
                return TypeConv.toString(getUserID());
            }
            if (("password").Equals(name))
            {
                return TypeConv.toString(getPassword());
            }
            if (("name").Equals(name))
            {
                return TypeConv.toString(getName());
            }
            if (("dirID").Equals(name))
            {
                return TypeConv.toString(getDirID());
            }
            if (("dirType").Equals(name))
            {
                return TypeConv.toString(getDirType());
            }
            // An unknown name is logged and yields null.
            log().warn("Could not getProperty : " + name);
            return null;
        }

        public override String ToString()
        {
            // Prints the cached fields directly instead of calling the getters, so columns not yet
            // read show as null or 0. The password is masked unless it is null.
            StringBuilder buf = new StringBuilder();
            buf.Append("id=0x" + Helper.toHexString(id));
            buf.Append(", userID=" + userID);
            buf.Append(", password=" + (password == null ? "null" : "********"));
            buf.Append(", name=" + name);
            buf.Append(", dirID=" + dirID);
            buf.Append(", dirType=" + dirType);
            return buf.ToString();
        }

        /* 
        * Here follows the private section
        */
        private static readonly String[] PROPERTY_NAMES = new String[]{"userID", "password", "name", "dirID", "dirType"};

        #region Private project fields

        /// <summary>
        /// This must equal the length of PROPERTY_NAMES and the number of indexed columns, since it
        /// sizes both the writer and fieldsRead.
        /// </summary>
        private const int FIELDCOUNT = 5;

        /// <summary> this flag is a naming convention with the schema and can be used to
        /// distinguish this object type from other object types using the getTypeCode
        /// methods.
        /// </summary>
        public const byte TYPE = 63;
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;
        private System.String userID;
        private System.String password;
        private System.String name;
        private System.String dirID;
        private int dirType;
        /// <summary>
        /// Holds one bit per column index, and a set bit means the matching field already holds the
        /// current value.
        /// </summary>
        private BitArray fieldsRead = new BitArray(FIELDCOUNT);
        #endregion
    }
}
