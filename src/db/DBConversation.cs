/*
 * Wraps one stored conversation record of seven fields: three strings followed by four ints at
 * indexes 0 to 6. Each field is read lazily from a DBRObject and cached. A setter first makes
 * initWriter copy the whole record into the DBWObject and then overwrites its own field, so a
 * single change still leaves the writer with all seven values. commit writes the type code and
 * then either rewrites the loaded record at the reader's ID or creates a new one and reports it to
 * the callback. set and get expose the fields by name.
 */
using System;
using System.Collections;
using System.Text;
using dorsalin.log;

#pragma warning disable 1591

namespace dorsalin.db
{
public class DBConversation : LogCapability, AppDBObject
{
    private const int FIELDCOUNT = 7;

    public const byte TYPE = 12;

    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone;

    private DBCommitCallback commitCallback;

    private String protocol;
    private String from;
    private String to;
    private int messageCount;
    private int secureMessageCount;
    private int startTime;
    private int endTime;

    /// <summary>
    /// Bit i marks field i's cache as valid, whether it came from the reader or from a setter. Once
    /// the bit is set, the getter skips the reader.
    /// </summary>
    private BitArray fieldsRead = new BitArray(FIELDCOUNT);

    public DBConversation(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
    /// The first call reads index 0 from the reader and caches it. With a null reader, a setter or
    /// copy must run first so the bit is already set.
    /// </summary>
    public String getProtocol()
    {

        if(fieldsRead.Get(0)) return protocol;

        fieldsRead.Set(0, true);
        protocol = reader.getString(0);
        return protocol;
    }

    /// <summary>
    /// initWriter runs before the assignment. For example, setting protocol on a loaded record
    /// first copies indexes 0 to 6 from the reader into the writer, and only then is index 0
    /// replaced.
    /// </summary>
    public DBConversation setProtocol(String protocol)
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

    public DBConversation setFrom(String from)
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

    public DBConversation setTo(String to)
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

    public DBConversation setMessageCount(int messageCount)
    {
        initWriter();
        this.messageCount = messageCount;
        writer.setInt(3, messageCount);
        fieldsRead.Set(3, true);
        return this;
    }

    public int getSecureMessageCount()
    {

        if(fieldsRead.Get(4)) return secureMessageCount;

        fieldsRead.Set(4, true);
        secureMessageCount = reader.getInt(4);
        return secureMessageCount;
    }

    public DBConversation setSecureMessageCount(int secureMessageCount)
    {
        initWriter();
        this.secureMessageCount = secureMessageCount;
        writer.setInt(4, secureMessageCount);
        fieldsRead.Set(4, true);
        return this;
    }

    public int getStartTime()
    {

        if(fieldsRead.Get(5)) return startTime;

        fieldsRead.Set(5, true);
        startTime = reader.getInt(5);
        return startTime;
    }

    public DBConversation setStartTime(int startTime)
    {
        initWriter();
        this.startTime = startTime;
        writer.setInt(5, startTime);
        fieldsRead.Set(5, true);
        return this;
    }

    public int getEndTime()
    {

        if(fieldsRead.Get(6)) return endTime;

        fieldsRead.Set(6, true);
        endTime = reader.getInt(6);
        return endTime;
    }

    public DBConversation setEndTime(int endTime)
    {
        initWriter();
        this.endTime = endTime;
        writer.setInt(6, endTime);
        fieldsRead.Set(6, true);
        return this;
    }

    /// <summary>
    /// Loads all seven fields so the cache, and therefore ToString, matches the stored record.
    /// </summary>
    public AppDBObject readAll()
    {
        getProtocol();
        getFrom();
        getTo();
        getMessageCount();
        getSecureMessageCount();
        getStartTime();
        getEndTime();
        return this;
    }

    /// <summary>
    /// Seeds the writer from src instead of from this object. If the writer is already seeded, this
    /// does nothing, so call it before any setter.
    /// </summary>
    public DBConversation copy(DBConversation src)
    {
        initWriter(src);
        return this;
    }

    private void initWriter()
    {
        initWriter(this);
    }

    /// <summary>
    /// initWriterDone is raised before the setters because each setter calls initWriter again, and
    /// the flag ends that recursion. A src without a reader gives empty strings and zeros.
    /// Otherwise each value is read from src, which loads it lazily there.
    /// </summary>
    private void initWriter(DBConversation src)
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
            setSecureMessageCount(0);
            setStartTime(0);
            setEndTime(0);
            return;
        }
        {
            setProtocol(src.getProtocol());
            setFrom(src.getFrom());
            setTo(src.getTo());
            setMessageCount(src.getMessageCount());
            setSecureMessageCount(src.getSecureMessageCount());
            setStartTime(src.getStartTime());
            setEndTime(src.getEndTime());
        }
    }

    /// <summary>
    /// Only lets the next write reseed the writer. The cached values and their read bits are kept.
    /// </summary>
    public AppDBObject discardChanges()
    {
        initWriterDone = false;
        return this;
    }

    /// <summary>
    /// initWriter guarantees that all seven fields are in the writer even if none was set. The
    /// write target is the reader's ID, not the id field.
    /// </summary>
    public AppDBObject commit()
    {
        initWriter();
        writer.setTypeCode(getTypeCode());
        if(reader != null)
        {
            writer.createAt(reader.getID());
            // This early return skips commitCallback, so only newly created records are reported.
            return this;
        }
        writer.create();
        if(commitCallback != null)
            commitCallback.commitDone(this);
        return this;
    }

    /// <summary>
    /// The names are in field-index order. getPropertyNames returns this shared static array
    /// itself.
    /// </summary>
    private static String[] PROPERTY_NAMES = {"protocol", "from", "to", "messageCount", "secureMessageCount", "startTime", "endTime"};

    public String[] getPropertyNames()
    {
        return PROPERTY_NAMES;
    }

    public int getPropertyCount()
    {
        return 7;
    }

    /// <summary>
    /// Names are matched case-sensitively. Text for the four int fields goes through TypeConv.toInt
    /// before reaching the setter. An unknown name logs a warning and changes nothing.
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
        if("secureMessageCount".Equals(name))
        {
            setSecureMessageCount(dorsalin.util.TypeConv.toInt(value));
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
        if("secureMessageCount".Equals(name)) return dorsalin.util.TypeConv.toString(getSecureMessageCount());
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
        sb.Append(", secureMessageCount=" + secureMessageCount);
        sb.Append(", startTime=" + startTime);
        sb.Append(", endTime=" + endTime);
        return sb.ToString();
    }
}

}

#pragma warning restore 1591
