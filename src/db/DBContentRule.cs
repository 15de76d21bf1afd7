using System;
using System.Collections;
using System.Text;
using dorsalin.log;

#pragma warning disable 1591

namespace dorsalin.db
{
/// <summary>
/// Record for one content-block rule: the phrase (value) blocked for a protocol ("all" for every
/// one) and a group ("" for all users), replacing DBContentRuleOld. Fields load from the reader on first access; edits go to
/// the writer and reach storage only on commit.
/// </summary>
public class DBContentRule : LogCapability, AppDBObject
{
    private const int FIELDCOUNT = 4;

    public const byte TYPE = 79;

    /// <summary>
    /// Null reader means a new record: the first write seeds every field with empty or zero
    /// defaults.
    /// </summary>
    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone;

    private DBCommitCallback commitCallback;

    private String protocol;
    private String name;
    private String value;
    private String group;

    /// <summary>
    /// One bit per field index 0 to 3. A set bit means the cached field is current, from the reader
    /// or from a setter.
    /// </summary>
    private BitArray fieldsRead = new BitArray(FIELDCOUNT);

    public DBContentRule(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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

    public String getProtocol()
    {

        if(fieldsRead.Get(0)) return protocol;

        // The bit is set before the read, so a throwing reader leaves the field marked as read,
        // holding its default value.
        fieldsRead.Set(0, true);
        protocol = reader.getString(0);
        return protocol;
    }

    public DBContentRule setProtocol(String protocol)
    {
        // Must run before the field is assigned. The first call copies every field into the
        // writer, which would overwrite a value stored earlier.
        initWriter();
        this.protocol = protocol;
        writer.setString(0, protocol);
        fieldsRead.Set(0, true);
        return this;
    }

    public String getName()
    {

        if(fieldsRead.Get(1)) return name;

        fieldsRead.Set(1, true);
        name = reader.getString(1);
        return name;
    }

    public DBContentRule setName(String name)
    {
        initWriter();
        this.name = name;
        writer.setString(1, name);
        fieldsRead.Set(1, true);
        return this;
    }

    public String getValue()
    {

        if(fieldsRead.Get(2)) return value;

        fieldsRead.Set(2, true);
        value = reader.getString(2);
        return value;
    }

    public DBContentRule setValue(String value)
    {
        initWriter();
        this.value = value;
        writer.setString(2, value);
        fieldsRead.Set(2, true);
        return this;
    }

    public String getGroup()
    {

        if(fieldsRead.Get(3)) return group;

        fieldsRead.Set(3, true);
        group = reader.getString(3);
        return group;
    }

    public DBContentRule setGroup(String group)
    {
        initWriter();
        this.group = group;
        writer.setString(3, group);
        fieldsRead.Set(3, true);
        return this;
    }

    /// <summary>
    /// Forces every field into the cache, so ToString and later reads need no reader.
    /// </summary>
    public AppDBObject readAll()
    {
        getProtocol();
        getName();
        getValue();
        getGroup();
        return this;
    }

    /// <summary>
    /// Seeds this writer from src only when no write has happened yet. Otherwise it returns without
    /// copying anything.
    /// </summary>
    public DBContentRule copy(DBContentRule src)
    {
        initWriter(src);
        return this;
    }

    private void initWriter()
    {
        initWriter(this);
    }

    private void initWriter(DBContentRule src)
    {
        // Only the first write per edit cycle seeds the writer. Later setters write just their own
        // field.
        if(initWriterDone) return;
        writer.setFieldCount(FIELDCOUNT);

        // Set before the setters below run, because each of them calls initWriter again and would
        // otherwise recurse forever.
        initWriterDone = true;
        if(src.reader == null)
        {
            setProtocol("");
            setName("");
            setValue("");
            setGroup("");
            return;
        }
        {
            // Unread src fields are loaded from src's reader here. When src is this object, fields
            // already set keep their cached values.
            setProtocol(src.getProtocol());
            setName(src.getName());
            setValue(src.getValue());
            setGroup(src.getGroup());
        }
    }

    public AppDBObject discardChanges()
    {
        // Only re-arms reseeding. Cached field values and writer contents stay as they are, so
        // getters still return the edited values.
        initWriterDone = false;
        return this;
    }

    /// <summary>
    /// Always calls create, even when the record came from a reader, and the callback fires on
    /// every commit.
    /// </summary>
    public AppDBObject commit()
    {
        initWriter();
        writer.setTypeCode(getTypeCode());
        writer.create();
        if(commitCallback != null)
            commitCallback.commitDone(this);
        return this;
    }

    private static String[] PROPERTY_NAMES = {"protocol", "name", "value", "group"};

    public String[] getPropertyNames()
    {
        return PROPERTY_NAMES;
    }

    public int getPropertyCount()
    {
        // Must match FIELDCOUNT and the length of PROPERTY_NAMES.
        return 4;
    }

    /// <summary>
    /// Unknown names are logged and ignored rather than thrown, and the call still returns this.
    /// </summary>
    public AppDBObject set(String name, String value)
    {
        if("protocol".Equals(name))
        {
            setProtocol(dorsalin.util.TypeConv.toString(value));
            return this;
        }
        if("name".Equals(name))
        {
            setName(dorsalin.util.TypeConv.toString(value));
            return this;
        }
        if("value".Equals(name))
        {
            setValue(dorsalin.util.TypeConv.toString(value));
            return this;
        }
        if("group".Equals(name))
        {
            setGroup(dorsalin.util.TypeConv.toString(value));
            return this;
        }
        log().warn("Could not setProperty : " + name + "=" + value);
        return this;
    }

    public String get(String name)
    {
        if("protocol".Equals(name)) return dorsalin.util.TypeConv.toString(getProtocol());
        if("name".Equals(name)) return dorsalin.util.TypeConv.toString(getName());
        if("value".Equals(name)) return dorsalin.util.TypeConv.toString(getValue());
        if("group".Equals(name)) return dorsalin.util.TypeConv.toString(getGroup());
        log().warn("Could not getProperty : " + name);
        // Returns null for an unknown name, after logging a warning.
        return null;
    }

    /// <summary>
    /// Shows only cached values, so fields that were never read print as null, 0 or false.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("id=0x" + dorsalin.util.Helper.toHexString(id));
        sb.Append(", protocol=" + protocol);
        sb.Append(", name=" + name);
        sb.Append(", value=" + value);
        sb.Append(", group=" + group);
        return sb.ToString();
    }
}

}

#pragma warning restore 1591
