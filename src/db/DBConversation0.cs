/*
 * Wraps one stored conversation record of six fields: three strings and three ints at indexes 0 to
 * 5. Each field is read lazily from a DBRObject and cached. A setter first has initWriter copy the
 * whole record into the DBWObject and then overwrites its own field. commit writes the type code
 * and then either rewrites the loaded record at the reader's ID or creates a new record and
 * reports it to the callback. discardChanges also clears the cache when a reader exists, so
 * getters reload stored values.
 */
using System;
using System.Collections;
using System.Text;
using dorsalin.log;

#pragma warning disable 1591

namespace dorsalin.db
{
public class DBConversation0 : LogCapability, AppDBObject
{
    private const int FIELDCOUNT = 6;

    public const byte TYPE = 10;

    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone;

    private DBCommitCallback commitCallback;

    private String protocol;
    private String from;
    private String to;
    private int messageCount;
    private int startTime;
    private int endTime;

    /// <summary>
    /// Bit i marks field i's cache as valid, whether it came from the reader or from a setter.
    /// </summary>
    private BitArray fieldsRead = new BitArray(FIELDCOUNT);

    public DBConversation0(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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

    /// <summary>
    /// The first call reads index 0 and caches it. With a null reader, a setter or copy must run
    /// first so the bit is already set.
    /// </summary>
    public String getProtocol()
    {

        if(fieldsRead.Get(0)) return protocol;

        fieldsRead.Set(0, true);
        protocol = reader.getString(0);
        return protocol;
    }

    /// <summary>
    /// initWriter runs first. On a loaded record it copies indexes 0 to 5 into the writer, and this
    /// field is then overwritten.
    /// </summary>
    public DBConversation0 setProtocol(String protocol)
    {
        initWriter();
        this.protocol = protocol;
        writer.setString(0, protocol);
        fieldsRead.Set(0, true);
        return this;
    }

    public String getFrom()
    {

        if(fieldsRead.Get(1)) return from;

        fieldsRead.Set(1, true);
        from = reader.getString(1);
        return from;
    }

    public DBConversation0 setFrom(String from)
    {
        initWriter();
        this.from = from;
        writer.setString(1, from);
        fieldsRead.Set(1, true);
        return this;
    }

    public String getTo()
    {

        if(fieldsRead.Get(2)) return to;

        fieldsRead.Set(2, true);
        to = reader.getString(2);
        return to;
    }

    public DBConversation0 setTo(String to)
    {
        initWriter();
        this.to = to;
        writer.setString(2, to);
        fieldsRead.Set(2, true);
        return this;
    }

    public int getMessageCount()
    {

        if(fieldsRead.Get(3)) return messageCount;

        fieldsRead.Set(3, true);
        messageCount = reader.getInt(3);
        return messageCount;
    }

    public DBConversation0 setMessageCount(int messageCount)
    {
        initWriter();
        this.messageCount = messageCount;
        writer.setInt(3, messageCount);
        fieldsRead.Set(3, true);
        return this;
    }

    public int getStartTime()
    {

        if(fieldsRead.Get(4)) return startTime;

        fieldsRead.Set(4, true);
        startTime = reader.getInt(4);
        return startTime;
    }

    public DBConversation0 setStartTime(int startTime)
    {
        initWriter();
        this.startTime = startTime;
        writer.setInt(4, startTime);
        fieldsRead.Set(4, true);
        return this;
    }

    public int getEndTime()
    {

        if(fieldsRead.Get(5)) return endTime;

        fieldsRead.Set(5, true);
        endTime = reader.getInt(5);
        return endTime;
    }

    public DBConversation0 setEndTime(int endTime)
    {
        initWriter();
        this.endTime = endTime;
        writer.setInt(5, endTime);
        fieldsRead.Set(5, true);
        return this;
    }

    /// <summary>
    /// Loads all six fields so the cache and ToString match the stored record.
    /// </summary>
    public AppDBObject readAll()
    {
        getProtocol();
        getFrom();
        getTo();
        getMessageCount();
        getStartTime();
        getEndTime();
        return this;
    }

    /// <summary>
    /// Seeds the writer from src. If the writer is already seeded, this does nothing, so call it
    /// before any setter.
    /// </summary>
    public DBConversation0 copy(DBConversation0 src)
    {
        initWriter(src);
        return this;
    }

    private void initWriter()
    {
        initWriter(this);
    }

    /// <summary>
    /// The flag is raised before the setters because each setter calls initWriter again, and the
    /// flag ends that recursion. A src without a reader gives empty strings and zeros. Otherwise
    /// the values are read from src.
    /// </summary>
    private void initWriter(DBConversation0 src)
    {
        if(initWriterDone) return;
        writer.setFieldCount(FIELDCOUNT);

        initWriterDone = true;
        if(src.reader == null)
        {
            setProtocol("");
            setFrom("");
            setTo("");
            setMessageCount(0);
            setStartTime(0);
            setEndTime(0);
            return;
        }
        {
            setProtocol(src.getProtocol());
            setFrom(src.getFrom());
            setTo(src.getTo());
            setMessageCount(src.getMessageCount());
            setStartTime(src.getStartTime());
            setEndTime(src.getEndTime());
        }
    }

    /// <summary>
    /// With a null reader the bits stay set, because the cache is then the only place the values
    /// live and a getter would otherwise call into a null reader.
    /// </summary>
    public AppDBObject discardChanges()
    {
        // Cached values are dropped so getters reload them, and the next write reseeds the writer.
        if (reader != null) fieldsRead.SetAll(false);
        initWriterDone = false;
        return this;
    }

    /// <summary>
    /// initWriter ensures a full record is in the writer. A loaded record is rewritten at the
    /// reader's ID and returns before commitCallback, so only new records are reported.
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

    /// <summary>
    /// The names are in field-index order. getPropertyNames returns this shared static array.
    /// </summary>
    private static String[] PROPERTY_NAMES = {"protocol", "from", "to", "messageCount", "startTime", "endTime"};

    public String[] getPropertyNames()
    {
        return PROPERTY_NAMES;
    }

    public int getPropertyCount()
    {
        return 6;
    }

    /// <summary>
    /// Names are matched case-sensitively, and the text is converted to the field's type before the
    /// setter runs. An unknown name only logs a warning.
    /// </summary>
    public AppDBObject set(String name, String value)
    {
        if("protocol".Equals(name))
        {
            setProtocol(dorsalin.util.TypeConv.toString(value));
            return this;
        }
        if("from".Equals(name))
        {
            setFrom(dorsalin.util.TypeConv.toString(value));
            return this;
        }
        if("to".Equals(name))
        {
            setTo(dorsalin.util.TypeConv.toString(value));
            return this;
        }
        if("messageCount".Equals(name))
        {
            setMessageCount(dorsalin.util.TypeConv.toInt(value));
            return this;
        }
        if("startTime".Equals(name))
        {
            setStartTime(dorsalin.util.TypeConv.toInt(value));
            return this;
        }
        if("endTime".Equals(name))
        {
            setEndTime(dorsalin.util.TypeConv.toInt(value));
            return this;
        }
        log().warn("Could not setProperty : " + name + "=" + value);
        return this;
    }

    /// <summary>
    /// Returns the field as text through its lazy getter. An unknown name logs a warning and
    /// returns null.
    /// </summary>
    public String get(String name)
    {
        if("protocol".Equals(name)) return dorsalin.util.TypeConv.toString(getProtocol());
        if("from".Equals(name)) return dorsalin.util.TypeConv.toString(getFrom());
        if("to".Equals(name)) return dorsalin.util.TypeConv.toString(getTo());
        if("messageCount".Equals(name)) return dorsalin.util.TypeConv.toString(getMessageCount());
        if("startTime".Equals(name)) return dorsalin.util.TypeConv.toString(getStartTime());
        if("endTime".Equals(name)) return dorsalin.util.TypeConv.toString(getEndTime());
        log().warn("Could not getProperty : " + name);
        return null;
    }

    /// <summary>
    /// Uses the cached fields directly, so unread fields print as empty strings or 0.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("id=0x" + dorsalin.util.Helper.toHexString(id));
        sb.Append(", protocol=" + protocol);
        sb.Append(", from=" + from);
        sb.Append(", to=" + to);
        sb.Append(", messageCount=" + messageCount);
        sb.Append(", startTime=" + startTime);
        sb.Append(", endTime=" + endTime);
        return sb.ToString();
    }
}

}

#pragma warning restore 1591
