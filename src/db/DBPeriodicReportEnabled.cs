/*
 * Stores one boolean flag as a record of type TYPE. The value is read lazily from the DBRObject
 * and cached, and writes are staged in the DBWObject. The first write or commit runs initWriter,
 * which sets the field count and the current flag (false when there is no reader) before the new
 * value lands. commit either rewrites the existing record at the reader's ID or creates a new one
 * and reports it to the commit callback.
 */
using System;
using System.Collections;
using dorsalin.log;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBPeriodicReportEnabled : LogCapability,DBIFeatureEnabled
 {
    private static string[] PROPERTY_NAMES = new string[] {
        "enabled",
    };
    private const int FIELDCOUNT = 1;
    public const byte TYPE = 40;
    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone;
    private DBCommitCallback commitCallback;
    /* fields    *******************************************/
    private bool enabled;
    
    /// <summary>
    /// Bit 0 is the cache flag for enabled; when set, the reader is bypassed.
    /// </summary>
    private BitArray fieldsRead = new BitArray(FIELDCOUNT);            
 /* constructor *******************************************/
    public DBPeriodicReportEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
        // The writer is seeded first, so the value set here is the last one written to field 0.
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
    public DBPeriodicReportEnabled copy(DBPeriodicReportEnabled src)
    {
        // Seeds the writer with src's flag, but only when this object's writer has not been
        // initialized yet.
        initWriter(src);
        return this;
    }
    private void initWriter()
    {
        initWriter(this);
    }
    private void initWriter(DBPeriodicReportEnabled src)
    {
        if (initWriterDone)
        {
            return;
        }
        writer.setFieldCount(FIELDCOUNT);
        // Set ahead of the setEnabled calls so their nested initWriter returns immediately.
        initWriterDone = true;
        // Without a reader, the seeded flag is false.
        if (src.reader == null)
        {
            setEnabled(false);
            return;
        }
        setEnabled(src.getEnabled());
    }
    public new AppDBObject discardChanges()
    {
        // Resets the writer state flag only; the next write or commit seeds the writer again.
        initWriterDone = false;
        return this;
    }
    public new AppDBObject commit()
    {
        initWriter();
        writer.setTypeCode(getTypeCode());
        // With a reader, the record is written back at its ID and the callback is not invoked.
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
            // Names other than "enabled" are logged and otherwise ignored.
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
        // Prints the field without loading it; an unread flag prints as false.
        sb.Append(", enabled=" + this.enabled);
        return sb.ToString();
    }

}
}
