/*
 * Holds one boolean "enabled" record, read through a reader for stored data and written through a
 * writer for changes. Reads are lazy: fieldsRead marks the field as loaded, so the reader is asked
 * at most once. Every write first runs initWriter, which sizes the writer and copies the current
 * value into it. commit then rewrites the stored record at the reader's id, or creates a new one
 * and reports it through the callback. DBAIMEnabledComparator sorts these records by the same
 * property name.
 */
using System;
using System.Text;
using System.Collections;

using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db
{
public class DBAIMEnabled : LogCapability, DBIFeatureEnabled, AppDBObject
{
    private const int FIELDCOUNT = 1;
    private readonly static string[] PROPERTY_NAMES = new string[]
    {
        "enabled",
    };
    public const byte TYPE = (byte) 57;
    
    private DBRObject reader;
    private DBWObject writer;
    private int id;
    /// <summary>
    /// One bit per field. Bit 0 set means enabled already holds a loaded or assigned value.
    /// </summary>
    private BitArray fieldsRead=new BitArray(FIELDCOUNT);
    private bool initWriterDone;
    private DBCommitCallback commitCallback;
    
    private bool enabled;

    public DBAIMEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
    {
        this.reader = reader;
        this.writer = writer;
        this.id = id;
        this.commitCallback = commitCallback;
    }
    
    public int getID()
    {
        return id;
    }
    public byte getType()
    { 
        return TYPE; 
    }
    public byte getTypeCode()
    {
        return TYPE; 
    }    
    public bool isEnabled()
    {
        return getEnabled();
    }
    public bool getEnabled()
    {
        if (!fieldsRead.Get(0))
        {
            fieldsRead.Set(0, true);
            enabled = reader.getBoolean(0);
        }
        return enabled;
    }
    public DBIFeatureEnabled setEnabled(bool enabled)
    {
        // initWriter runs before the assignment so that the stored value it copies in cannot
        // overwrite the new one.
        initWriter();
        this.enabled = enabled;
        writer.setBoolean(0, enabled);
        fieldsRead.Set(0, true);
        return this;
    }
    public AppDBObject readAll()
    {
        getEnabled();
        return this;
    }
    public DBAIMEnabled copy(DBAIMEnabled src)
    {
        initWriter(src);
        return this;
    }
    
    private void initWriter()
    {
        initWriter(this);
    }
    
    private void initWriter(DBAIMEnabled src)
    {
        if (initWriterDone) return;
        writer.setFieldCount(FIELDCOUNT);
        // The flag is set before the nested setEnabled call below, which calls initWriter again
        // and must return at once for the recursion to stop.
        initWriterDone = true;
        // With no reader there is no stored record, so the writer is seeded with false.
        if (src.reader == null) 
        {
            setEnabled(false);
            return;
        }
        setEnabled(src.getEnabled());
    }
    
    public AppDBObject discardChanges()
    {
        // Only clears the flag, so the next write or commit runs initWriter and seeds the writer
        // again. The cached enabled value and fieldsRead are kept.
        initWriterDone = false;
        return this;
    }
    
    public AppDBObject commit()
    { 
        initWriter();
        writer.setTypeCode(getTypeCode());   
        // A record that has a reader is rewritten at its id and the callback is not called. Only
        // newly created records reach commitCallback.
        if (reader != null) 
        {
            writer.createAt(reader.getID());
            return this;
        }   
        writer.create();
        if (commitCallback != null) commitCallback.commitDone(this);
        return this;
    }
       
    public String[] getPropertyNames()
    {
        return PROPERTY_NAMES;
    }
    public int getPropertyCount()
    {
        return FIELDCOUNT;
    }
    public AppDBObject set(String name, String value)
    {
        if ("enabled".Equals(name))
        {
            setEnabled(TypeConv.toBoolean(value));
            return this;
        }
        log().warn("Could not setProperty : "+name+"="+value);
        return this;
    }        
    public string get(String name)
    {
        if ("enabled".Equals(name))
        {
            return TypeConv.toString(getEnabled());
        }
        log().warn("Could not getProperty : "+name);
        return null;
    }
    public override String ToString()
    {
        StringBuilder buf = new StringBuilder();
        buf.Append("id=0x"+Helper.toHexString(id));
        buf.Append(", enabled="+enabled);
        return buf.ToString();
    }    
}

public class DBAIMEnabledComparator : ChainedComparator
{
    public override int compare(object obj1, object obj2, String field)
    {
        DBAIMEnabled ae1 = (DBAIMEnabled)obj1;
        DBAIMEnabled ae2 = (DBAIMEnabled)obj2;

        if ("enabled".Equals(field))
        {
            // Subtracts the two converted values, so records order by their enabled state.
            return TypeConv.toInt(ae1.getEnabled()) - 
                   TypeConv.toInt(ae2.getEnabled());
        }
        // An unknown field name logs a warning and compares as equal.
        log().warn("Could not compare for property : "+field);
        return 0;
    }
}
}
