/*
 * Holds one HTTP proxy record of six fields, read lazily through a DBRObject and written through a
 * DBWObject. Each getter loads its field from the reader on first use and caches it, with one bit
 * per field index in fieldsRead. The first setter call copies every field into the writer, so a
 * commit always writes a full record even if only one field changed. commit then rewrites the
 * record at the reader's ID or creates a new one and notifies the callback.
 */
using dorsalin.log;
using System;
using System.Collections;
using dorsalin.util;

namespace dorsalin.db{

public class HttpProxy : LogCapability, AppDBObject{
    private const int FIELDCOUNT=6;
    public const byte TYPE=74;
    private DBRObject reader = null;
    private DBWObject writer = null;
    private int id;
    /// <summary>
    /// Set once the writer has its field count and a full copy of the values; cleared by
    /// discardChanges.
    /// </summary>
    private bool initWriterDone=false;
    private DBCommitCallback commitCallback = null;
    private bool enabled;
    private string realm;
    private string userid;
    private string password;
    private string server;
    private int port;
    /// <summary>
    /// Bit i is true once field index i has been loaded from the reader or assigned by a setter, so
    /// later getters return the cached value instead of reading again.
    /// </summary>
    private BitArray fieldsRead = new BitArray(FIELDCOUNT);

    public HttpProxy(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
	this.reader = reader;
	this.writer = writer;
	this.id=id;
	this.commitCallback=commitCallback;
    }

    public int getID(){ return id; }
    public byte getType(){ return TYPE; }
    public byte getTypeCode(){ return TYPE; }
    public bool isEnabled() { return getEnabled(); }
    public bool getEnabled(){
	if (!fieldsRead.Get(0)) {
	    fieldsRead.Set(0, true);
	    enabled = reader.getBoolean(0);
	}
	return enabled;
    }
    public HttpProxy setEnabled(bool enabled){
	// On the first change this copies all six current values into the writer, and then this field
	// is overwritten below.
	initWriter();
	this.enabled=enabled;
	writer.setBoolean(0, enabled);
	fieldsRead.Set(0, true);
	return this;
    }
    public string getRealm(){
	if (!fieldsRead.Get(1)) {
	    fieldsRead.Set(1, true);
	    realm = reader.getString(1);
	}
	return realm;
    }
    public HttpProxy setRealm(string realm){
	initWriter();
	this.realm=realm;
	writer.setString(1, realm);
	fieldsRead.Set(1, true);
	return this;
    }
    public string getUserid(){
	if (!fieldsRead.Get(2)) {
	    fieldsRead.Set(2, true);
	    userid = reader.getString(2);
	}
	return userid;
    }
    public HttpProxy setUserid(string userid){
	initWriter();
	this.userid=userid;
	writer.setString(2, userid);
	fieldsRead.Set(2, true);
	return this;
    }
    public string getPassword(){
	if (!fieldsRead.Get(3)) {
	    fieldsRead.Set(3, true);
	    password = reader.getString(3);
	}
	return password;
    }
    public HttpProxy setPassword(string password){
	initWriter();
	this.password=password;
	writer.setString(3, password);
	fieldsRead.Set(3, true);
	return this;
    }
    public string getServer(){
	if (!fieldsRead.Get(4)) {
	    fieldsRead.Set(4, true);
	    server = reader.getString(4);
	}
	return server;
    }
    public HttpProxy setServer(string server){
	initWriter();
	this.server=server;
	writer.setString(4, server);
	fieldsRead.Set(4, true);
	return this;
    }
    public int getPort(){
	if (!fieldsRead.Get(5)) {
	    fieldsRead.Set(5, true);
	    port = reader.getInt(5);
	}
	return port;
    }
    public HttpProxy setPort(int port){
	initWriter();
	this.port=port;
	writer.setInt(5, port);
	fieldsRead.Set(5, true);
	return this;
    }
    public AppDBObject readAll(){
	// Loads every field into the cache; ToString reads the fields directly and shows only what has
	// been loaded this way.
	getEnabled();
	getRealm();
	getUserid();
	getPassword();
	getServer();
	getPort();
	return this;
    }
    public HttpProxy copy(HttpProxy src) {
	// Has an effect only while the writer is not yet initialised; after any setter or commit the
	// call returns without copying from src.
	initWriter(src);
	return this;
    }
    private void initWriter() {
	initWriter(this);
    }
    private void initWriter(HttpProxy src) {
	// The flag is set before the setters run because each setter calls initWriter again; the flag
	// makes those nested calls return at once instead of recursing. When src has no reader, as for
	// a new record, the writer gets false, empty strings and 0.
	if (!initWriterDone) {
	    writer.setFieldCount(FIELDCOUNT);
	    initWriterDone=true;
	    if (src.reader == null) {
		setEnabled(false);
		setRealm("");
		setUserid("");
		setPassword("");
		setServer("");
		setPort(0);
	    } else {
		setEnabled(src.getEnabled());
		setRealm(src.getRealm());
		setUserid(src.getUserid());
		setPassword(src.getPassword());
		setServer(src.getServer());
		setPort(src.getPort());
	    }
	}
    }
    /// <summary>
    /// Lets the next change re-initialise the writer, and clears fieldsRead so the getters load
    /// each field from the reader again.
    /// </summary>
    public AppDBObject discardChanges(){
	initWriterDone=false;
	// Without a reader the cached values are the only copy of the data, so fieldsRead is kept and
	// the getters keep returning them.
	if (reader != null) fieldsRead.SetAll(false);
	return this;
    }
    public AppDBObject commit(){
	// Makes sure a full record is written even when no field was changed, using the defaults or
	// the reader's values.
	initWriter();
	writer.setTypeCode(getTypeCode());
	// An existing record is rewritten at the reader's ID; only a newly created record triggers
	// commitCallback.
	if (reader != null) {
	    writer.createAt(reader.getID());
	} else {
	    writer.create();
	    if (commitCallback!=null) commitCallback.commitDone(this);
	}
	return this;
    }

