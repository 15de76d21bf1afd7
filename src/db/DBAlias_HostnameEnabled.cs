/*
 * Holds one stored record with a single enabled flag for hostname aliasing. The flag is read
 * lazily through a DBRObject and written through a DBWObject. Before the first change, the writer
 * is primed with every field, taken from the record's reader or defaulting to false, so that
 * commit can create a complete record. commit stamps the type code, creates the record and then
 * tells the optional callback. Name-based set and get serve generic property access, and the
 * comparator below orders records by the flag.
 */
using System;

using System.Text;

using dorsalin.util;
using dorsalin.log;
using dorsalin.framework;

namespace  dorsalin.db
  {
public class DBAliasHostnameEnabled : LogCapability, DBIFeatureEnabled
  {
  private const int FIELDCOUNT=1;
  public const byte TYPE=(byte)0x50;
  
  /// <summary>
  /// The single name accepted by set, get and the comparator; it maps to field index 0.
  /// </summary>
  private static string[] PROPERTY_NAMES = {"enabled"};

  private DBRObject reader;
  private DBWObject writer;
  private int id;
  private bool initWriterDone;
  private DBCommitCallback commitCallback;

  // object members.
  private bool enabled;

  // flags to avoid re-reading fields
  private System.Collections.BitArray fieldsRead = new System.Collections.BitArray(1);

  public DBAliasHostnameEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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

  public bool getEnabled()
    {
    // Field 0 is fetched from the reader only on the first call. Later calls, and calls made after
    // setEnabled, return the cached value, so a locally set value shadows the stored one.
    if(fieldsRead.Get(0))
      return enabled;
    fieldsRead.Set(0, true);
    enabled = reader.getBoolean(0);
    return enabled;
    }

  public DBIFeatureEnabled setEnabled(bool enabled)
    {
    // Priming copies the stored value into field 0 first, and this method then overwrites it with
    // the new value.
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

  public DBAliasHostnameEnabled copy(DBAliasHostnameEnabled src)
    {
    initWriter(src);
    return this;
    }

  private void initWriter()
    {
    initWriter(this);
    }

  private void initWriter(DBAliasHostnameEnabled src)
    {
    if(initWriterDone)
      return;
    writer.setFieldCount(FIELDCOUNT);
    initWriterDone = true;  // to avoid infinite loop

    // A null reader means there is no stored record, so the writer starts from false. Otherwise
    // the value comes from src, which is this object for setters and the argument for copy.
    if(src.reader==null)
      {
      // no source, use defaults
      setEnabled(false);
      }
    else
      {
      // copy from source.
      setEnabled(src.getEnabled());
      }
    }

  public AppDBObject discardChanges()
    {
    // Only the primed flag is cleared, so the next setter or commit re-primes the writer from the
    // reader. The cached flag and its read bit are kept.
    initWriterDone = false;
    return this;
    }

  public AppDBObject commit()
    {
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

  public AppDBObject set(string name, string value)
    {
    if("enabled".Equals(name))
      {
      setEnabled(TypeConv.toBoolean(value));
      return this;
      }
    log().warn("Could not setProperty : "+name+ "=" + value);
    return this;
    }

  public string get(string name)
    {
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
    // Uses the cached field rather than getEnabled, so no read is triggered. It shows false until
    // the flag has been read or set.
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
public class DBAliasHostnameEnabledComparator : ChainedComparator
  {
  public override int compare(object obj1, object obj2, string field)
    {
    DBAliasHostnameEnabled o1 = (DBAliasHostnameEnabled) obj1;
    DBAliasHostnameEnabled o2 = (DBAliasHostnameEnabled) obj2;
    if("enabled".Equals(field))
      {
      // Orders by the difference of the integer forms of the two flags. An unknown field name logs
      // a warning and reports the records as equal.
      return TypeConv.toInt(o1.getEnabled()) - TypeConv.toInt(o2.getEnabled());
      }
    log().warn("Could not compare for property : "+field);
    return 0;
    }
  } // end class

//  end namespace
  }
