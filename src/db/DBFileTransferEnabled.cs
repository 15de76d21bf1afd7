using System;
using System.Collections;
using System.Text;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db
{
    /// <summary>
    /// Object that provides read/write access to a DBFileTransferEnabled object.
    /// <br>Type = 19
    /// <br>Field Count = 1
    /// <br><br><b>ID</b> : (0) <i>int</i>	
    /// <br><b>File Transfer</b> : enabled (0) <i>bool</i>	
    /// </summary>
    public class DBFileTransferEnabled : LogCapability, DBIFeatureEnabled, AppDBObject
    {   
        // Constants
        private const int FIELDCOUNT = 1; 
        private static String[] PROPERTY_NAMES = { "enabled" };
        public const byte TYPE = 19;

        // Variables
        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;

        private bool enabled;
        
        private BitArray fieldsRead = new BitArray(FIELDCOUNT);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="reader">The db object used to read data from the db.</param>
        /// <param name="writer">The db object used to write data into the db.</param>
        /// <param name="id">Identifier of this record.</param>
        /// <param name="commitCallback">Callback that is used when a commit has
        /// been performed.</param>
        public DBFileTransferEnabled(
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
        /// It is file transfer enabled (value true or false).
        /// </summary>
        /// <returns>the enabled value.</returns>
	    public bool isEnabled()
	    {	return getEnabled(); }

        /// <summary>
        /// It is file transfer enabled (value true or false).
        /// </summary>
        /// <returns>the enabled value.</returns>
	    public bool getEnabled()
	    {	
		    // The first call reads from the reader and caches; later calls, or any call after a
		    // set, use the cached value.
		    if (fieldsRead.Get(0))
			    return enabled;
		
		    fieldsRead.Set(0, true);
		    enabled = (bool) reader.getBoolean(0);
		    
		    return enabled;
	    }

	    /// <summary>
        /// It is file transfer enabled (value true or false).
        /// </summary>
        /// <param name="enabled">the enabled value to set.</param>
        /// <returns>This object with the setting applied.</returns>
	    public DBIFeatureEnabled setEnabled(bool enabled)
	    {	
		    // initWriter must run before the field is assigned, so that the stored value it copies
		    // is then overwritten by the new one.
		    initWriter();
		    this.enabled = enabled;
		    writer.setBoolean(0, enabled);
		    fieldsRead.Set(0, true);
		
		    return this;
	    }	
	
	    /// <summary>
	    /// Cascades all reads to obtain a full featured object 
	    /// </summary>
	    /// <returns></returns>
	    public AppDBObject readAll()
	    {
		    // Read all
		    getEnabled(); // Read
		    return this;
	    }
	
	    /// <summary>
	    /// Copies field states and field values from one object to another.
	    /// </summary>
	    /// <param name="src"></param>
	    /// <returns></returns>
	    public DBFileTransferEnabled copy(DBFileTransferEnabled src)
	    {
		    initWriter(src);		
		    return this;
	    }
	
	    private void initWriter()
	    {
		    initWriter(this);
	    }
	
	    /// <summary>
	    /// Seeds the writer with the full record once, before any field change; the flag is set
	    /// first because setEnabled calls back into this method.
	    /// </summary>
	    private void initWriter(DBFileTransferEnabled src)
	    {
		    if (initWriterDone)
			    return;
		
		    writer.setFieldCount(FIELDCOUNT);
		    initWriterDone = true;

		    // A new object with no reader gets false, so file transfer starts disabled.
		    if (src.reader == null)
		    {
			    setEnabled(false);
			    return;
		    }

		    setEnabled(src.getEnabled());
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
		    initWriter();
		    writer.setTypeCode(getTypeCode());
		    
		    // An existing record is rewritten in place under the reader's ID, and the commit
		    // callback is skipped. Only newly created records notify the callback.
		    if (reader != null)
		    {	
			    writer.createAt(reader.getID());
			    return this;
		    }
		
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
		    // Case-sensitive match; any other name is logged and ignored.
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
		    if ("enabled".Equals(name))
		    {	return TypeConv.toString(getEnabled()); }
	        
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
		
		    // Reflects the cache only; if enabled was never read or set, it shows false.
		    buf.Append("id=0x" + Helper.toHexString(id));
		    buf.Append(", enabled=" + enabled);

		    return buf.ToString();
	    }	
    }
}
