using System;
using System.Collections;
using System.Text;
using dorsalin.log;

namespace dorsalin.db
{
	/// <summary>
	/// The content policy on/off record, one field at index 0, stored with type 33.
	/// </summary>
	public class DBContentPolicyEnabled: LogCapability, DBIFeatureEnabled, AppDBObject{
	private const System.String COM_ENABLED = "enabled";
	// count of fields
	private const int FIELD_COUNT = 1;
	// type of DBObject
	public const byte TYPE = 33;
	// for property accessor conv
	private static System.String[] PROPERTY_NAMES = {
		 COM_ENABLED 
	};

	private DBRObject reader;
	private DBWObject writer;
	private int id;
	private bool initWriterDone;
	private DBCommitCallback commitCallback;
	private System.Boolean enabled;
	private BitArray fieldsRead = new BitArray(FIELD_COUNT);

	public DBContentPolicyEnabled (DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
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

	
	// boolean
	public bool isEnabled (){
		return(this.getEnabled());
	}

	public bool getEnabled (){
		if(this.fieldsRead[0])
			return(this.enabled);
		// get Field from reader
		this.fieldsRead[0] = true;
		this.enabled = this.reader.getBoolean(0);
		return(this.enabled);
	}

	public DBIFeatureEnabled setEnabled (bool enabled){
		// able to write
		this.initWriter();
		// effective immediately
		this.enabled = enabled;
		// to be committed
		this.writer.setBoolean(0, enabled);

		// just updated
		this.fieldsRead[0] = true;
		// for fluent API
		return(this);
	}

	public AppDBObject readAll(){
		this.getEnabled();
		return(this);
	}

	public DBContentPolicyEnabled copy(DBContentPolicyEnabled src){
		// let able to write
		this.initWriter(src);
		return(this);
	}

	private void initWriter(){
		this.initWriter(this);
	}

	/// <summary>
	/// The done flag precedes setEnabled because setEnabled re-enters initWriter.
	/// </summary>
	private void initWriter(DBContentPolicyEnabled src){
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
			this.setEnabled(false);
			return;
		}
		/* copy all fields anyway */
		this.setEnabled(src.getEnabled());
	}

	// writer to be disposed
	public AppDBObject discardChanges(){
		// reset the flag
		this.initWriterDone = false;
		return(this);
	}

	// create
	public AppDBObject commit(){
		// in the case of on-the-fly-use
		this.initWriter();
		this.writer.setTypeCode(this.getTypeCode());

		// set new
		if(this.reader != null){
			this.writer.createAt(this.reader.getID());
			return(this);
		}
		this.writer.create();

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
		if(COM_ENABLED.Equals(name)){
			this.setEnabled(dorsalin.util.TypeConv.toBoolean(val));
			return(this);
		}
		// fail by default
		this.log().warn("Could not setProperty : " + name + "=" + val);
		return(this);
	}

	public System.String get(System.String name){
		if(COM_ENABLED.Equals(name))
			return(dorsalin.util.TypeConv.toString(this.getEnabled()));
		// fail by default
		this.log().warn("Could not getProperty : " + name);
		return(null);
	}

	public override System.String ToString(){
		StringBuilder buf = new StringBuilder();
		buf.Append("id=0x" + dorsalin.util.Helper.toHexString(this.id));

		buf.Append(", enabled=" + this.enabled);

		return(buf.ToString());
	}
}}