    /// <summary>
    /// The order matches the field indices 0 to 5 used by the getters and setters.
    /// </summary>
    static private string[] PROPERTY_NAMES={"enabled","realm","userid","password","server","port"};
    public string[] getPropertyNames() { return PROPERTY_NAMES; }
    public int getPropertyCount() { return FIELDCOUNT; }

    public AppDBObject set(string name, string value) {
	if ("enabled".Equals(name)) {
	    setEnabled(TypeConv.toBoolean(value));
	    return this;
	}
	if ("realm".Equals(name)) {
	    setRealm(TypeConv.toString(value));
	    return this;
	}
	if ("userid".Equals(name)) {
	    setUserid(TypeConv.toString(value));
	    return this;
	}
	if ("password".Equals(name)) {
	    setPassword(TypeConv.toString(value));
	    return this;
	}
	if ("server".Equals(name)) {
	    setServer(TypeConv.toString(value));
	    return this;
	}
	if ("port".Equals(name)) {
	    setPort(TypeConv.toInt(value));
	    return this;
	}
	// Unknown names are logged and ignored, and the object is left unchanged.
	log().warn("Could not setProperty : "+name+"="+value);
	return this;
    }

    public string get(string name) {
	if ("enabled".Equals(name)) {
	    return TypeConv.toString(getEnabled());
	}
	if ("realm".Equals(name)) {
	    return TypeConv.toString(getRealm());
	}
	if ("userid".Equals(name)) {
	    return TypeConv.toString(getUserid());
	}
	if ("password".Equals(name)) {
	    return TypeConv.toString(getPassword());
	}
	if ("server".Equals(name)) {
	    return TypeConv.toString(getServer());
	}
	if ("port".Equals(name)) {
	    return TypeConv.toString(getPort());
	}
	// For an unknown name the caller gets null after the warning.
	log().warn("Could not getProperty : "+name);
	return null;
    }

    public override String ToString() {
	System.Text.StringBuilder buf=new System.Text.StringBuilder();
	// Uses the fields, not the getters, so a field that was never loaded shows false, 0 or an
	// empty value.
	buf.Append("id=0x"+Helper.toHexString(id));
	buf.Append(", enabled="+enabled);
	buf.Append(", realm="+realm);
	buf.Append(", userid="+userid);
	buf.Append(", password="+password);
	buf.Append(", server="+server);
	buf.Append(", port="+port);
	return buf.ToString();
    }
}
}
