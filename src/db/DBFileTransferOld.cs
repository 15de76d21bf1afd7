using System;
using System.Collections;
using System.Text;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db
{
    /// <summary>
    /// Object that provides read/write access to a DBFileTransferOld object.
    /// <br>Type = 53
    /// <br>Field Count = 11
    /// <br><br><b>ID</b> : (0) <i>int</i>	
    /// <br><b>Protocol</b> : protocol (0) <i>string - max length 20</i>	
    /// <br><b>From</b> : from (1) <i>string - max length 255</i>	
    /// <br><b>To</b> : to (2) <i>string - max length 255</i>	
    /// <br><b>File</b> : file (3) <i>string - max length 255</i>	
    /// <br><b>Directory</b> : directory (4) <i>string - max length 512</i>	
    /// <br><b>Time</b> : time (5) <i>datetime</i>	
    /// <br><b>Size</b> : size (6) <i>int</i>	
    /// <br><b>TimeTaken</b> : timeTaken (7) <i>int</i>	
    /// <br><b>Secure</b> : secure (8) <i>bool</i>	
    /// <br><b>Upload</b> : upload (9) <i>bool</i>	
    /// <br><b>Allowed</b> : allowed (10) <i>bool</i>	
    /// </summary>
    public class DBFileTransferOld : LogCapability, AppDBObject
    {   
        // Constants
        private const int FIELDCOUNT = 11; 
        private static String[] PROPERTY_NAMES = { "protocol", "from", "to", "file", "directory", "time", "size", "timeTaken", "secure", "upload", "allowed" };
        public const byte TYPE = 53;

        // Variables
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;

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
        /// One bit per field, indexed like PROPERTY_NAMES (0 protocol to 10 allowed).
        /// </summary>
        private BitArray fieldsRead = new BitArray(FIELDCOUNT);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="reader">The db object used to read data from the db.</param>
        /// <param name="writer">The db object used to write data into the db.</param>
        /// <param name="id">Identifier of this record.</param>
        /// <param name="commitCallback">Callback that is used when a commit has
        /// been performed.</param>
        public DBFileTransferOld(
            DBRObject reader,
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
        /// Returns the Identifier for this object.  This is used as a key for
        /// user interface.
        /// </summary>
        /// <returns>The object identifier.</returns>
        public int getID() 
	    {	return id; }
	
        /// <summary>
        /// Returns the Type Code for this object.  The type is defined as a static final field in the class.
        /// </summary>
        /// <returns>The object Type</returns>
        public byte getType()
	    {	return TYPE; }
	
        /// <summary>
        /// Returns the Type Code for this object.  The type is defined as a static final field in the class.
        /// </summary>
        /// <returns>The object Type</returns>
        public byte getTypeCode()
	    {	return TYPE; }
	
        /// <summary>
        /// One of, SFTP, FTP. Valid range :  0 SFTP, 1 FTP.  
        /// </summary>
        /// <returns>the protocol value.</returns>
	    public String getProtocol()
	    {	
		    if (fieldsRead.Get(0))
			    return protocol;
		
		    fieldsRead.Set(0, true);
		    protocol = (String) reader.getString(0);
		    
		    return protocol;
	    }

	    /// <summary>
        /// One of, SFTP, FTP. Valid range :  0 SFTP, 1 FTP.  
        /// </summary>
        /// <param name="protocol">the protocol value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setProtocol(String protocol)
	    {	
		    initWriter();
		    this.protocol = protocol;
		    writer.setString(0, protocol);
		    fieldsRead.Set(0, true);
		
		    return this;
	    }
	
        /// <summary>
        /// User that initiated file transfer.
        /// </summary>
        /// <returns>the from value.</returns>
	    public String getFrom()
	    {	
		    if (fieldsRead.Get(1))
			    return from;
		
		    fieldsRead.Set(1, true);
		    from = (String) reader.getString(1);
		    
		    return from;
	    }

	    /// <summary>
        /// User that initiated file transfer.
        /// </summary>
        /// <param name="from">the from value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setFrom(String from)
	    {	
		    initWriter();
		    this.from = from;
		    writer.setString(1, from);
		    fieldsRead.Set(1, true);
		
		    return this;
	    }
	
        /// <summary>
        /// Username on the device which the file was uploaded to or downloaded from.
        /// </summary>
        /// <returns>the to value.</returns>
	    public String getTo()
	    {	
		    if (fieldsRead.Get(2))
			    return to;
		
		    fieldsRead.Set(2, true);
		    to = (String) reader.getString(2);
		    
		    return to;
	    }

	    /// <summary>
        /// Username on the device which the file was uploaded to or downloaded from.
        /// </summary>
        /// <param name="to">the to value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setTo(String to)
	    {	
		    initWriter();
		    this.to = to;
		    writer.setString(2, to);
		    fieldsRead.Set(2, true);
		
		    return this;
	    }
	
        /// <summary>
        /// Name of the file that was uploaded or downloaded.
        /// </summary>
        /// <returns>the file value.</returns>
	    public String getFile()
	    {	
		    if (fieldsRead.Get(3))
			    return file;
		
		    fieldsRead.Set(3, true);
		    file = (String) reader.getString(3);
		    
		    return file;
	    }

	    /// <summary>
        /// Name of the file that was uploaded or downloaded.
        /// </summary>
        /// <param name="file">the file value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setFile(String file)
	    {	
		    initWriter();
		    this.file = file;
		    writer.setString(3, file);
		    fieldsRead.Set(3, true);
		
		    return this;
	    }
	
        /// <summary>
        /// Directory where the file was uploaded to or downloaded from. 
        /// </summary>
        /// <returns>the directory value.</returns>
	    public String getDirectory()
	    {	
		    if (fieldsRead.Get(4))
			    return directory;
		
		    fieldsRead.Set(4, true);
		    directory = (String) reader.getString(4);
		    
		    return directory;
	    }

	    /// <summary>
        /// Directory where the file was uploaded to or downloaded from. 
        /// </summary>
        /// <param name="directory">the directory value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setDirectory(String directory)
	    {	
		    initWriter();
		    this.directory = directory;
		    writer.setString(4, directory);
		    fieldsRead.Set(4, true);
		
		    return this;
	    }
	
        /// <summary>
        /// Time of transfer.
        /// </summary>
        /// <returns>the time value.</returns>
	    public int getTime()
	    {	
		    if (fieldsRead.Get(5))
			    return time;
		
		    fieldsRead.Set(5, true);
		    // time is stored as an int; its unit is decided by the caller.
		    time = (int) reader.getInt(5);
		    
		    return time;
	    }

	    /// <summary>
        /// Time of transfer.
        /// </summary>
        /// <param name="time">the time value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setTime(int time)
	    {	
		    initWriter();
		    this.time = time;
		    writer.setInt(5, time);
		    fieldsRead.Set(5, true);
		
		    return this;
	    }
	
        /// <summary>
        /// Size of file (in bytes).
        /// </summary>
        /// <returns>the size value.</returns>
	    public int getSize()
	    {	
		    if (fieldsRead.Get(6))
			    return size;
		
		    fieldsRead.Set(6, true);
		    size = (int) reader.getInt(6);
		    
		    return size;
	    }

	    /// <summary>
        /// Size of file (in bytes).
        /// </summary>
        /// <param name="size">the size value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setSize(int size)
	    {	
		    initWriter();
		    this.size = size;
		    writer.setInt(6, size);
		    fieldsRead.Set(6, true);
		
		    return this;
	    }
	
        /// <summary>
        /// Time taken to transfer file (in seconds).
        /// </summary>
        /// <returns>the timeTaken value.</returns>
	    public int getTimeTaken()
	    {	
		    if (fieldsRead.Get(7))
			    return timeTaken;
		
		    fieldsRead.Set(7, true);
		    timeTaken = (int) reader.getInt(7);
		    
		    return timeTaken;
	    }

	    /// <summary>
        /// Time taken to transfer file (in seconds).
        /// </summary>
        /// <param name="timeTaken">the timeTaken value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setTimeTaken(int timeTaken)
	    {	
		    initWriter();
		    this.timeTaken = timeTaken;
		    writer.setInt(7, timeTaken);
		    fieldsRead.Set(7, true);
		
		    return this;
	    }
	
        /// <summary>
        /// Whether file transfer is encrypted or not (value true or false).
        /// </summary>
        /// <returns>the secure value.</returns>
	    public bool isSecure()
	    {	return getSecure(); }

        /// <summary>
        /// Whether file transfer is encrypted or not (value true or false).
        /// </summary>
        /// <returns>the secure value.</returns>
	    public bool getSecure()
	    {	
		    if (fieldsRead.Get(8))
			    return secure;
		
		    fieldsRead.Set(8, true);
		    secure = (bool) reader.getBoolean(8);
		    
		    return secure;
	    }

	    /// <summary>
        /// Whether file transfer is encrypted or not (value true or false).
        /// </summary>
        /// <param name="secure">the secure value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setSecure(bool secure)
	    {	
		    initWriter();
		    this.secure = secure;
		    writer.setBoolean(8, secure);
		    fieldsRead.Set(8, true);
		
		    return this;
	    }	
	
        /// <summary>
        /// Whether file transfer is an upload or download (if value = true, the transfer was an upload).
        /// </summary>
        /// <returns>the upload value.</returns>
	    public bool isUpload()
	    {	return getUpload(); }

        /// <summary>
        /// Whether file transfer is an upload or download (if value = true, the transfer was an upload).
        /// </summary>
        /// <returns>the upload value.</returns>
	    public bool getUpload()
	    {	
		    if (fieldsRead.Get(9))
			    return upload;
		
		    fieldsRead.Set(9, true);
		    upload = (bool) reader.getBoolean(9);
		    
		    return upload;
	    }

	    /// <summary>
        /// Whether file transfer is an upload or download (if value = true, the transfer was an upload).
        /// </summary>
        /// <param name="upload">the upload value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setUpload(bool upload)
	    {	
		    initWriter();
		    this.upload = upload;
		    writer.setBoolean(9, upload);
		    fieldsRead.Set(9, true);
		
		    return this;
	    }	
	
        /// <summary>
        /// Whether the file transfer occurred (value true or false).
        /// </summary>
        /// <returns>the allowed value.</returns>
	    public bool isAllowed()
	    {	return getAllowed(); }

        /// <summary>
        /// Whether the file transfer occurred (value true or false).
        /// </summary>
        /// <returns>the allowed value.</returns>
	    public bool getAllowed()
	    {	
		    if (fieldsRead.Get(10))
			    return allowed;
		
		    fieldsRead.Set(10, true);
		    allowed = (bool) reader.getBoolean(10);
		    
		    return allowed;
	    }

	    /// <summary>
        /// Whether the file transfer occurred (value true or false).
        /// </summary>
        /// <param name="allowed">the allowed value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBFileTransferOld setAllowed(bool allowed)
	    {	
		    initWriter();
		    this.allowed = allowed;
		    writer.setBoolean(10, allowed);
		    fieldsRead.Set(10, true);
		
		    return this;
	    }	
	
	    /// <summary>
	    /// Cascades all reads to obtain a full featured object 
	    /// </summary>
	    /// <returns></returns>
	    public AppDBObject readAll()
	    {
		    // Read all
		    getProtocol(); // Read
		    getFrom(); // Read
		    getTo(); // Read
		    getFile(); // Read
		    getDirectory(); // Read
		    getTime(); // Read
		    getSize(); // Read
		    getTimeTaken(); // Read
		    getSecure(); // Read
		    getUpload(); // Read
		    getAllowed(); // Read
		    return this;
	    }
	
	    /// <summary>
	    /// Copies field states and field values from one object to another.
	    /// </summary>
	    /// <param name="src"></param>
	    /// <returns></returns>
	    public DBFileTransferOld copy(DBFileTransferOld src)
	    {
		    initWriterDone = false;
		    initWriter(src);		
		    return this;
	    }
	
	    private void initWriter()
	    {
		    initWriter(this);
	    }
	
	    /// <summary>
	    /// Every setter calls initWriter, so this guard is set before the setters below run;
	    /// otherwise they would recurse into it.
	    /// </summary>
	    private void initWriter(DBFileTransferOld src)
	    {
		    if (initWriterDone)
			    return;
		
		    writer.setFieldCount(FIELDCOUNT);
		    initWriterDone = true;

		    // With no reader and no values set on src there is nothing stored, so every field is
		    // written with empty or zero defaults, so the writer never holds an unset field.
		    if (src.reader == null && (src == this || !src.initWriterDone))
		    {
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

		    // Each src getter reads lazily from src's reader, so copying also fills src's cache.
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

	    /// <summary>
	    /// Resets the write cache and also the write initialised state.  After this is 
	    /// called, setXXX() will assume that all fields need to be re-initialised.  
	    /// Hence discarding changes.
	    /// </summary>
	    /// <returns>returns this object.</returns>
	    public AppDBObject discardChanges()
	    {	initWriterDone = false; if (reader != null) fieldsRead.SetAll(false); return this; }
	
	    /// <summary>
	    /// Commits all write cache into the database engine
	    /// </summary>
	    /// <returns>returns this object.</returns>
	    public AppDBObject commit()
	    {
		    // initWriter seeds all 11 fields so the created record is complete even if only some
		    // setters were called.
		    initWriter();
		    writer.setTypeCode(getTypeCode());
		    
		    // There is no reader check here: a commit always creates a new record, even for an
		    // object that was loaded from the database, and the callback always fires when one is
		    // present.
		    writer.create();
		    if (commitCallback != null)
			    commitCallback.commitDone(this);
		
		    return this;
	    }
        
        /// <summary>
        /// Returns the property name for this object.  If the object has 3 parameters, then an array of 3 names will be returned accordingly.  
        /// The form of the name is accessor name style, hence camel case, and begins with a lower case.
        /// </summary>
        /// <returns>An array of the object property names.</returns>
        public String[] getPropertyNames() 
	    {	return PROPERTY_NAMES; }
	
        /// <summary>
        /// Returns the number of properties in this object.  This is the number of fields the database has to store for this object.
        /// </summary>
        /// <returns>The number of properties in this object</returns>
        public int getPropertyCount() 
	    {	return FIELDCOUNT; }
	
        /// <summary>
        /// A generic set property method, where the field is identified by the property name.  
        /// If the field does not exists, it will be ignored.
        /// </summary>
        /// <param name="name">Name of the property to set.</param>
        /// <param name="value">Value in string to set for the property.</param>
        /// <returns>Returns this object with the setting applied.</returns>
        public AppDBObject set(String name, String value) 	
	    {	
		    // Name matching is case-sensitive; "timeTaken" must match exactly.
		    if ("protocol".Equals(name))
		    {	setProtocol(TypeConv.toString(value)); return this; }
	        
	        
		    if ("from".Equals(name))
		    {	setFrom(TypeConv.toString(value)); return this; }
	        
	        
		    if ("to".Equals(name))
		    {	setTo(TypeConv.toString(value)); return this; }
	        
	        
		    if ("file".Equals(name))
		    {	setFile(TypeConv.toString(value)); return this; }
	        
	        
		    if ("directory".Equals(name))
		    {	setDirectory(TypeConv.toString(value)); return this; }
	        
	        
		    // time, size and timeTaken go through TypeConv.toInt; strings all pass through
		    // TypeConv.toString.
		    if ("time".Equals(name))
		    {	setTime(TypeConv.toInt(value)); return this; }
	        
	        
		    if ("size".Equals(name))
		    {	setSize(TypeConv.toInt(value)); return this; }
	        
	        
		    if ("timeTaken".Equals(name))
		    {	setTimeTaken(TypeConv.toInt(value)); return this; }
	        
	        
		    if ("secure".Equals(name))
		    {	setSecure(TypeConv.toBoolean(value)); return this; }
	        
	        
		    if ("upload".Equals(name))
		    {	setUpload(TypeConv.toBoolean(value)); return this; }
	        
	        
		    if ("allowed".Equals(name))
		    {	setAllowed(TypeConv.toBoolean(value)); return this; }
	        
	        
		    log().warn("Could not setProperty : " + name + "=" + value);
		    return this;
	    }	
	
        /// <summary>
        /// A generic get property method, where the field is identified by the property name.  
        /// If the field does not exists, null will be returned.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public String get(String name) 	
	    {	
		    if ("protocol".Equals(name))
		    {	return TypeConv.toString(getProtocol()); }
	        
	        
		    if ("from".Equals(name))
		    {	return TypeConv.toString(getFrom()); }
	        
	        
		    if ("to".Equals(name))
		    {	return TypeConv.toString(getTo()); }
	        
	        
		    if ("file".Equals(name))
		    {	return TypeConv.toString(getFile()); }
	        
	        
		    if ("directory".Equals(name))
		    {	return TypeConv.toString(getDirectory()); }
	        
	        
		    if ("time".Equals(name))
		    {	return TypeConv.toString(getTime()); }
	        
	        
		    if ("size".Equals(name))
		    {	return TypeConv.toString(getSize()); }
	        
	        
		    if ("timeTaken".Equals(name))
		    {	return TypeConv.toString(getTimeTaken()); }
	        
	        
		    if ("secure".Equals(name))
		    {	return TypeConv.toString(getSecure()); }
	        
	        
		    if ("upload".Equals(name))
		    {	return TypeConv.toString(getUpload()); }
	        
	        
		    if ("allowed".Equals(name))
		    {	return TypeConv.toString(getAllowed()); }
	        
	        
		    log().warn("Could not getProperty : " + name);
		    return null;
	    }	
	
	    /// <summary>
	    ///  Gives a description for the object.
	    /// </summary>
	    /// <returns>a description given in a string format.</returns>
	    public override String ToString()
	    {
		    StringBuilder buf = new StringBuilder();
		
		    // Prints only the cached field values; unread fields show null or 0.
		    buf.Append("id=0x" + Helper.toHexString(id));
		    buf.Append(", protocol=" + protocol);
		    buf.Append(", from=" + from);
		    buf.Append(", to=" + to);
		    buf.Append(", file=" + file);
		    buf.Append(", directory=" + directory);
		    buf.Append(", time=" + time);
		    buf.Append(", size=" + size);
		    buf.Append(", timeTaken=" + timeTaken);
		    buf.Append(", secure=" + secure);
		    buf.Append(", upload=" + upload);
		    buf.Append(", allowed=" + allowed);

		    return buf.ToString();
	    }	
    }
}
