using System;
using System.Text;
using dorsalin.log;
using System.Collections;
using dorsalin.util;

namespace dorsalin.db
{
	/// <summary>
	/// A member record of three fields: index 0 is protocol, 1 is userid, 2 is enabled. Fields are
	/// read from the reader only on first access and writes go to the writer until commit.
	/// </summary>
	public class DBAudioMember: LogCapability, DBIFeatureMember, AppDBObject{
	private const System.String COM_PROTOCOL = "protocol";
	private const System.String COM_USERID = "userid";
	private const System.String COM_ENABLED = "enabled";
	// count of fields
	private const int FIELD_COUNT = 3;
	// type of DBObject
	public const byte TYPE = 24;
	// for property accessor conv
	private static System.String[] PROPERTY_NAMES = {
		 COM_PROTOCOL, 
		 COM_USERID, 
		 COM_ENABLED 
	};

	private DBRObject reader;
	private DBWObject writer;
	private int id;
	private bool initWriterDone;
	private DBCommitCallback commitCallback;
	private System.String protocol;
	private System.String userid;
	private System.Boolean enabled;
	/// <summary>
	/// One bit per field index; a set bit means the cached value is current and the reader is not
	/// consulted again, even after a setter overwrote it.
	/// </summary>
	private BitArray fieldsRead = new BitArray(FIELD_COUNT);

	/// <summary>
	/// A null reader marks a record not yet stored; initWriter then fills defaults instead of
	/// copying.
	/// </summary>
	public DBAudioMember (DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
		this.reader = reader;
		this.writer = writer;
		this.id = id;
		this.commitCallback = commitCallback;
	}

	public int getID (){
		return(this.id);
	}

	public byte getType (){
		return(TYPE);
	}

	public byte getTypeCode (){
		return(TYPE);
	}

	// String
	public System.String getProtocol (){
		// The bit is set before the read, so a reader call that throws still leaves the field
		// marked as read with its default value.
		if(this.fieldsRead[0])
			return(this.protocol);
		// get Field from reader
		this.fieldsRead[0] = true;
		this.protocol = this.reader.getString(0);
		return(this.protocol);
	}

	public DBIFeatureMember setProtocol (System.String protocol){
		// able to write
		this.initWriter();
		// effective immediately
		this.protocol = protocol;
		// to be committed
		this.writer.setString(0, protocol);

		// just updated
		this.fieldsRead[0] = true;
		// for fluent API
		return(this);
	}

	// String
	public System.String getUserid (){
		if(this.fieldsRead[1])
			return(this.userid);
		// get Field from reader
		this.fieldsRead[1] = true;
		this.userid = this.reader.getString(1);
		return(this.userid);
	}

	public DBIFeatureMember setUserid (System.String userid){
		// able to write
		this.initWriter();
		// effective immediately
		this.userid = userid;
		// to be committed
		this.writer.setString(1, userid);

		// just updated
		this.fieldsRead[1] = true;
		// for fluent API
		return(this);
	}

	// boolean
	public bool isEnabled (){
		return(this.getEnabled());
	}

	public bool getEnabled (){
		if(this.fieldsRead[2])
			return(this.enabled);
		// get Field from reader
		this.fieldsRead[2] = true;
		this.enabled = this.reader.getBoolean(2);
		return(this.enabled);
	}

	public DBIFeatureMember setEnabled (bool enabled){
		// able to write
		this.initWriter();
		// effective immediately
		this.enabled = enabled;
		// to be committed
		this.writer.setBoolean(2, enabled);

		// just updated
		this.fieldsRead[2] = true;
		// for fluent API
		return(this);
	}

	/// <summary>
	/// Forces all three lazy reads so later getters and ToString see loaded values.
	/// </summary>
	public AppDBObject readAll(){
		this.getProtocol();
		this.getUserid();
		this.getEnabled();
		return(this);
	}

