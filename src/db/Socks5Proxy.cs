/*
 * Database record for a Socks5 proxy with five fields, enabled (0), userid (1), password (2),
 * server (3) and port (4), read lazily through reader and written through writer. Each getter
 * reads its field once and caches it, marking the index in fieldsRead; each setter first makes
 * sure writer holds a full copy of the record, then writes its one field. commit rewrites an
 * existing record in place or creates a new one and reports it to the callback.
 */
using System;
using System.Text;
using System.Collections;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db
{
public class Socks5Proxy : LogCapability, AppDBObject {
  private DBRObject reader;
  private DBWObject writer;

  private int id;
  private bool initWriterDone;
  private DBCommitCallback commitCallback;

  public Socks5Proxy(DBRObject reader, // read-only, not open as copy
                     DBWObject writer, // read-write
                     int id, DBCommitCallback commitCallback) {
    this.reader      = reader;
    this.writer      = writer;
    this.id          = id;
    this.commitCallback = commitCallback;
  }

  public int getID() {
    return id;
  }
  public byte getType() {
     return TYPE;
  }

  public byte getTypeCode() {
    return TYPE;
  }

  //---------------- boolean enabled ----------

  public bool isEnabled() {
    return getEnabled();
  }

  /// <summary>
  /// With no reader, a field has to be set before it is read, because an unread field is fetched
  /// from reader.
  /// </summary>
  public bool getEnabled() {
    if (fieldsRead.Get(0))
      return enabled;
    fieldsRead.Set(0, true);
    return (enabled = reader.getBoolean(0));
  }

  public Socks5Proxy setEnabled(bool enabled) {
    initWriter();
    writer.setBoolean(0, this.enabled = enabled);
    fieldsRead.Set(0, true);
    return this;
  }

  //---------------- String userid ----------

  public string getUserid() {
    // Same lazy pattern as getEnabled: index 1 is read from reader once, then served from the
    // cache.
    if (fieldsRead.Get(1))
      return userid;
    fieldsRead.Set(1, true);
    return (userid = reader.getString(1));
  }

  public Socks5Proxy setUserid(string userid) {
    initWriter();
    writer.setString(1, this.userid = userid);
    fieldsRead.Set(1, true);
    return this;
  }

  //---------------- String password ----------

  public string getPassword() {
    if (fieldsRead.Get(2))
      return password;
    fieldsRead.Set(2, true);
    return (password = reader.getString(2));
  }

  public Socks5Proxy setPassword(string password) {
    initWriter();
    writer.setString(2, this.password = password);
    fieldsRead.Set(2, true);
    return this;
  }

  //---------------- String server ----------

  public string getServer() {
    if (fieldsRead.Get(3))
      return server;
    fieldsRead.Set(3, true);
    return (server = reader.getString(3));
  }

  public Socks5Proxy setServer(string server) {
    initWriter();
    writer.setString(3, this.server = server);
    fieldsRead.Set(3, true);
    return this;
  }

  //---------------- int port ----------

  public int getPort() {
    if (fieldsRead.Get(4))
      return port;
    fieldsRead.Set(4, true);
    return (port = reader.getInt(4));
  }

  public Socks5Proxy setPort(int port) {
    initWriter();
    writer.setInt(4, this.port = port);
    fieldsRead.Set(4, true);
    return this;
  }

  //----------------

  public AppDBObject readAll() {
    // Loads all five fields into the cache, so ToString and later getters need no further reads.
    getEnabled();
    getUserid();
    getPassword();
    getServer();
    getPort();
    return this;
  }

  /// <summary>
  /// Fills this writer from src's fields, or with defaults if src has no reader, only if this
  /// writer is not yet initialized.
  /// </summary>
  public Socks5Proxy copy(Socks5Proxy src) {
    initWriter(src);
    return this;
  }

  private void initWriter() { initWriter(this); }
  /// <summary>
  /// initWriterDone is set before the setters run because each setter calls initWriter again. A
  /// record without reader gets false, empty userid, password and server and port 0; otherwise all
  /// five fields are copied, so the writer never holds a partial record.
  /// </summary>
  private void initWriter(Socks5Proxy src) {
    if (initWriterDone)
      return;
    writer.setFieldCount(FIELDCOUNT);
    initWriterDone = true;
    if (src.reader == null) {// not yet created
      setEnabled(false);
      setUserid("");
      setPassword("");
      setServer("");
      setPort(0);
    } else {
      setEnabled(src.getEnabled());
      setUserid(src.getUserid());
      setPassword(src.getPassword());
      setServer(src.getServer());
      setPort(src.getPort());
    }
  }

  //----------------
  public AppDBObject discardChanges() {
    // Makes the next setter or commit copy the record into the writer again; values already cached
    // through fieldsRead stay cached.
    initWriterDone = false;
    return this;
  }

  /// <summary>
  /// Calling initWriter here lets a commit without changes still write a complete record. An
  /// existing record is rewritten at the reader's ID without the callback; a new one is created and
  /// passed to commitCallback.
  /// </summary>
  public AppDBObject commit() {
    initWriter();
    writer.setTypeCode(getTypeCode());

    if (reader != null) {
      writer.createAt(reader.getID());
      return this;
    }
    writer.create();
    if (commitCallback != null)
      commitCallback.commitDone(this);
    return this;
  }

  //---------------- Property methods ---------------
  public string[] getPropertyNames() { return PROPERTY_NAMES; }
  public int getPropertyCount() {
    return FIELDCOUNT;
  }
  /// <summary>
  /// The text value is converted through TypeConv to the field's type, e.g. "port" goes through
  /// toInt; unknown names are logged and ignored.
  /// </summary>
  public AppDBObject set(string name, string v) {
    if ("enabled".Equals(name))
      setEnabled(TypeConv.toBoolean(v));
    else
    if ("userid".Equals(name))
      setUserid(TypeConv.toString(v));
    else
    if ("password".Equals(name))
      setPassword(TypeConv.toString(v));
    else
    if ("server".Equals(name))
      setServer(TypeConv.toString(v));
    else
    if ("port".Equals(name))
      setPort(TypeConv.toInt(v));
    else
      log().warn("Could not setProperty : "+name+"="+v);
    return this;
  }

  /// <summary>
  /// Each value is turned into text through TypeConv; an unknown name logs a warning and returns
  /// null.
  /// </summary>
  public string get(string name) {
    if ("enabled".Equals(name))
      return TypeConv.toString(getEnabled());
    else
    if ("userid".Equals(name))
      return TypeConv.toString(getUserid());
    else
    if ("password".Equals(name))
      return TypeConv.toString(getPassword());
    else
    if ("server".Equals(name))
      return TypeConv.toString(getServer());
    else
    if ("port".Equals(name))
      return TypeConv.toString(getPort());
    else {
      log().warn("Could not getProperty : "+name);
      return null;
    }
  }

  //---------
  
  public override string ToString() {
    // Reads the cached fields directly, so fields never read or set show their defaults.
    StringBuilder sb = new StringBuilder();
    sb.Append("id=0x"+Helper.toHexString(id));
    sb.Append(", enabled="+enabled);
    sb.Append(", userid="+userid);
    sb.Append(", password="+password);
    sb.Append(", server="+server);
    sb.Append(", port="+port);
    return sb.ToString();
  }


  //---------------- Property variables ---------------
  //  boolean enabled
  //  String  userid
  //  String  password
  //  String  server
  //  int     port

  //  common
  private const int FIELDCOUNT = 5;
  private bool enabled;
  private String userid;
  private String password;
  private String server;
  private int port;

  public const byte TYPE = (byte) 0x49;

  private static string[] PROPERTY_NAMES = { "enabled", "userid", "password", "server", "port" };

   private BitArray fieldsRead = new BitArray(FIELDCOUNT);
}

} // dorsalin.db
