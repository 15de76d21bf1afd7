/*
 * Wraps one stored record of type code 47 that holds a single boolean flag at field index 0.
 * getEnabled reads the flag from the DBRObject once and caches it. Changes go to the DBWObject,
 * which is first filled with the whole record. commit either rewrites the loaded record or creates
 * a new one. The comparator orders two instances by the named property.
 */
using dorsalin.log;
using System.Collections;
using System;
using dorsalin.util;
using System.Text;

namespace dorsalin.db
{
	public class DBFTPClientEnabled: LogCapability,DBIFeatureEnabled, AppDBObject
	{
		public const byte TYPE=(byte)47;
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		/// <summary>
		/// One bit per field index; once a bit is set, the cached member is returned and the reader
		/// is not consulted again.
		/// </summary>
		private BitArray fieldsRead = new BitArray(FIELDCOUNT);
		private bool @enabled;
		public DBFTPClientEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
			this.reader=reader;
			this.writer=writer;
			this.id=id;
			this.commitCallback=commitCallback;
		}
		public int getID(){
			return id;
		}
		public byte getType(){
			return TYPE;
		}
		public byte getTypeCode(){
			return TYPE;
		}
		public bool isEnabled(){
			return getEnabled();
		}
		public bool getEnabled(){
			if (fieldsRead.Get(0)) return @enabled;
			fieldsRead.Set(0,true);
			@enabled= reader.getBoolean(0);
			return @enabled;
		}
		public DBIFeatureEnabled setEnabled(bool @enabled){
			// The first change copies the full stored record into the writer, then this value is
			// written over the copied one.
			initWriter();
			writer.setBoolean(0,@enabled);
			this.@enabled=@enabled;
			fieldsRead.Set(0,true);
			return this;
		}
		public AppDBObject readAll(){
			getEnabled();
			return this;
		}
		public DBFTPClientEnabled copy(DBFTPClientEnabled src){
			initWriter(src);
			return this;
		}
		
		private void initWriter(){
			initWriter(this);
		}
		private void initWriter(DBFTPClientEnabled src){
			// The flag is raised before the setters below run, since each of them calls initWriter
			// again; those nested calls return here instead of recursing.
			if (initWriterDone) return;
			writer.setFieldCount(FIELDCOUNT);
			initWriterDone=true;
			if (src.reader==null){
				setEnabled(false);
				return;
			}
			setEnabled(src.getEnabled());
		}
	/// <summary>
	/// Only the writer flag is reset and the cached value stays, so the next setter seeds the
	/// writer from the cached flag, not the stored one.
	/// </summary>
	public AppDBObject discardChanges(){
		initWriterDone=false;
		return this;
	}
		public AppDBObject commit(){
			initWriter();
			writer.setTypeCode(getTypeCode());
			// A loaded object rewrites its record at the same ID and returns before the callback;
			// only a new object goes through create() and commitDone.
			if (reader!=null){
				writer.createAt(reader.getID());
				return this;
			}
			writer.create();
			if (commitCallback!=null) commitCallback.commitDone(this);
			return this;
		}
		public String[] getPropertyNames(){
			return PROPERTY_NAMES;
		}
		public int getPropertyCount(){
			return FIELDCOUNT;
		}
		public AppDBObject set(String name, String value){
			if ("enabled".Equals(name)){
				setEnabled(TypeConv.toBoolean(value));
				return this;
			}
			log().warn("Could not setProperty : "+name+"="+value);
			return this;
		}
		public String get(String name){
			if ("enabled".Equals(name)){
				return TypeConv.toString(getEnabled());
			}
			log().warn("Could not getProperty : "+name);
			return null;
		}
		public override String ToString(){
			StringBuilder sb = new StringBuilder();
			sb.Append("id=0x"+ Helper.toHexString(id));
			sb.Append(", enabled="+enabled);
			return sb.ToString();
		}
		private static String[] PROPERTY_NAMES=new String[] {"enabled"};
		private const int FIELDCOUNT=1;
	} // class

	public class DBFTPClientEnabledComparator: ChainedComparator
	{
		public override int compare(Object obj1, Object obj2, String field){
			DBFTPClientEnabled src= (DBFTPClientEnabled)obj1;
			DBFTPClientEnabled tar= (DBFTPClientEnabled)obj2;
			if ("enabled".Equals(field)){
				return TypeConv.toInt(src.getEnabled())-TypeConv.toInt(tar.getEnabled());
			}
			log().warn("Could not compare for property : "+field);
			return 0;
		}
	} // class
} // namespace