	/// <summary>
	/// Copies every field of src into this writer; it has no effect if this object's writer was
	/// already initialised.
	/// </summary>
	public DBAudioMember copy(DBAudioMember src){
		// let able to write
		this.initWriter(src);
		return(this);
	}

	private void initWriter(){
		this.initWriter(this);
	}

	/// <summary>
	/// Runs once per object until discardChanges; setFieldCount must come before the setters, and
	/// the done flag must be set before them because each setter calls initWriter again and would
	/// otherwise recurse.
	/// </summary>
	private void initWriter(DBAudioMember src){
		// ReadOnly?
		// ReadOnly case can't be aware of writer.isValid()
		if(this.initWriterDone)
			return;
		// get DBWObject of creation
		this.writer.setFieldCount(FIELD_COUNT);
		// initWriter done
		this.initWriterDone = true;

		// newly created?
		if(src.reader == null){
			// propagate create-default to here
			this.setProtocol("");
			// A new record gets empty strings and false, so every field slot is written before
			// commit.
			this.setUserid("");
			this.setEnabled(false);
			return;
		}
		/* copy all fields anyway */
		this.setProtocol(src.getProtocol());
		// Copying all fields makes the writer hold a full record even when only one setter was
		// called.
		this.setUserid(src.getUserid());
		this.setEnabled(src.getEnabled());
	}

	// writer to be disposed
	public AppDBObject discardChanges(){
		// reset the flag
		this.initWriterDone = false;
		// Only the flag is reset; cached values and read bits stay, so getters keep returning the
		// discarded edits.
		return(this);
	}

	// create
	public AppDBObject commit(){
		// in the case of on-the-fly-use
		this.initWriter();
		// Type code 24 tags the stored record so it can be read back as an audio member.
		this.writer.setTypeCode(this.getTypeCode());

		// set new
		this.writer.create();

		// The callback fires only after create, and only when one was supplied.
		if(this.commitCallback != null)
			this.commitCallback.commitDone(this);
		return(this);
	}


	// AppDBObject

	public System.String[] getPropertyNames(){
		return(PROPERTY_NAMES);
	}

	public int getPropertyCount(){
		return(FIELD_COUNT);
	}

	public AppDBObject set(System.String name, System.String val){
		if(COM_PROTOCOL.Equals(name)){
			// Unknown names are only logged, so a misspelled property is silently ignored by
			// callers.
			this.setProtocol(dorsalin.util.TypeConv.toString(val));
			return(this);
		}
		if(COM_USERID.Equals(name)){
			this.setUserid(dorsalin.util.TypeConv.toString(val));
			return(this);
		}
		if(COM_ENABLED.Equals(name)){
			this.setEnabled(dorsalin.util.TypeConv.toBoolean(val));
			return(this);
		}
		// fail by default
		this.log().warn("Could not setProperty : " + name + "=" + val);
		return(this);
	}

	public System.String get(System.String name){
		if(COM_PROTOCOL.Equals(name))
			return(dorsalin.util.TypeConv.toString(this.getProtocol()));
		if(COM_USERID.Equals(name))
			return(dorsalin.util.TypeConv.toString(this.getUserid()));
		if(COM_ENABLED.Equals(name))
			return(dorsalin.util.TypeConv.toString(this.getEnabled()));
		// fail by default
		this.log().warn("Could not getProperty : " + name);
		// Returns null for an unknown name, which callers must allow for.
		return(null);
	}

	public override System.String ToString(){
		StringBuilder buf = new StringBuilder();
		// ToString uses cached fields directly and does not trigger lazy reads, so unread fields
		// print as null or False.
		buf.Append("id=0x" + dorsalin.util.Helper.toHexString(this.id));

		buf.Append(", protocol=" + this.protocol);

		buf.Append(", userid=" + this.userid);

		buf.Append(", enabled=" + this.enabled);

		return(buf.ToString());
	}
}}
