/*
 * Models a stored single-field record holding the audio feature's enabled flag. Reads go to the
 * reader once and are cached. Writes first prime the writer with the full field set, taken from
 * src or defaulted to false. commit writes the type code and then either re-creates a loaded
 * record at its reader's id or creates a new one and notifies the commit callback. String-keyed
 * set and get expose the flag as the property "enabled".
 */
using System;

using System.Text;

using dorsalin.util;
using dorsalin.log;
using dorsalin.framework;

namespace  dorsalin.db
  {
public class DBAudioEnabled : LogCapability, DBIFeatureEnabled
  {
  private const int FIELDCOUNT=1;
  public const byte TYPE=(byte)0x17;
  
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

  public DBAudioEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
    // Returns the cached flag once field 0 has been read or set, so the reader is hit at most
    // once.
    if(fieldsRead.Get(0))
      return enabled;
    fieldsRead.Set(0, true);
    enabled = reader.getBoolean(0);
    return enabled;
    }

  public DBIFeatureEnabled setEnabled(bool enabled)
    {
    // Priming precedes the assignment so that the stored value copied in during priming is
    // overwritten by the caller's value.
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

  public DBAudioEnabled copy(DBAudioEnabled src)
    {
    initWriter(src);
    return this;
    }

  private void initWriter()
    {
    initWriter(this);
    }

  private void initWriter(DBAudioEnabled src)
    {
    if(initWriterDone)
      return;
    writer.setFieldCount(FIELDCOUNT);
    initWriterDone = true;  // to avoid infinite loop

    // Without a reader, the record starts as false. With one, the flag comes from src, which is
    // this object except when copy supplies another.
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
    // Clears only the primed flag. The next write re-copies the stored value, but the cached flag
    // stays.
    initWriterDone = false;
    return this;
    }

  public AppDBObject commit()
    {
    initWriter();
    writer.setTypeCode(getTypeCode());
    // only need to create. Should do this when someone sets
    // it so that all fields are initialized.
    if(reader!=null)
      {
      // Loaded records are written back at their reader's id, and the method returns before the
      // callback, which therefore runs only for new records.
      writer.createAt(reader.getID());
      return this;
      }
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
    // Prints the cached field, so it shows false until the flag has been read or set.
    buf.Append(", enabled="+enabled);
    return buf.ToString();
    }
  }
}
