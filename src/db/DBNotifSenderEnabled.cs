/*
 * Represents one stored boolean flag of record type TYPE. getEnabled reads the flag from the
 * DBRObject once and caches it. setEnabled and commit both rely on initWriter, which on first use
 * sets the DBWObject's field count and seeds it with the current flag, or false with no reader.
 * commit then writes the record at the reader's existing ID, or creates a new one and calls the
 * commit callback.
 */
using System;
using System.Collections;
using dorsalin.log;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBNotifSenderEnabled : LogCapability,DBIFeatureEnabled
 {
    private static string[] PROPERTY_NAMES = new string[] {
        "enabled",
    };
    private const int FIELDCOUNT = 1;
    public const byte TYPE = 27;
    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone;
    private DBCommitCallback commitCallback;
    /* fields    *******************************************/
    private bool enabled;
    
    /// <summary>
    /// A set bit 0 means enabled is current, so getEnabled returns it without asking the reader.
    /// </summary>
    private BitArray fieldsRead = new BitArray(FIELDCOUNT);            
 /* constructor *******************************************/
    public DBNotifSenderEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
    {
        this.reader = reader;
        this.writer = writer;
        this.id = id;
        this.commitCallback = commitCallback;
    }
    
    /* public methods ****************************************/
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
        if (fieldsRead.Get(0))
        {
            return this.enabled;
        }
        fieldsRead.Set(0, true);
        this.enabled = reader.getBoolean(0);
        return this.enabled;
    }
    public DBIFeatureEnabled setEnabled(bool enabled)
    {
        // Seeds the writer with the stored value first; the assignment below then replaces it.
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
    public DBNotifSenderEnabled copy(DBNotifSenderEnabled src)
    {
        // Copies src's flag into this writer only if initWriter has not yet run for this object.
        initWriter(src);
        return this;
    }
    private void initWriter()
    {
        initWriter(this);
    }
    private void initWriter(DBNotifSenderEnabled src)
    {
        if (initWriterDone)
        {
            return;
        }
        writer.setFieldCount(FIELDCOUNT);
        // Must precede the setEnabled calls below, because each of them calls initWriter again.
        initWriterDone = true;
        // No reader means no stored flag, so the writer starts from false.
        if (src.reader == null)
        {
            setEnabled(false);
            return;
        }
        setEnabled(src.getEnabled());
    }
    public new AppDBObject discardChanges()
    {
        // Clears only the writer flag; the cached value and fieldsRead are kept.
        initWriterDone = false;
        return this;
    }
    public new AppDBObject commit()
    {
        initWriter();
        writer.setTypeCode(getTypeCode());
        // For an existing record, the write goes to the same ID and the callback is not called.
        if (reader != null)
        {
            writer.createAt(reader.getID());
            return this;
        }
        writer.create();
        if (commitCallback != null)
        {
            commitCallback.commitDone(this);
        }
        return this;
    }
    
    /* AppDBObject  interface */
    public string[] getPropertyNames()
    {
        return PROPERTY_NAMES;
    }
    public int getPropertyCount()
    {
        return PROPERTY_NAMES.Length;
    }
    public new AppDBObject set(string name, string value)
    {
        if ("enabled".Equals(name))
        {
            this.setEnabled(TypeConv.toBoolean(value));
            return this;
        }
        else
        {
            // Unsupported names produce a warning and no change.
            this.log().warn("Could not setProperty : " + name + "=" + value);
        }
        return this;
    }
    public new string get(string name)
    {
        if ("enabled".Equals(name))
        {
            return TypeConv.toString(this.getEnabled());
        }
        else
        {
            this.log().warn("Could not getProperty : " + name);
        }
        return null;
    }

    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("id=0x" + Helper.toHexString(this.id));
        // Shows the field as it is, without reading it, so an unread flag appears as false.
        sb.Append(", enabled=" + this.enabled);
        return sb.ToString();
    }

}
}
