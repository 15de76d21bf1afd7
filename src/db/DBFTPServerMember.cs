/*
 * Represents one stored record of type code 52 with three fields: a protocol string at index 0, a
 * userid string at 1 and an enabled flag at 2. Getters read lazily from the DBRObject and cache
 * values in the members, marking each index in fieldsRead. Setters first fill the DBWObject with
 * all three current values and then store their own. commit always creates a new record and
 * notifies the callback, and the comparator orders instances by one property.
 */
using dorsalin.log;
using System.Collections;
using System;
using dorsalin.util;
using System.Text;

namespace dorsalin.db
{
	public class DBFTPServerMember: LogCapability,DBIFeatureMember, AppDBObject
	{
		public const byte TYPE=(byte)52;
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		/// <summary>
		/// Bits 0 to 2 mirror the field indexes; a set bit means the member value is used instead
		/// of the reader.
		/// </summary>
		private BitArray fieldsRead = new BitArray(FIELDCOUNT);
		private String @protocol;
		private String @userid;
		private bool @enabled;
		public DBFTPServerMember(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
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
		public String getProtocol(){
			if (fieldsRead.Get(0)) return @protocol;
			fieldsRead.Set(0,true);
			@protocol= reader.getString(0);
			return @protocol;
		}
		public DBIFeatureMember setProtocol(String @protocol){
			initWriter();
			this.@protocol=@protocol;
			writer.setString(0,@protocol);
			fieldsRead.Set(0,true);
			return this;
		}
		public String getUserid(){
			if (fieldsRead.Get(1)) return @userid;
			fieldsRead.Set(1,true);
			@userid= reader.getString(1);
			return @userid;
		}
		public DBIFeatureMember setUserid(String @userid){
			// Example: setUserid("u1") on a loaded record copies the stored protocol, userid and
			// flag into the writer, then replaces index 1 with "u1".
			initWriter();
			this.@userid=@userid;
			writer.setString(1,@userid);
			fieldsRead.Set(1,true);
			return this;
		}
		public bool isEnabled(){
			return getEnabled();
		}
		public bool getEnabled(){
			if (fieldsRead.Get(2)) return @enabled;
			fieldsRead.Set(2,true);
			@enabled= reader.getBoolean(2);
			return @enabled;
		}
		public DBIFeatureMember setEnabled(bool @enabled){
			initWriter();
			this.@enabled=@enabled;
			writer.setBoolean(2,@enabled);
			fieldsRead.Set(2,true);
			return this;
		}
		/// <summary>
		/// Loads all three fields, after which the getters no longer call the reader.
		/// </summary>
		public AppDBObject readAll(){
			getProtocol();
			getUserid();
			getEnabled();
			return this;
		}
		/// <summary>
		/// Has no effect if this object's writer was already initialised; otherwise src's values
		/// are read and copied in.
		/// </summary>
		public DBFTPServerMember copy(DBFTPServerMember src){
			initWriter(src);
			return this;
		}
		
		private void initWriter(){
			initWriter(this);
		}
		private void initWriter(DBFTPServerMember src){
			// The flag is raised before the nested setter calls, so their own initWriter calls
			// return at once.
			if (initWriterDone) return;
			writer.setFieldCount(FIELDCOUNT);
			initWriterDone=true;
			if (src.reader==null){
				setProtocol("");
				setUserid("");
				setEnabled(false);
				return;
			}
			setProtocol(src.getProtocol());
			setUserid(src.getUserid());
			setEnabled(src.getEnabled());
		}
	/// <summary>
	/// Clears the flag so the next setter reloads the writer, and drops values cached in this
	/// object so the getters read them again.
	/// </summary>
	public AppDBObject discardChanges(){
		initWriterDone=false;
		// The cache is cleared only when a reader exists, since with no reader the getters would
		// have nothing to reload from.
		if (reader != null) fieldsRead.SetAll(false);
		return this;
	}
		public AppDBObject commit(){
			initWriter();
			writer.setTypeCode(getTypeCode());
			// create() runs whether or not the object came from a reader, and the callback fires
			// on every commit.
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
		/// <summary>
		/// Property names match exactly; any other name only logs a warning.
		/// </summary>
		public AppDBObject set(String name, String value){
			if ("protocol".Equals(name)){
				setProtocol(TypeConv.toString(value));
				return this;
			}
			if ("userid".Equals(name)){
				setUserid(TypeConv.toString(value));
				return this;
			}
			if ("enabled".Equals(name)){
				setEnabled(TypeConv.toBoolean(value));
				return this;
			}
			log().warn("Could not setProperty : "+name+"="+value);
			return this;
		}
		public String get(String name){
			if ("protocol".Equals(name)){
				return TypeConv.toString(getProtocol());
			}
			if ("userid".Equals(name)){
				return TypeConv.toString(getUserid());
			}
			if ("enabled".Equals(name)){
				return TypeConv.toString(getEnabled());
			}
			log().warn("Could not getProperty : "+name);
			return null;
		}
		/// <summary>
		/// Members are printed as cached, so unread fields show null or false.
		/// </summary>
		public override String ToString(){
			StringBuilder sb = new StringBuilder();
			sb.Append("id=0x"+ Helper.toHexString(id));
			sb.Append(", protocol="+protocol);
			sb.Append(", userid="+userid);
			sb.Append(", enabled="+enabled);
			return sb.ToString();
		}
		private static String[] PROPERTY_NAMES=new String[] {"protocol","userid","enabled"};
		private const int FIELDCOUNT=3;
	} // class

	public class DBFTPServerMemberComparator: ChainedComparator
	{
		public override int compare(Object obj1, Object obj2, String field){
			DBFTPServerMember src= (DBFTPServerMember)obj1;
			DBFTPServerMember tar= (DBFTPServerMember)obj2;
			if ("protocol".Equals(field)){
				// Both strings compare without regard to case.
				return String.Compare(src.getProtocol(),tar.getProtocol(),true);
			}
			if ("userid".Equals(field)){
				return String.Compare(src.getUserid(),tar.getUserid(),true);
			}
			if ("enabled".Equals(field)){
				// The flag comparison subtracts the TypeConv.toInt values of the two flags.
				return TypeConv.toInt(src.getEnabled())-TypeConv.toInt(tar.getEnabled());
			}
			log().warn("Could not compare for property : "+field);
			return 0;
		}
	} // class
} // namespace
