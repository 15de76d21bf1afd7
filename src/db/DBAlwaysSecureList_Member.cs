/*
 * Wraps one stored always-secure list entry with three fields: protocol (0), user id (1) and
 * enabled (2). Each field is read from the reader on first access and cached under its own bit.
 * The first setter primes the writer with all three values, copied from the stored record or
 * defaulted to empty strings and false, before applying its own change. This lets commit create a
 * complete record. Generic set and get convert between strings and the typed fields, and the
 * comparator orders entries by any one field.
 */
using System;

using System.Text;

using dorsalin.util;
using dorsalin.log;
using dorsalin.framework;

namespace  dorsalin.db
  {
public class DBAlwaysSecureListMember : LogCapability, DBIFeatureMember
  {
  private const int FIELDCOUNT=3;
  public const byte TYPE=(byte)0x1e;
  
  /// <summary>
  /// Order matches the field indices used with the reader and writer, so protocol is 0, userid is 1
  /// and enabled is 2.
  /// </summary>
  private static string[] PROPERTY_NAMES = {"protocol", "userid", "enabled"};

  private DBRObject reader;
  private DBWObject writer;
  private int id;
  private bool initWriterDone;
  private DBCommitCallback commitCallback;

  // object members.
  private string protocol;
  private string userid;
  private bool enabled;

  // flags to avoid re-reading fields
  private System.Collections.BitArray fieldsRead = new System.Collections.BitArray(3);

  public DBAlwaysSecureListMember(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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

  public string getProtocol()
    {
    // Each getter tests its own bit, so reading protocol does not fetch userid or enabled.
    if(fieldsRead.Get(0))
      return protocol;
    fieldsRead.Set(0, true);
    protocol = reader.getString(0);
    return protocol;
    }

  public DBIFeatureMember setProtocol(string protocol)
    {
    // On an unprimed loaded entry this copies all three stored fields into the writer first. For
    // example, changing only the protocol still writes the stored userid and enabled, and only
    // then the new protocol.
    initWriter();
    this.protocol = protocol;
    writer.setString(0, protocol);
    fieldsRead.Set(0, true);
    return this;
    }

  public string getUserid()
    {
    if(fieldsRead.Get(1))
      return userid;
    fieldsRead.Set(1, true);
    userid = reader.getString(1);
    return userid;
    }

  public DBIFeatureMember setUserid(string userid)
    {
    initWriter();
    this.userid = userid;
    writer.setString(1, userid);
    fieldsRead.Set(1, true);
    return this;
    }

  public bool isEnabled()
    {
    return getEnabled();
    }

  public bool getEnabled()
    {
    if(fieldsRead.Get(2))
      return enabled;
    fieldsRead.Set(2, true);
    enabled = reader.getBoolean(2);
    return enabled;
    }

  public DBIFeatureMember setEnabled(bool enabled)
    {
    initWriter();
    this.enabled = enabled;
    writer.setBoolean(2, enabled);
    fieldsRead.Set(2, true);
    return this;
    }

  public AppDBObject readAll()
    {
    getProtocol();
    getUserid();
    getEnabled();
    return this;
    }

  public DBAlwaysSecureListMember copy(DBAlwaysSecureListMember src)
    {
    initWriter(src);
    return this;
    }

  private void initWriter()
    {
    initWriter(this);
    }

  private void initWriter(DBAlwaysSecureListMember src)
    {
    if(initWriterDone)
      return;
    writer.setFieldCount(FIELDCOUNT);
    // Set before the nested setter calls below, whose own initWriter calls then return at once
    // instead of recursing.
    initWriterDone = true;  // to avoid infinite loop

    // With no reader, the entry starts as empty protocol, empty userid and false. With a reader,
    // all three fields are read from src, which is this object unless reached through copy.
    if(src.reader==null)
      {
      // no source, use defaults
      setProtocol("");
      setUserid("");
      setEnabled(false);
      }
    else
      {
      // copy from source.
      setProtocol(src.getProtocol());
      setUserid(src.getUserid());
      setEnabled(src.getEnabled());
      }
    }

  public AppDBObject discardChanges()
    {
    // Only allows the next write to re-prime from the reader. Values already cached in memory are
    // not reverted.
    initWriterDone = false;
    return this;
    }

  public AppDBObject commit()
    {
    // Priming here means a commit with no prior setter still writes all three fields, taken from
    // the reader or from the defaults.
    initWriter();
    writer.setTypeCode(getTypeCode());
    // only need to create. Should do this when someone sets
    // it so that all fields are initialized.
    writer.create();
    // alow the writer to be re-used. 
    if(commitCallback != null)
      commitCallback.commitDone(this);
    return this;
    }

  public string[] getPropertyNames()
    {
    return PROPERTY_NAMES;
    }

  public int getPropertyCount()
    {
    return PROPERTY_NAMES.Length;
    }

  /// <summary>
  /// Each known name routes to its typed setter: the two strings pass through TypeConv.toString and
  /// enabled through TypeConv.toBoolean. An unmatched name is logged and the object is returned
  /// unchanged.
  /// </summary>
  public AppDBObject set(string name, string value)
    {
    if("protocol".Equals(name))
      {
      setProtocol(TypeConv.toString(value));
      return this;
      }
    if("userid".Equals(name))
      {
      setUserid(TypeConv.toString(value));
      return this;
      }
    if("enabled".Equals(name))
      {
      setEnabled(TypeConv.toBoolean(value));
      return this;
      }
    log().warn("Could not setProperty : "+name+ "=" + value);
    return this;
    }

  /// <summary>
  /// Known names return the field converted to a string. An unmatched name logs a warning and
  /// returns null.
  /// </summary>
  public string get(string name)
    {
    if("protocol".Equals(name))
      {
      return TypeConv.toString(getProtocol());
      }
    if("userid".Equals(name))
      {
      return TypeConv.toString(getUserid());
      }
    if("enabled".Equals(name))
      {
      return TypeConv.toString(getEnabled());
      }
    log().warn("Could not getProperty : "+name);
    return null;
    }

  public override string ToString()
    {
    StringBuilder buf = new StringBuilder();
    buf.Append("id=0x"+Helper.toHexString(id));
    // Uses the cached fields without reading, so unread strings appear empty in the output and an
    // unread flag appears as false.
    buf.Append(", protocol="+protocol);
    buf.Append(", userid="+userid);
    buf.Append(", enabled="+enabled);
    return buf.ToString();
    }
  }
}

namespace dorsalin.db
  {
/// <summary>
/// Comparator created by midl.
/// </summary>
public class DBAlwaysSecureListMemberComparator : ChainedComparator
  {
  public override int compare(object obj1, object obj2, string field)
    {
    DBAlwaysSecureListMember o1 = (DBAlwaysSecureListMember) obj1;
    DBAlwaysSecureListMember o2 = (DBAlwaysSecureListMember) obj2;
    if("protocol".Equals(field))
      {
      // string.Compare with ignoreCase true makes the ordering case-insensitive. A null value
      // sorts before any string.
      return string.Compare(o1.getProtocol(), o2.getProtocol(),true);
      }
    if("userid".Equals(field))
      {
      return string.Compare(o1.getUserid(), o2.getUserid(),true);
      }
    if("enabled".Equals(field))
      {
      // Flags are compared by the difference of their integer forms.
      return TypeConv.toInt(o1.getEnabled()) - TypeConv.toInt(o2.getEnabled());
      }
    // Unknown field names count as equal, so a chained sort falls through unaffected.
    log().warn("Could not compare for property : "+field);
    return 0;
    }
  } // end class

//  end namespace
  }
