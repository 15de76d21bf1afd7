using System;
using System.Collections;
using System.Text;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db
{
    /// <summary>
    /// Object that provides read/write access to a DBFileTransferMember object.
    /// <br>Type = 20
    /// <br>Field Count = 3
    /// <br><br><b>ID</b> : (0) <i>int</i>	
    /// <br><b>Protocol</b> : protocol (0) <i>string - max length 20</i>	
    /// <br><b>Username</b> : userid (1) <i>string - max length 50</i>	
    /// <br><b>File Transfer</b> : enabled (2) <i>bool</i>	
    /// </summary>
    public class DBFileTransferMember : LogCapability, DBIFeatureMember, AppDBObject
    {   
        // Constants
        private const int FIELDCOUNT = 3; 
        private static String[] PROPERTY_NAMES = { "protocol", "userid", "enabled" };
        public const byte TYPE = 20;

        // Variables
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;

        private String protocol;
        private String userid;
        private bool enabled;
        
        /// <summary>
        /// Bits 0 to 2 track protocol, userid and enabled, matching their reader and writer
        /// indices.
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
        public DBFileTransferMember(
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
		    protocol = reader == null ? "" : (String) reader.getString(0);
		    
		    return protocol;
	    }

	    /// <summary>
        /// One of, SFTP, FTP. Valid range :  0 SFTP, 1 FTP.  
        /// </summary>
        /// <param name="protocol">the protocol value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBIFeatureMember setProtocol(String protocol)
	    {	
		    // initWriter first copies all three stored fields into the writer, so that changing
		    // one field keeps the other two.
		    initWriter();
		    this.protocol = protocol;
		    writer.setString(0, protocol);
		    fieldsRead.Set(0, true);
		
		    return this;
	    }
	
        /// <summary>
        /// A username defined on the device. 
        /// </summary>
        /// <returns>the userid value.</returns>
	    public String getUserid()
	    {	
		    if (fieldsRead.Get(1))
			    return userid;
		
		    fieldsRead.Set(1, true);
		    userid = reader == null ? "" : (String) reader.getString(1);
		    
		    return userid;
	    }

	    /// <summary>
        /// A username defined on the device. 
        /// </summary>
        /// <param name="userid">the userid value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBIFeatureMember setUserid(String userid)
	    {	
		    initWriter();
		    this.userid = userid;
		    writer.setString(1, userid);
		    fieldsRead.Set(1, true);
		
		    return this;
	    }
	
        /// <summary>
        /// Whether file transfer is enabled for this user (value true or false).
        /// </summary>
        /// <returns>the enabled value.</returns>
	    public bool isEnabled()
	    {	return getEnabled(); }

        /// <summary>
        /// Whether file transfer is enabled for this user (value true or false).
        /// </summary>
        /// <returns>the enabled value.</returns>
	    public bool getEnabled()
	    {	
		    if (fieldsRead.Get(2))
			    return enabled;
		
		    fieldsRead.Set(2, true);
		    enabled = reader != null && (bool) reader.getBoolean(2);
		    
		    return enabled;
	    }

	    /// <summary>
        /// Whether file transfer is enabled for this user (value true or false).
        /// </summary>
        /// <param name="enabled">the enabled value to set.</param>
        /// <returns>this object with the setting applied.</returns>
	    public DBIFeatureMember setEnabled(bool enabled)
	    {	
		    initWriter();
		    this.enabled = enabled;
		    writer.setBoolean(2, enabled);
		    fieldsRead.Set(2, true);
		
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
		    getUserid(); // Read
		    getEnabled(); // Read
		    return this;
	    }
	
	    /// <summary>
	    /// Copies field states and field values from one object to another.
	    /// </summary>
	    /// <param name="src"></param>
	    /// <returns></returns>
	    public DBFileTransferMember copy(DBFileTransferMember src)
	    {
		    initWriter(src);		
		    return this;
	    }
	
	    private void initWriter()
	    {
		    initWriter(this);
	    }
	
	    /// <summary>
	    /// The guard flag is set before the setters below run, since each one calls initWriter.
	    /// </summary>
	    private void initWriter(DBFileTransferMember src)
	    {
		    if (initWriterDone)
			    return;
		
		    writer.setFieldCount(FIELDCOUNT);
		    initWriterDone = true;

		    // A new member with no reader starts with an empty protocol, an empty userid and
		    // transfer disabled.
		    if (src == this && reader == null)
		    {
			    setProtocol("");
			    setUserid("");
			    setEnabled(false);
			    return;
		    }

		    // When copying, src's values are read lazily (through its own reader when it has one)
		    // into this object's writer.
		    setProtocol(src.getProtocol());
		    setUserid(src.getUserid());
		    setEnabled(src.getEnabled());
	    }

	    /// <summary>
	    /// Resets the write cache and also the write initialised state.  After this is 
	    /// called, setXXX() will assume that all fields need to be re-initialised.  
	    /// Hence discarding changes.
	    /// </summary>
	    /// <returns>returns this object.</returns>
	    public AppDBObject discardChanges()
	    {	initWriterDone = false; fieldsRead.SetAll(false); return this; }
	
	    /// <summary>
	    /// Commits all write cache into the database engine
	    /// </summary>
	    /// <returns>returns this object.</returns>
	    public AppDBObject commit()
	    {
		    initWriter();
		    writer.setTypeCode(getTypeCode());
		    
		    // Unlike the feature-enabled records, there is no createAt: every commit creates a new
		    // record, even for a member that was loaded, and the callback always fires when one is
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
		    // Names are matched exactly and case-sensitively; an unknown name only produces a
		    // warning.
		    if ("protocol".Equals(name))
		    {	setProtocol(TypeConv.toString(value)); return this; }
	        
	        
		    if ("userid".Equals(name))
		    {	setUserid(TypeConv.toString(value)); return this; }
	        
	        
		    if ("enabled".Equals(name))
		    {	setEnabled(TypeConv.toBoolean(value)); return this; }
	        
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
	        
	        
		    if ("userid".Equals(name))
		    {	return TypeConv.toString(getUserid()); }
	        
	        
		    if ("enabled".Equals(name))
		    {	return TypeConv.toString(getEnabled()); }
	        
		    // An unknown name returns null rather than an empty string.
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
		
		    // Prints the cached values only; unread fields appear as empty (null) strings or
		    // false.
		    buf.Append("id=0x" + Helper.toHexString(id));
		    buf.Append(", protocol=" + protocol);
		    buf.Append(", userid=" + userid);
		    buf.Append(", enabled=" + enabled);

		    return buf.ToString();
	    }	
    }
}
