/*
 * Wraps one stored record of five fields (identifiedBy, time, status, description and standard).
 * Reads come lazily from a DBRObject and are cached, and writes are buffered in a DBWObject. Each
 * getter reads its field once and marks it in fieldsRead. Each setter runs initWriter first, which
 * sizes the writer and copies all current fields into it, then replaces one. commit always creates
 * the record through the writer, whether or not a reader exists, and then tells the callback.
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
public class DBPresenceStatus : LogCapability, AppDBObject
{

    /// <summary>
    /// Field-index order runs from identifiedBy at 0 to standard at 4, the indices used by the
    /// getters and setters.
    /// </summary>
    private static string[] PROPERTY_NAMES = new string[] { 
                "identifiedBy" , 
                "time" , 
                "status" , 
                "description" , 
                "standard"   };

    private const int FIELDCOUNT = 5;
    public const byte TYPE = 17;

    private DBRObject reader;
    private DBWObject writer;
    private int id;
    /// <summary>
    /// True once the writer is sized and filled for the current edit.
    /// </summary>
    private bool initWriterDone = false;
    private DBCommitCallback commitCallback;

    private string identifiedBy;
    private int time;
    private string status;
    private string description;
    private bool standard;    

    /// <summary>
    /// Tracks which of the five fields are cached; a set bit means the reader is not consulted
    /// again.
    /// </summary>
    private System.Collections.BitArray fieldsRead = new System.Collections.BitArray(FIELDCOUNT);

    public DBPresenceStatus(DBRObject reader,DBWObject writer,int id,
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
    /// The first call reads index 0 and caches it; the other getters repeat this with their own
    /// index.
    /// </summary>
    public string getIdentifiedBy() {
        if (fieldsRead.Get(0))
            return identifiedBy;
        fieldsRead.Set(0,true);
        string r = reader.getString(0);
        identifiedBy = r;
        return r;
    }

    /// <summary>
    /// The writer is initialized before the write so it already holds the other four fields; the
    /// new value is cached so getIdentifiedBy returns it before commit.
    /// </summary>
    public DBPresenceStatus setIdentifiedBy(string identifiedBy) {
        initWriter();
        this.identifiedBy = identifiedBy;
        writer.setString(0, identifiedBy);
        fieldsRead.Set(0, true);
        return this;    
    }

    public int getTime() {
        if (fieldsRead.Get(1))
            return time;
        fieldsRead.Set(1,true);
        int r = reader.getInt(1);
        time = r;
        return r;
    }

    public DBPresenceStatus setTime(int time) {
        initWriter();
        this.time = time;
        writer.setInt(1, time);
        fieldsRead.Set(1, true);
        return this;    
    }

    public string getStatus() {
        if (fieldsRead.Get(2))
            return status;
        fieldsRead.Set(2,true);
        string r = reader.getString(2);
        status = r;
        return r;
    }

    public DBPresenceStatus setStatus(string status) {
        initWriter();
        this.status = status;
        writer.setString(2, status);
        fieldsRead.Set(2, true);
        return this;    
    }

    public string getDescription() {
        if (fieldsRead.Get(3))
            return description;
        fieldsRead.Set(3,true);
        string r = reader.getString(3);
        description = r;
        return r;
    }

    public DBPresenceStatus setDescription(string description) {
        initWriter();
        this.description = description;
        writer.setString(3, description);
        fieldsRead.Set(3, true);
        return this;    
    }

    /// <summary>
    /// Alias for getStandard.
    /// </summary>
    public bool isStandard() {
        return getStandard();
    }

    public bool getStandard() {
        if (fieldsRead.Get(4))
            return standard;
        fieldsRead.Set(4,true);
        bool r = reader.getBoolean(4);
        standard = r;
        return r;
    }

    public DBPresenceStatus setStandard(bool standard) {
        initWriter();
        this.standard = standard;
        writer.setBoolean(4, standard);
        fieldsRead.Set(4, true);
        return this;    
    }

    /// <summary>
    /// Loads all five fields so later getters and ToString use cached values.
    /// </summary>
    public AppDBObject readAll() {
        getIdentifiedBy();
        getTime();
        getStatus();
        getDescription();
        getStandard();
        return this;
    }

    /// <summary>
    /// Copies src's fields into this writer, but only when no setter or copy has initialized it
    /// yet.
    /// </summary>
    public DBPresenceStatus copy(DBPresenceStatus src) {
        initWriter(src);
        return this;
    }

    private void initWriter() {
        initWriter(this);
    }

    private void initWriter(DBPresenceStatus src) {
        if (initWriterDone)
            return;
        writer.setFieldCount(FIELDCOUNT);
        // Must precede the setters below, since each of them re-enters initWriter.
        initWriterDone = true;
        // A new record without a reader gets empty strings, zero time and false, which also fills
        // the cache.
        if (src.reader == null) {
            setIdentifiedBy("");
            setTime( 0 );
            setStatus("");
            setDescription("");
            setStandard( false );
            return;
        }
            // Takes each value through src's getters, so the whole record reaches the writer
            // before one field changes. For example, setStatus on a loaded record writes all five
            // stored values, then overwrites index 2.
            setIdentifiedBy(src.getIdentifiedBy());
            setTime(src.getTime());
            setStatus(src.getStatus());
            setDescription(src.getDescription());
            setStandard(src.getStandard());
    }

    /// <summary>
    /// Only clears the flag; cached values stay and are copied again by the next setter or commit.
    /// </summary>
    public AppDBObject discardChanges() {
        initWriterDone = false;
        return this;
    }

    /// <summary>
    /// initWriter guarantees a complete record even when no setter ran. create is used regardless
    /// of the reader, and then the callback, if any, gets this object.
    /// </summary>
    public AppDBObject commit() {
        initWriter();
        writer.setTypeCode(getTypeCode());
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
    /// Names match exactly and case-sensitively; null or unknown names log a warning and change
    /// nothing.
    /// </summary>
    public AppDBObject set(string name , string value) {
        if ("identifiedBy".Equals(name))
        {
            setIdentifiedBy( TypeConv.toString(value) );
            return this;
        }
        if ("time".Equals(name))
        {
            setTime( TypeConv.toInt(value) );
            return this;
        }
        if ("status".Equals(name))
        {
            setStatus( TypeConv.toString(value) );
            return this;
        }
        if ("description".Equals(name))
        {
            setDescription( TypeConv.toString(value) );
            return this;
        }
        if ("standard".Equals(name))
        {
            setStandard( TypeConv.toBoolean(value) );
            return this;
        }
        log().warn("Could not setProperty : "+name+"="+value);
        return this;
    }

    /// <summary>
    /// Unknown names give null after a warning.
    /// </summary>
    public string get(string name) {
        if ("identifiedBy".Equals(name))
            return TypeConv.toString( getIdentifiedBy());
        if ("time".Equals(name))
            return TypeConv.toString( getTime());
        if ("status".Equals(name))
            return TypeConv.toString( getStatus());
        if ("description".Equals(name))
            return TypeConv.toString( getDescription());
        if ("standard".Equals(name))
            return TypeConv.toString( getStandard());
        log().warn("Could not getProperty : "+name);
        return null;
    }

    /// <summary>
    /// Uses the backing fields, so unloaded ones show null, 0 or false.
    /// </summary>
    public override string ToString() {
        StringBuilder s = new StringBuilder();
        s.Append("id=0x" + Helper.toHexString(id));
        s.Append(", identifiedBy=" + identifiedBy);
        s.Append(", time=" + time);
        s.Append(", status=" + status);
        s.Append(", description=" + description);
        s.Append(", standard=" + standard);
        return s.ToString();
    }
}
}
