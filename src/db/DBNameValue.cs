/*
 * Holds a name/value record of two fixed-width strings, read lazily from a DBRObject and written
 * through a DBWObject. Setters pad with spaces to 20 characters for the name and 384 for the
 * value, and getters strip that padding again. The first write seeds the writer with both current
 * fields, or with empty strings when there is no reader, so both fields are present when the
 * record is written. commit stores it under TYPE, either in place at the reader's ID or as a new
 * record reported to the commit callback.
 */
using System;
using System.Collections;
using dorsalin.log;
using dorsalin.util;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBNameValue : LogCapability,AppDBObject
 {
    private static string[] PROPERTY_NAMES = new string[] {
        "name",
        "value",
    };
    private const int FIELDCOUNT = 2;
    public const byte TYPE = 56;
    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone;
    private DBCommitCallback commitCallback;
    /* fields    *******************************************/
    private string name;
    private string value;
    
    /// <summary>
    /// One bit per field, index 0 for name and 1 for value; a set bit means that field is cached.
    /// </summary>
    private BitArray fieldsRead = new BitArray(FIELDCOUNT);            
 /* constructor *******************************************/
    public DBNameValue(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
    public string getName()
    {
        if (fieldsRead.Get(0))
        {
            // The cached copy stays padded; removePad is applied on every return.
            return Helper.removePad(this.name, ' ');
        }
        fieldsRead.Set(0, true);
        this.name = reader.getString(0);
        return Helper.removePad(this.name, ' ');
    }
    public DBNameValue setName(string name)
    {
        initWriter();
        // name must not be null. For "abc" the pad count is 17, giving "abc" plus 17 spaces;
        // Substring(0, 20) caps the stored value at 20 characters.
        name = (name + Helper.pad(' ', 20-name.Length)).Substring(0, 20);
        this.name = name;
        writer.setString(0, name);
        fieldsRead.Set(0, true);
        return this;
    }
    public string getValue()
    {
        if (fieldsRead.Get(1))
        {
            return Helper.removePad(this.value, ' ');
        }
        fieldsRead.Set(1, true);
        this.value = reader.getString(1);
        return Helper.removePad(this.value, ' ');
    }
    public DBNameValue setValue(string value)
    {
        initWriter();
        // Uses the same scheme as setName with width 384, so a 10-character value gets 374
        // trailing spaces.
        value = (value + Helper.pad(' ', 384-value.Length)).Substring(0, 384);
        this.value = value;
        writer.setString(1, value);
        fieldsRead.Set(1, true);
        return this;
    }
    public AppDBObject readAll()
    {
        getName();
        getValue();
        return this;
    }
    public DBNameValue copy(DBNameValue src)
    {
        initWriter(src);
        return this;
    }
    private void initWriter()
    {
        initWriter(this);
    }
    private void initWriter(DBNameValue src)
    {
        if (initWriterDone)
        {
            return;
        }
        writer.setFieldCount(FIELDCOUNT);
        // Set before the two setter calls, whose own initWriter calls then return at once instead
        // of recursing.
        initWriterDone = true;
        if (src.reader == null)
        {
            setName("");
            setValue("");
            return;
        }
        // Going through the setters re-pads the stripped values from src.
        setName(src.getName());
        setValue(src.getValue());
    }
    public new AppDBObject discardChanges()
    {
        initWriterDone = false;
        return this;
    }
    public new AppDBObject commit()
    {
        initWriter();
        writer.setTypeCode(getTypeCode());
        if (reader != null)
        {
            // An existing record is rewritten at its own ID and does not reach the commit
            // callback.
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
        if ("name".Equals(name))
        {
            this.setName(TypeConv.toString(value));
            return this;
        }
        else
        if ("value".Equals(name))
        {
            this.setValue(TypeConv.toString(value));
            return this;
        }
        else
        {
            // Unknown property names are logged and ignored.
            this.log().warn("Could not setProperty : " + name + "=" + value);
        }
        return this;
    }
    public new string get(string name)
    {
        if ("name".Equals(name))
        {
            return TypeConv.toString(this.getName());
        }
        else
        if ("value".Equals(name))
        {
            return TypeConv.toString(this.getValue());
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
        // Prints the raw cached fields, padding included, without triggering a read.
        sb.Append(", name=" + this.name);
        sb.Append(", value=" + this.value);
        return sb.ToString();
    }

}
}
