/*
 * Models a record with one boolean field, identified by type code TYPE. Reading is lazy: the first
 * getEnabled pulls the value from the DBRObject and caches it. Writing is staged: initWriter runs
 * once, giving the DBWObject its field count and the current value (false with no reader), so
 * later changes only overwrite that field. commit writes the record under TYPE at the reader's ID,
 * or as a new record followed by a call to the commit callback.
 */
using System;
using System.Collections;
using dorsalin.log;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBPeerNameSuffixEnabled : LogCapability,DBIFeatureEnabled
 {
    private static string[] PROPERTY_NAMES = new string[] {
        "enabled",
    };
    private const int FIELDCOUNT = 1;
    public const byte TYPE = 47;
    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone;
    private DBCommitCallback commitCallback;
    /* fields    *******************************************/
    private bool enabled;
    
    /// <summary>
    /// Bit 0 tells getEnabled whether the cached flag is valid; it is never cleared once set.
    /// </summary>
    private BitArray fieldsRead = new BitArray(FIELDCOUNT);            
 /* constructor *******************************************/
    public DBPeerNameSuffixEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
        // initWriter copies the old value into the writer first, and this method then overwrites
        // it.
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
    public DBPeerNameSuffixEnabled copy(DBPeerNameSuffixEnabled src)
    {
        // Seeds the writer from src; a second copy, or a copy after any write, is ignored because
        // initWriter is already done.
        initWriter(src);
        return this;
    }
    private void initWriter()
    {
        initWriter(this);
    }
    private void initWriter(DBPeerNameSuffixEnabled src)
    {
        if (initWriterDone)
        {
            return;
        }
        writer.setFieldCount(FIELDCOUNT);
        // This must come before setEnabled below, which calls back into initWriter and would
        // otherwise loop.
        initWriterDone = true;
        // src has no stored record, so false is the starting value.
        if (src.reader == null)
        {
            setEnabled(false);
            return;
        }
        setEnabled(src.getEnabled());
    }
    public new AppDBObject discardChanges()
    {
        // Clearing the flag means the next setter or commit runs setFieldCount and re-seeds the
        // writer.
        initWriterDone = false;
        return this;
    }
    public new AppDBObject commit()
    {
        initWriter();
        writer.setTypeCode(getTypeCode());
        // Records loaded through a reader are written back at their own ID, without the callback.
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
            // A property name other than "enabled" is only logged.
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
        // Does not load the flag, so it prints false until the flag is read or written.
        sb.Append(", enabled=" + this.enabled);
        return sb.ToString();
    }

}
}
