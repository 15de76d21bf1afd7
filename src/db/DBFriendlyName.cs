/*
 * Stores one record of type code 45 made of three strings: protocol, userid and name at indexes 0,
 * 1 and 2. Each getter fetches its string from the DBRObject the first time and caches it. Each
 * setter loads the full record into the DBWObject before writing its own field and returns the
 * object itself for chaining. commit writes the record as a new entry and calls the commit
 * callback. The comparator sorts by any one of the three strings, ignoring case.
 */
using dorsalin.log;
using System.Collections;
using System;
using dorsalin.util;
using System.Text;

namespace dorsalin.db
{
	public class DBFriendlyName: LogCapability,AppDBObject
	{
		public const byte TYPE=(byte)45;
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		/// <summary>
		/// A set bit i means member i holds the value to use; setters set it too, so unsaved values
		/// are read back from memory.
		/// </summary>
		private BitArray fieldsRead = new BitArray(FIELDCOUNT);
		private String @protocol;
		private String @userid;
		private String @name;
		public DBFriendlyName(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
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
		public DBFriendlyName setProtocol(String @protocol){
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
		public DBFriendlyName setUserid(String @userid){
			initWriter();
			this.@userid=@userid;
			writer.setString(1,@userid);
			fieldsRead.Set(1,true);
			return this;
		}
		public String getName(){
			if (fieldsRead.Get(2)) return @name;
			fieldsRead.Set(2,true);
			@name= reader.getString(2);
			return @name;
		}
		public DBFriendlyName setName(String @name){
			// Example: setName("Lab") on a loaded record first copies protocol, userid and name
			// from the store into the writer, then writes "Lab" over index 2.
			initWriter();
			this.@name=@name;
			writer.setString(2,@name);
			fieldsRead.Set(2,true);
			return this;
		}
		public AppDBObject readAll(){
			getProtocol();
			getUserid();
			getName();
			return this;
		}
		/// <summary>
		/// Runs initWriter with src only when this object's writer is not yet initialised;
		/// otherwise nothing is copied.
		/// </summary>
		public DBFriendlyName copy(DBFriendlyName src){
			initWriter(src);
			return this;
		}
		
		private void initWriter(){
			initWriter(this);
		}
		private void initWriter(DBFriendlyName src){
			if (initWriterDone) return;
			writer.setFieldCount(FIELDCOUNT);
			// Marked done before the setters below, which each call initWriter and return at once
			// because of this flag.
			initWriterDone=true;
			// With no reader there is nothing stored to copy, so every field not yet set starts empty.
			if (src.reader==null){
				// A field keeps a value src already holds in memory, such as one set on an unsaved
				// src passed to copy, or one kept after discardChanges on an object with no
				// reader.
				setProtocol(src.fieldsRead.Get(0)?src.@protocol:"");
				setUserid(src.fieldsRead.Get(1)?src.@userid:"");
				setName(src.fieldsRead.Get(2)?src.@name:"");
				return;
			}
			setProtocol(src.getProtocol());
			setUserid(src.getUserid());
			setName(src.getName());
		}
	/// <summary>
	/// Clears the flag so the next setter reloads the writer from the stored values; cached
	/// fields are marked stale so they are read again.
	/// </summary>
	public AppDBObject discardChanges(){
		initWriterDone=false;
		// With no reader the cache is kept, because those values could not be read back;
		// initWriter then reuses them.
		if (reader != null) fieldsRead.SetAll(false);
		return this;
	}
		public AppDBObject commit(){
			initWriter();
			writer.setTypeCode(getTypeCode());
			// create() is used in every case, and commitDone follows whenever a callback was
			// given.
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
			if ("protocol".Equals(name)){
				setProtocol(TypeConv.toString(value));
				return this;
			}
			if ("userid".Equals(name)){
				setUserid(TypeConv.toString(value));
				return this;
			}
			if ("name".Equals(name)){
				setName(TypeConv.toString(value));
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
			if ("name".Equals(name)){
				return TypeConv.toString(getName());
			}
			log().warn("Could not getProperty : "+name);
			return null;
		}
		/// <summary>
		/// Prints the members as they stand, so fields never read show as null.
		/// </summary>
		public override String ToString(){
			StringBuilder sb = new StringBuilder();
			sb.Append("id=0x"+ Helper.toHexString(id));
			sb.Append(", protocol="+protocol);
			sb.Append(", userid="+userid);
			sb.Append(", name="+name);
			return sb.ToString();
		}
		private static String[] PROPERTY_NAMES=new String[] {"protocol","userid","name"};
		private const int FIELDCOUNT=3;
	} // class

	public class DBFriendlyNameComparator: ChainedComparator
	{
		/// <summary>
		/// Both arguments must be DBFriendlyName instances, or the cast throws.
		/// </summary>
		public override int compare(Object obj1, Object obj2, String field){
			DBFriendlyName src= (DBFriendlyName)obj1;
			DBFriendlyName tar= (DBFriendlyName)obj2;
			if ("protocol".Equals(field)){
				return String.Compare(src.getProtocol(),tar.getProtocol(),true);
			}
			if ("userid".Equals(field)){
				return String.Compare(src.getUserid(),tar.getUserid(),true);
			}
			if ("name".Equals(field)){
				return String.Compare(src.getName(),tar.getName(),true);
			}
			// An unknown field logs a warning, and the pair counts as equal.
			log().warn("Could not compare for property : "+field);
			return 0;
		}
	} // class
} // namespace
