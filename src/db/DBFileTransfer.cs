using System;
using System.Text;
using System.Collections;

using dorsalin.log;
using dorsalin.util;
using dorsalin.db;
namespace dorsalin.db
{
    /// <summary>
    ///  Object mapping for the table 'file_transfer'
    /// </summary>
    public class DBFileTransfer : LogCapability, AppDBObject
    {
        /// <summary>
        /// Eleven fields with indexes 0 to 10 in PROPERTY_NAMES order; fieldsRead and the writer
        /// are both sized from this.
        /// </summary>
        private const int FIELDCOUNT = 11;
        /// <summary>
        /// Written into every commit through setTypeCode.
        /// </summary>
        public const byte TYPE = 60;

        /// <summary>
        /// Null for an entry not yet stored; commit creates a new row whether or not it is set.
        /// </summary>
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;
        /// <summary>
        /// Unlike the email record, string fields here are stored as given, with no padding or
        /// width limit.
        /// </summary>
        private String protocol;
        private String from;
        private String to;
        private String file;
        private String directory;
        private int time;
        private int size;
        private int timeTaken;
        private bool secure;
        private bool upload;
        private bool allowed;
        /// <summary>
        /// One bit per field: set once the field holds a value read from the reader or set by the
        /// caller, so a getter never goes back to the reader and never overwrites a pending change.
        /// </summary>
        private BitArray fieldsRead = new BitArray(FIELDCOUNT);

        public DBFileTransfer(DBRObject reader,
                              DBWObject writer,
                              int id,
                              DBCommitCallback commitCallback)
        {
            this.reader = reader;
            this.writer = writer;
            this.id = id;
            this.commitCallback = commitCallback;
        }

