using System;
using System.Text;
using dorsalin.log;
using System.Collections;
using dorsalin.util;

namespace dorsalin.db
{
	/// <summary>
	/// Camera member record, same layout as the audio member: 0 protocol, 1 userid, 2 enabled,
	/// stored with type 26.
	/// </summary>
	public class DBCamMember: LogCapability, DBIFeatureMember, AppDBObject{
	private const System.String COM_PROTOCOL = "protocol";
	private const System.String COM_USERID = "userid";
	private const System.String COM_ENABLED = "enabled";
	// count of fields
	private const int FIELD_COUNT = 3;
	// type of DBObject
	public const byte TYPE = 26;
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
	/// A set bit means the cached field is current and the reader is skipped.
	/// </summary>
	private BitArray fieldsRead = new BitArray(FIELD_COUNT);

	public DBCamMember (DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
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

	public AppDBObject readAll(){
		this.getProtocol();
		this.getUserid();
		this.getEnabled();
		return(this);
	}

	public DBCamMember copy(DBCamMember src){
		// let able to write
		this.initWriter(src);
		return(this);
	}

	private void initWriter(){
		this.initWriter(this);
	}

	/// <summary>
	/// Runs once until discardChanges; the flag precedes the setters because each setter re-enters
	/// initWriter.
	/// </summary>
	private void initWriter(DBCamMember src){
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
			// New records get empty strings and false in every slot.
			this.setUserid("");
			this.setEnabled(false);
			return;
		}
		/* copy all fields anyway */
		this.setProtocol(src.getProtocol());
		// Copies all three fields so the writer holds a complete record.
		this.setUserid(src.getUserid());
		this.setEnabled(src.getEnabled());
	}

	// writer to be disposed
	public AppDBObject discardChanges(){
		// reset the flag
		this.initWriterDone = false;
		// Cached values and read bits survive the discard.
		return(this);
	}

	// create
	public AppDBObject commit(){
		// in the case of on-the-fly-use
		this.initWriter();
		// Type 26 tags the created record as a camera member.
		this.writer.setTypeCode(this.getTypeCode());

		// set new
		this.writer.create();

		// The callback runs only when supplied, after create.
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
		// Null signals an unknown property name.
		return(null);
	}

	public override System.String ToString(){
		StringBuilder buf = new StringBuilder();
		buf.Append("id=0x" + dorsalin.util.Helper.toHexString(this.id));

		buf.Append(", protocol=" + this.protocol);

		buf.Append(", userid=" + this.userid);

		buf.Append(", enabled=" + this.enabled);

		return(buf.ToString());
	}
}}
