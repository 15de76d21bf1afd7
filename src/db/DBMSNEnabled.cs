/*
 * Holds one boolean record field, read lazily from a DBRObject and written through a DBWObject.
 * getEnabled caches the value after the first read. Every write goes through initWriter, which
 * sets the writer's field count and seeds it with the current value (or false when there is no
 * reader) before the change is applied. commit writes the record under TYPE, either in place at
 * the reader's ID or as a new record that is reported to the callback.
 */
using System;
using System.Collections;
using dorsalin.log;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBMSNEnabled : LogCapability,DBIFeatureEnabled
 {
    private static string[] PROPERTY_NAMES = new string[] {
        "enabled",
    };
    private const int FIELDCOUNT = 1;
    public const byte TYPE = 58;
    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone;
    private DBCommitCallback commitCallback;
    /* fields    *******************************************/
    private bool enabled;
    
    /// <summary>
    /// Bit 0 marks enabled as holding a value, whether from the reader or from setEnabled, so the
    /// reader is asked at most once.
    /// </summary>
    private BitArray fieldsRead = new BitArray(FIELDCOUNT);            
 /* constructor *******************************************/
    public DBMSNEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
        // initWriter must run first: it seeds the writer with the existing value, which the next
        // lines then overwrite.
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
    public DBMSNEnabled copy(DBMSNEnabled src)
    {
        // Takes effect only while this object's writer is not yet initialized; after that, src is
        // ignored.
        initWriter(src);
        return this;
    }
    private void initWriter()
    {
        initWriter(this);
    }
    private void initWriter(DBMSNEnabled src)
    {
        if (initWriterDone)
        {
            return;
        }
        writer.setFieldCount(FIELDCOUNT);
        // The flag is set before the setEnabled call below, so that call's own initWriter returns
        // at once instead of recursing.
        initWriterDone = true;
        // A source with no reader has nothing stored, so the writer is seeded with false.
        if (src.reader == null)
        {
            setEnabled(false);
            return;
        }
        setEnabled(src.getEnabled());
    }
    public new AppDBObject discardChanges()
    {
        // Only clears the flag, so the next setter or commit calls setFieldCount and seeds the
        // writer again.
        initWriterDone = false;
        return this;
    }
    public new AppDBObject commit()
    {
        initWriter();
        writer.setTypeCode(getTypeCode());
        // An object built from a reader is rewritten at that reader's record ID; only newly
        // created records reach the commit callback.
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
        // Uses the field directly, so no read is triggered; before any read or write it shows
        // false.
        sb.Append(", enabled=" + this.enabled);
        return sb.ToString();
    }

}
}