        /// <summary>
        ///  Return the ID associated with this object
        /// </summary>
        /// <returns>the ID</returns>
        public int getID() { return id; }
        /// <summary>
        ///  Return the type associated with this object
        /// </summary>
        /// <returns>the type code</returns>
        public byte getType() { return TYPE; }
        /// <summary>
        ///  Return the type associated with this object
        /// </summary>
        /// <returns>the type code</returns>
        public byte getTypeCode() { return TYPE; }
        /// <summary>
        ///  Get the value of the field 'protocol'
        /// </summary>
        /// <returns>the value of 'protocol'</returns>
        public String getProtocol() {
            // A field that was set is already marked read, so this returns the buffered value and
            // not the stored one.
            if (fieldsRead.Get(0)) { return protocol; }
            // The bit is set before the read, so if the read throws the field later reads as its
            // default.
            fieldsRead.Set(0, true);
            protocol = reader.getString(0);
            return protocol;
        }
        /// <summary>
        ///  Set the value of the field 'protocol'
        /// </summary>
        /// <param name="protocol">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setProtocol(String protocol) {
            // initWriter must run before the field is assigned, because initWriter itself calls
            // setProtocol and would overwrite the new value.
            initWriter();
            this.protocol = protocol;
            // The value is passed on as given, with no length check and no padding.
            writer.setString(0, protocol);
            fieldsRead.Set(0, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'from'
        /// </summary>
        /// <returns>the value of 'from'</returns>
        public String getFrom() {
            if (fieldsRead.Get(1)) { return from; }
            fieldsRead.Set(1, true);
            from = reader.getString(1);
            return from;
        }
        /// <summary>
        ///  Set the value of the field 'from'
        /// </summary>
        /// <param name="from">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setFrom(String from) {
            initWriter();
            this.from = from;
            writer.setString(1, from);
            fieldsRead.Set(1, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'to'
        /// </summary>
        /// <returns>the value of 'to'</returns>
        public String getTo() {
            if (fieldsRead.Get(2)) { return to; }
            fieldsRead.Set(2, true);
            to = reader.getString(2);
            return to;
        }
        /// <summary>
        ///  Set the value of the field 'to'
        /// </summary>
        /// <param name="to">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setTo(String to) {
            initWriter();
            this.to = to;
            writer.setString(2, to);
            fieldsRead.Set(2, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'file'
        /// </summary>
        /// <returns>the value of 'file'</returns>
        public String getFile() {
            if (fieldsRead.Get(3)) { return file; }
            fieldsRead.Set(3, true);
            file = reader.getString(3);
            return file;
        }
        /// <summary>
        ///  Set the value of the field 'file'
        /// </summary>
        /// <param name="file">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setFile(String file) {
            initWriter();
            this.file = file;
            writer.setString(3, file);
            fieldsRead.Set(3, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'directory'
        /// </summary>
        /// <returns>the value of 'directory'</returns>
        public String getDirectory() {
            if (fieldsRead.Get(4)) { return directory; }
            fieldsRead.Set(4, true);
            directory = reader.getString(4);
            return directory;
        }
        /// <summary>
        ///  Set the value of the field 'directory'
        /// </summary>
        /// <param name="directory">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setDirectory(String directory) {
            initWriter();
            this.directory = directory;
            writer.setString(4, directory);
            fieldsRead.Set(4, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'time'
        /// </summary>
        /// <returns>the value of 'time'</returns>
        public int getTime() {
            // Integer fields are read lazily and cached the same way as the strings.
            if (fieldsRead.Get(5)) { return time; }
            fieldsRead.Set(5, true);
            time = reader.getInt(5);
            return time;
        }
        /// <summary>
        ///  Set the value of the field 'time'
        /// </summary>
        /// <param name="time">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setTime(int time) {
            // initWriter must run before the field is assigned, because initWriter itself calls
            // setTime and would overwrite the new value.
            initWriter();
            this.time = time;
            writer.setInt(5, time);
            fieldsRead.Set(5, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'size'
        /// </summary>
        /// <returns>the value of 'size'</returns>
        public int getSize() {
            if (fieldsRead.Get(6)) { return size; }
            fieldsRead.Set(6, true);
            size = reader.getInt(6);
            return size;
        }
        /// <summary>
        ///  Set the value of the field 'size'
        /// </summary>
        /// <param name="size">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setSize(int size) {
            initWriter();
            this.size = size;
            writer.setInt(6, size);
            fieldsRead.Set(6, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'timeTaken'
        /// </summary>
        /// <returns>the value of 'timeTaken'</returns>
        public int getTimeTaken() {
            if (fieldsRead.Get(7)) { return timeTaken; }
            fieldsRead.Set(7, true);
            timeTaken = reader.getInt(7);
            return timeTaken;
        }
        /// <summary>
        ///  Set the value of the field 'timeTaken'
        /// </summary>
        /// <param name="timeTaken">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setTimeTaken(int timeTaken) {
            initWriter();
            this.timeTaken = timeTaken;
            writer.setInt(7, timeTaken);
            fieldsRead.Set(7, true);
            return this;
        }
        /// <returns>the value of 'secure'.
        /// (wrapper for getSecure)
        /// </returns>
        public bool isSecure() { return getSecure(); }
        /// <summary>
        ///  Get the value of the field 'secure'
        /// </summary>
        /// <returns>the value of 'secure'</returns>
        public bool getSecure() {
            // Boolean fields use the same lazy read; the is-prefixed wrapper just calls this
            // getter.
            if (fieldsRead.Get(8)) { return secure; }
            fieldsRead.Set(8, true);
            secure = reader.getBoolean(8);
            return secure;
        }
        /// <summary>
        ///  Set the value of the field 'secure'
        /// </summary>
        /// <param name="secure">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setSecure(bool secure) {
            initWriter();
            this.secure = secure;
            writer.setBoolean(8, secure);
            fieldsRead.Set(8, true);
            return this;
        }
        /// <returns>the value of 'upload'.
        /// (wrapper for getUpload)
        /// </returns>
        public bool isUpload() { return getUpload(); }
        /// <summary>
        ///  Get the value of the field 'upload'
        /// </summary>
        /// <returns>the value of 'upload'</returns>
        public bool getUpload() {
            if (fieldsRead.Get(9)) { return upload; }
            fieldsRead.Set(9, true);
            upload = reader.getBoolean(9);
            return upload;
        }
        /// <summary>
        ///  Set the value of the field 'upload'
        /// </summary>
        /// <param name="upload">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setUpload(bool upload) {
            initWriter();
            this.upload = upload;
            writer.setBoolean(9, upload);
            fieldsRead.Set(9, true);
            return this;
        }
        /// <returns>the value of 'allowed'.
        /// (wrapper for getAllowed)
        /// </returns>
        public bool isAllowed() { return getAllowed(); }
        /// <summary>
        ///  Get the value of the field 'allowed'
        /// </summary>
        /// <returns>the value of 'allowed'</returns>
        public bool getAllowed() {
            if (fieldsRead.Get(10)) { return allowed; }
            fieldsRead.Set(10, true);
            allowed = reader.getBoolean(10);
            return allowed;
        }
        /// <summary>
        ///  Set the value of the field 'allowed'
        /// </summary>
        /// <param name="allowed">the new value</param
        /// <returns>this</returns>
        public DBFileTransfer setAllowed(bool allowed) {
            initWriter();
            this.allowed = allowed;
            writer.setBoolean(10, allowed);
            fieldsRead.Set(10, true);
            return this;
        }
        /// <summary>
        ///  Read all properties of this for later use
        /// </summary>
        /// <returns>this</returns>
        public AppDBObject readAll() {
            // Reads all eleven fields so later getters and ToString need no reader.
            getProtocol();
            getFrom();
            getTo();
            getFile();
            getDirectory();
            getTime();
            getSize();
            getTimeTaken();
            getSecure();
            getUpload();
            getAllowed();
            return this;
        }
        /// <summary>
        ///  Copy the values from <code>src</code>
        ///  to this
        /// </summary>
        /// <param name="src">object from where the values are to be copied</param>
        /// <returns>this</returns>
        public DBFileTransfer copy(DBFileTransfer src) {
            // Has an effect only before the first change; once this object has set a field,
            // copying from src does nothing until discardChanges.
            initWriter(src);
            return this;
        }
        /// <summary>
        ///  Initialize the writer to blank values
        /// </summary>
        private void initWriter() {
            initWriter(this);
        }
        /// <summary>
        ///  Initialize the writer with the values in <code>src</code>
        /// </summary>
        /// <param name="src">the source objects values</param>
        private void initWriter(DBFileTransfer src) {
            // Guards against recursion: the setters called below call initWriter again and return
            // here.
            if (initWriterDone) { return; }
            // The field count is set before the guard flag so the setters called below write into
            // a sized buffer.
            writer.setFieldCount(FIELDCOUNT);
            // The flag is set before the setters run; setting it later would let each setter
            // re-enter and fill the writer again.
            initWriterDone = true;
            // A new entry starts with empty strings, zero numbers and false flags, so every writer
            // field has a value before commit.
            if (src.reader == null) {
                setProtocol("");
                setFrom("");
                setTo("");
                setFile("");
                setDirectory("");
                setTime(0);
                setSize(0);
                setTimeTaken(0);
                setSecure(false);
                setUpload(false);
                setAllowed(false);
                return;
            }
            // Each field is copied through its getter, so values src has not yet read are loaded
            // from its reader.
            setProtocol(src.getProtocol());
            setFrom(src.getFrom());
            setTo(src.getTo());
            setFile(src.getFile());
            setDirectory(src.getDirectory());
            setTime(src.getTime());
            setSize(src.getSize());
            setTimeTaken(src.getTimeTaken());
            setSecure(src.getSecure());
            setUpload(src.getUpload());
            setAllowed(src.getAllowed());
        }
        public AppDBObject discardChanges() {
            // The flag is reset, and a loaded entry drops its cached fields so getters read the
            // stored values again.
            initWriterDone = false;
            if (reader != null) { fieldsRead.SetAll(false); }
            return this;
        }
        /// <summary>
        /// Commit the changes to DB.
        /// The object is always created new.
        /// </summary>
        /// <returns>this</returns>
        public AppDBObject commit() {
            // A commit with no prior set still fills every writer field, either from the stored
            // row or from blank values.
            initWriter();
            writer.setTypeCode(getTypeCode());
            // Every commit creates a new row, even when a reader is present, so committing a
            // loaded entry twice stores two entries.
            writer.create();
            // The callback is called on every commit here, since every commit creates a row.
            if (commitCallback != null) {
                commitCallback.commitDone(this);
            }
            return this;
        }
        /// <summary>
        /// Order must match the field indexes 0 to 10 used with the reader and writer.
        /// </summary>
        private static String[]  PROPERTY_NAMES = {"protocol","from","to","file","directory","time","size","timeTaken","secure","upload","allowed"};
        /// <summary>
        ///  Return an array of accessible property names
        /// </summary>
        /// <returns>an array of accessible property names</returns>
        public String[] getPropertyNames() { return PROPERTY_NAMES; }
        /// <summary>
        ///  Return the number of accessible properties
        /// </summary>
        /// <returns>the number of accessible properties</returns>
        public int getPropertyCount() { return FIELDCOUNT; }
        /// <summary>
        ///  Set the specified property to the specified value
        /// </summary>
        /// <param name="name">the property to set</param>
        /// <param name="value">the value to set it to</param>
        /// <returns>this</returns>
        public AppDBObject set(String name, String value) {
            if ("protocol".Equals(name)) {
                setProtocol(TypeConv.toString(value)); return this;
            }
            if ("from".Equals(name)) {
                setFrom(TypeConv.toString(value)); return this;
            }
            if ("to".Equals(name)) {
                setTo(TypeConv.toString(value)); return this;
            }
            if ("file".Equals(name)) {
                setFile(TypeConv.toString(value)); return this;
            }
            if ("directory".Equals(name)) {
                setDirectory(TypeConv.toString(value)); return this;
            }
            if ("time".Equals(name)) {
                // Numeric and boolean text is converted through TypeConv before it reaches the
                // typed setter.
                setTime(TypeConv.toInt(value)); return this;
            }
            if ("size".Equals(name)) {
                setSize(TypeConv.toInt(value)); return this;
            }
            if ("timeTaken".Equals(name)) {
                setTimeTaken(TypeConv.toInt(value)); return this;
            }
            if ("secure".Equals(name)) {
                setSecure(TypeConv.toBoolean(value)); return this;
            }
            if ("upload".Equals(name)) {
                setUpload(TypeConv.toBoolean(value)); return this;
            }
            if ("allowed".Equals(name)) {
                setAllowed(TypeConv.toBoolean(value)); return this;
            }
            // An unknown name is logged and ignored, so a misspelled property changes nothing and
            // raises no error.
            log().warn("Could not setProperty : " + name + "=" + value);
            return this;
        }
        /// <summary>
        ///  Get the value of the specified peoperty
        /// </summary>
        /// <param name="name">the name of the property</param>
        /// <returns>the value</returns>
        public String get(String name) {
            if ("protocol".Equals(name)) {
                return TypeConv.toString(getProtocol());
            }
            if ("from".Equals(name)) {
                return TypeConv.toString(getFrom());
            }
            if ("to".Equals(name)) {
                return TypeConv.toString(getTo());
            }
            if ("file".Equals(name)) {
                return TypeConv.toString(getFile());
            }
            if ("directory".Equals(name)) {
                return TypeConv.toString(getDirectory());
            }
            if ("time".Equals(name)) {
                return TypeConv.toString(getTime());
            }
            if ("size".Equals(name)) {
                return TypeConv.toString(getSize());
            }
            if ("timeTaken".Equals(name)) {
                return TypeConv.toString(getTimeTaken());
            }
            if ("secure".Equals(name)) {
                return TypeConv.toString(getSecure());
            }
            if ("upload".Equals(name)) {
                return TypeConv.toString(getUpload());
            }
            if ("allowed".Equals(name)) {
                return TypeConv.toString(getAllowed());
            }
            // Callers must handle null for an unknown name.
            log().warn("Could not getProperty : " + name); return null;
        }
        /// <summary>
        ///  String representation of this object.
        /// </summary>
        /// <returns>String repr. of this</returns>
        public override String ToString() {
            StringBuilder buff = new StringBuilder();
            // Shows only cached values without reading, so fields never read or set show as null,
            // 0 or false.
            buff.Append("id=0x" + Helper.toHexString(id));
            buff.Append( ", protocol=" + protocol);
            buff.Append( ", from=" + from);
            buff.Append( ", to=" + to);
            buff.Append( ", file=" + file);
            buff.Append( ", directory=" + directory);
            buff.Append(", time=" + time);
            buff.Append(", size=" + size);
            buff.Append(", timeTaken=" + timeTaken);
            buff.Append(", secure=" + secure);
            buff.Append(", upload=" + upload);
            buff.Append(", allowed=" + allowed);
            return buff.ToString();
        }
        
    }
}
