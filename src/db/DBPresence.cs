/*
 * Wraps one stored record of five fields (protocol, buddy, count, startTime and endTime). Reads
 * come lazily from a DBRObject and are cached, and writes are buffered in a DBWObject. Getters
 * load a field once and mark it in fieldsRead. Setters first run initWriter, which sizes the
 * writer and copies every field into it, and then replace one field. commit rewrites a record that
 * came through a reader at the reader's ID; only a new record is created and reported to the
 * commit callback.
 */
using System;
using System.Collections;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Resources;
using System.Text;

using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db {
public class DBPresence : LogCapability, AppDBObject
{

    /// <summary>
    /// Names in field-index order, matching the indices 0 to 4 used by the getters and setters.
    /// </summary>
    private static string[] PROPERTY_NAMES = new string[] { 
                "protocol" , 
                "buddy" , 
                "count" , 
                "startTime" , 
                "endTime"   };

    private const int FIELDCOUNT = 5;
    public const byte TYPE = 16;

    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone = false;
    private DBCommitCallback commitCallback;

    private string protocol;
    private string buddy;
    private int count;
    private int startTime;
    private int endTime;

    /// <summary>
    /// One bit per field; once set, the getter returns the cached value instead of reading.
    /// </summary>
    private System.Collections.BitArray fieldsRead = new System.Collections.BitArray(FIELDCOUNT);

    public DBPresence(DBRObject reader,DBWObject writer,int id,
          DBCommitCallback commitCallback) {
        this.reader = reader;
        this.writer = writer;
        this.id = id;
        this.commitCallback = commitCallback;
    }

    public int getID() {
        return id;
    }

    public byte getType() {
        return TYPE;
    }

    public byte getTypeCode() {
        return TYPE;
    }

    /// <summary>
    /// The first call reads index 0 from the reader and caches it; later calls return the cache,
    /// and the other getters do the same with their own index.
    /// </summary>
    public string getProtocol() {
        if (fieldsRead.Get(0))
            return protocol;
        fieldsRead.Set(0,true);
        string r = reader.getString(0);
        protocol = r;
        return r;
    }

    /// <summary>
    /// initWriter must run before the write so the writer already holds the other four fields. The
    /// cache is updated too, so getters see the new value before commit.
    /// </summary>
    public DBPresence setProtocol(string protocol) {
        initWriter();
        this.protocol = protocol;
        writer.setString(0, protocol);
        fieldsRead.Set(0, true);
        return this;    
    }

    public string getBuddy() {
        if (fieldsRead.Get(1))
            return buddy;
        fieldsRead.Set(1,true);
        string r = reader.getString(1);
        buddy = r;
        return r;
    }

    public DBPresence setBuddy(string buddy) {
        initWriter();
        this.buddy = buddy;
        writer.setString(1, buddy);
        fieldsRead.Set(1, true);
        return this;    
    }

    public int getCount() {
        if (fieldsRead.Get(2))
            return count;
        fieldsRead.Set(2,true);
        int r = reader.getInt(2);
        count = r;
        return r;
    }

    public DBPresence setCount(int count) {
        initWriter();
        this.count = count;
        writer.setInt(2, count);
        fieldsRead.Set(2, true);
        return this;    
    }

    public int getStartTime() {
        if (fieldsRead.Get(3))
            return startTime;
        fieldsRead.Set(3,true);
        int r = reader.getInt(3);
        startTime = r;
        return r;
    }

    public DBPresence setStartTime(int startTime) {
        initWriter();
        this.startTime = startTime;
        writer.setInt(3, startTime);
        fieldsRead.Set(3, true);
        return this;    
    }

    public int getEndTime() {
        if (fieldsRead.Get(4))
            return endTime;
        fieldsRead.Set(4,true);
        int r = reader.getInt(4);
        endTime = r;
        return r;
    }

    public DBPresence setEndTime(int endTime) {
        initWriter();
        this.endTime = endTime;
        writer.setInt(4, endTime);
        fieldsRead.Set(4, true);
        return this;    
    }

    public AppDBObject readAll() {
        getProtocol();
        getBuddy();
        getCount();
        getStartTime();
        getEndTime();
        return this;
    }

    /// <summary>
    /// Copies src's fields into this writer only if it is not yet initialized; otherwise the call
    /// does nothing.
    /// </summary>
    public DBPresence copy(DBPresence src) {
        initWriter(src);
        return this;
    }

    private void initWriter() {
        initWriter(this);
    }

    private void initWriter(DBPresence src) {
        if (initWriterDone)
            return;
        writer.setFieldCount(FIELDCOUNT);
        // The flag is set before the setters below, which re-enter initWriter and would otherwise
        // recurse.
        initWriterDone = true;
        // A null reader marks a new record, so fields start as empty strings and zeros. This also
        // fills the cache, so getters never use the reader.
        if (src.reader == null) {
            setProtocol("");
            setBuddy("");
            setCount( 0 );
            setStartTime( 0 );
            setEndTime( 0 );
            return;
        }
            // Each getter reads lazily from src, so the writer receives the whole stored record
            // before one field is changed.
            setProtocol(src.getProtocol());
            setBuddy(src.getBuddy());
            setCount(src.getCount());
            setStartTime(src.getStartTime());
            setEndTime(src.getEndTime());
    }

    /// <summary>
    /// Only clears the flag; the next setter or commit copies the fields again from the current
    /// cache and reader.
    /// </summary>
    public AppDBObject discardChanges() {
        initWriterDone = false;
        return this;
    }

    public AppDBObject commit() {
        initWriter();
        writer.setTypeCode(getTypeCode());
        // An existing record is written back at its reader's ID and the method returns here, so
        // the callback runs only after create for a new record.
        if (reader != null) {
            writer.createAt(reader.getID());
            return this;
        }
        writer.create();
        if (commitCallback != null)
            commitCallback.commitDone(this);
        return this;
    }

    public string[] getPropertyNames()
    {
        return PROPERTY_NAMES;
    }

    public int getPropertyCount() {
        return FIELDCOUNT;
    }

    /// <summary>
    /// Names match exactly and case-sensitively; a null or unknown name logs a warning and changes
    /// nothing. Values are converted through TypeConv to string or int.
    /// </summary>
    public AppDBObject set(string name , string value) {
        if ("protocol".Equals(name))
        {
            setProtocol( TypeConv.toString(value) );
            return this;
        }
        if ("buddy".Equals(name))
        {
            setBuddy( TypeConv.toString(value) );
            return this;
        }
        if ("count".Equals(name))
        {
            setCount( TypeConv.toInt(value) );
            return this;
        }
        if ("startTime".Equals(name))
        {
            setStartTime( TypeConv.toInt(value) );
            return this;
        }
        if ("endTime".Equals(name))
        {
            setEndTime( TypeConv.toInt(value) );
            return this;
        }
        log().warn("Could not setProperty : "+name+"="+value);
        return this;
    }

    /// <summary>
    /// Unknown or null names return null after a warning.
    /// </summary>
    public string get(string name) {
        if ("protocol".Equals(name))
            return TypeConv.toString( getProtocol());
        if ("buddy".Equals(name))
            return TypeConv.toString( getBuddy());
        if ("count".Equals(name))
            return TypeConv.toString( getCount());
        if ("startTime".Equals(name))
            return TypeConv.toString( getStartTime());
        if ("endTime".Equals(name))
            return TypeConv.toString( getEndTime());
        log().warn("Could not getProperty : "+name);
        return null;
    }

    /// <summary>
    /// Prints the backing fields rather than calling the getters, so unloaded fields appear as null
    /// or 0.
    /// </summary>
    public override string ToString() {
        StringBuilder s = new StringBuilder();
        s.Append("id=0x" + Helper.toHexString(id));
        s.Append(", protocol=" + protocol);
        s.Append(", buddy=" + buddy);
        s.Append(", count=" + count);
        s.Append(", startTime=" + startTime);
        s.Append(", endTime=" + endTime);
        return s.ToString();
    }
}
}
