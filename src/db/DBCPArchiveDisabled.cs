/*
 * Wraps one stored record that holds a single boolean flag at field index 0. The flag is read
 * lazily from a DBRObject and cached. A setter first fills the DBWObject with the whole record and
 * then overwrites the flag. commit writes the type code and then either rewrites the loaded record
 * at the reader's ID or creates a new record and reports it to the callback.
 */
using System;
using System.Collections;
using System.Text;
using dorsalin.log;

#pragma warning disable 1591

namespace dorsalin.db
{
public class DBCPArchiveDisabled : LogCapability, DBIFeatureEnabled, AppDBObject
{
    private const int FIELDCOUNT = 1;

    public const byte TYPE = 37;

    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone;

    private DBCommitCallback commitCallback;

    private bool enabled;

    /// <summary>
    /// Bit 0 is set once the cached flag is valid, whether it came from the reader or from
    /// setEnabled. After that, getEnabled no longer touches the reader.
    /// </summary>
    private BitArray fieldsRead = new BitArray(FIELDCOUNT);

    public DBCPArchiveDisabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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

    /// <summary>
    /// The first call reads index 0 from the reader, and later calls return the cache. If the
    /// reader is null, a setter or copy must run first so the bit is already set.
    /// </summary>
    public bool getEnabled()
    {

        if(fieldsRead.Get(0)) return enabled;

        fieldsRead.Set(0, true);
        enabled = reader.getBoolean(0);
        return enabled;
    }

    public DBIFeatureEnabled setEnabled(bool enabled)
    {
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

    public DBCPArchiveDisabled copy(DBCPArchiveDisabled src)
    {
        initWriter(src);
        return this;
    }

    private void initWriter()
    {
        initWriter(this);
    }

    /// <summary>
    /// Runs once until discardChanges. The flag is raised before setEnabled because setEnabled
    /// calls initWriter again, and the flag is what stops that recursion. A src without a reader is
    /// seeded with false. Otherwise the value comes from src, which loads it lazily.
    /// </summary>
    private void initWriter(DBCPArchiveDisabled src)
    {
        if(initWriterDone) return;
        writer.setFieldCount(FIELDCOUNT);

        initWriterDone = true;
        if(src.reader == null)
        {
            setEnabled(false);
            return;
        }
        {
            setEnabled(src.getEnabled());
        }
    }

    /// <summary>
    /// Only lets the next write reseed the writer. The cached flag and its read bit stay as they
    /// are.
    /// </summary>
    public AppDBObject discardChanges()
    {
        initWriterDone = false;
        return this;
    }

    /// <summary>
    /// initWriter makes sure the writer holds a full record even if nothing was set. A loaded
    /// record is rewritten at the reader's ID, and that branch returns before commitCallback is
    /// called.
    /// </summary>
    public AppDBObject commit()
    {
        initWriter();
        writer.setTypeCode(getTypeCode());
        if(reader != null)
        {
            writer.createAt(reader.getID());
            return this;
        }
        writer.create();
        if(commitCallback != null)
            commitCallback.commitDone(this);
        return this;
    }

    private static String[] PROPERTY_NAMES = {"enabled"};

    public String[] getPropertyNames()
    {
        return PROPERTY_NAMES;
    }

    public int getPropertyCount()
    {
        return 1;
    }

    public AppDBObject set(String name, String value)
    {
        if("enabled".Equals(name))
        {
            setEnabled(dorsalin.util.TypeConv.toBoolean(value));
            return this;
        }
        log().warn("Could not setProperty : " + name + "=" + value);
        return this;
    }

    public String get(String name)
    {
        if("enabled".Equals(name)) return dorsalin.util.TypeConv.toString(getEnabled());
        log().warn("Could not getProperty : " + name);
        return null;
    }

    /// <summary>
    /// Uses the cached field directly, so before any read or set it prints False.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("id=0x" + dorsalin.util.Helper.toHexString(id));
        sb.Append(", enabled=" + enabled);
        return sb.ToString();
    }
}

}

#pragma warning restore 1591
