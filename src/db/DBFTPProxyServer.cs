/*
 * Holds one stored record of type code 48 with seven fields: remote hostname and address, remote
 * and local ports, an accounts string and two flags. Each getter loads its field from the
 * DBRObject on first use and caches it, marking the field's index in fieldsRead. The first setter
 * copies all seven current values into the DBWObject and then overwrites its own field, so the
 * writer always holds a complete record. commit writes that record and calls the commit callback.
 * set and get map property names onto the typed accessors, and the comparator orders instances by
 * one named property.
 */
using dorsalin.log;
using System.Collections;
using System;
using dorsalin.util;
using System.Text;

namespace dorsalin.db
{
	public class DBFTPProxyServer: LogCapability,DBIProxyServer, AppDBObject
	{
		public const byte TYPE=(byte)48;
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		/// <summary>
		/// Bit i is set once field i has been read or assigned; indexes 0 to 6 follow the order of
		/// PROPERTY_NAMES.
		/// </summary>
		private BitArray fieldsRead = new BitArray(FIELDCOUNT);
		private String @remoteHostname;
		private String @remoteAddress;
		private int @remotePort;
		private int @localPort;
		private String @accounts;
		private bool @encrypt;
		private bool @decrypt;
		public DBFTPProxyServer(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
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
		public String getRemoteHostname(){
			if (fieldsRead.Get(0)) return @remoteHostname;
			fieldsRead.Set(0,true);
			@remoteHostname= reader.getString(0);
			return @remoteHostname;
		}
		public DBIProxyServer setRemoteHostname(String @remoteHostname){
			initWriter();
			this.@remoteHostname=@remoteHostname;
			writer.setString(0,@remoteHostname);
			fieldsRead.Set(0,true);
			return this;
		}
		public String getRemoteAddress(){
			if (fieldsRead.Get(1)) return @remoteAddress;
			fieldsRead.Set(1,true);
			@remoteAddress= reader.getString(1);
			return @remoteAddress;
		}
		public DBIProxyServer setRemoteAddress(String @remoteAddress){
			initWriter();
			this.@remoteAddress=@remoteAddress;
			writer.setString(1,@remoteAddress);
			fieldsRead.Set(1,true);
			return this;
		}
		public int getRemotePort(){
			if (fieldsRead.Get(2)) return @remotePort;
			fieldsRead.Set(2,true);
			@remotePort= reader.getInt(2);
			return @remotePort;
		}
		public DBIProxyServer setRemotePort(int @remotePort){
			// Example: setRemotePort(2121) on a loaded record first copies all seven stored values
			// into the writer, then the next write replaces index 2 with 2121.
			initWriter();
			this.@remotePort=@remotePort;
			writer.setInt(2,@remotePort);
			fieldsRead.Set(2,true);
			return this;
		}
		public int getLocalPort(){
			if (fieldsRead.Get(3)) return @localPort;
			fieldsRead.Set(3,true);
			@localPort= reader.getInt(3);
			return @localPort;
		}
		public DBIProxyServer setLocalPort(int @localPort){
			initWriter();
			this.@localPort=@localPort;
			writer.setInt(3,@localPort);
			fieldsRead.Set(3,true);
			return this;
		}
		public String getAccounts(){
			if (fieldsRead.Get(4)) return @accounts;
			fieldsRead.Set(4,true);
			@accounts= reader.getString(4);
			return @accounts;
		}
		public DBIProxyServer setAccounts(String @accounts){
			initWriter();
			this.@accounts=@accounts;
			writer.setString(4,@accounts);
			fieldsRead.Set(4,true);
			return this;
		}
		public bool isEncrypt(){
			return getEncrypt();
		}
		public bool getEncrypt(){
			if (fieldsRead.Get(5)) return @encrypt;
			fieldsRead.Set(5,true);
			@encrypt= reader.getBoolean(5);
			return @encrypt;
		}
		public DBIProxyServer setEncrypt(bool @encrypt){
			initWriter();
			this.@encrypt=@encrypt;
			writer.setBoolean(5,@encrypt);
			fieldsRead.Set(5,true);
			return this;
		}
		public bool isDecrypt(){
			return getDecrypt();
		}
		public bool getDecrypt(){
			if (fieldsRead.Get(6)) return @decrypt;
			fieldsRead.Set(6,true);
			@decrypt= reader.getBoolean(6);
			return @decrypt;
		}
		public DBIProxyServer setDecrypt(bool @decrypt){
			initWriter();
			this.@decrypt=@decrypt;
			writer.setBoolean(6,@decrypt);
			fieldsRead.Set(6,true);
			return this;
		}
		/// <summary>
		/// Forces every field to be read now, so later getters return cached values without calling
		/// the reader.
		/// </summary>
		public AppDBObject readAll(){
			getRemoteHostname();
			getRemoteAddress();
			getRemotePort();
			getLocalPort();
			getAccounts();
			getEncrypt();
			getDecrypt();
			return this;
		}
		/// <summary>
		/// Fills this object's writer from src's stored fields; if this object's writer was already
		/// initialised, the call does nothing.
		/// </summary>
		public DBFTPProxyServer copy(DBFTPProxyServer src){
			initWriter(src);
			return this;
		}
		
		private void initWriter(){
			initWriter(this);
		}
		private void initWriter(DBFTPProxyServer src){
			// Set before the setter calls below, each of which re-enters initWriter; they see the
			// flag and return instead of recursing.
			if (initWriterDone) return;
			writer.setFieldCount(FIELDCOUNT);
			initWriterDone=true;
			// A source with no stored record gets empty strings, ports 0 and both flags false.
			if (src.reader==null){
				setRemoteHostname("");
				setRemoteAddress("");
				setRemotePort(0);
				setLocalPort(0);
				setAccounts("");
				setEncrypt(false);
				setDecrypt(false);
				return;
			}
			setRemoteHostname(src.getRemoteHostname());
			setRemoteAddress(src.getRemoteAddress());
			setRemotePort(src.getRemotePort());
			setLocalPort(src.getLocalPort());
			setAccounts(src.getAccounts());
			setEncrypt(src.getEncrypt());
			setDecrypt(src.getDecrypt());
		}
	/// <summary>
	/// Resetting only the flag leaves cached fields in place, so the next setter reloads the writer
	/// from those cached values rather than rereading the record.
	/// </summary>
	public AppDBObject discardChanges(){
		initWriterDone=false;
		return this;
	}
		public AppDBObject commit(){
			initWriter();
			writer.setTypeCode(getTypeCode());
			// The record is always written with create(), whether or not this object was loaded
			// through a reader, and the callback runs on every commit.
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
		/// Names match case-sensitively; an unknown name only logs a warning and leaves the object
		/// unchanged. Ports and flags are converted from the string by TypeConv.
		/// </summary>
		public AppDBObject set(String name, String value){
			if ("remoteHostname".Equals(name)){
				setRemoteHostname(TypeConv.toString(value));
				return this;
			}
			if ("remoteAddress".Equals(name)){
				setRemoteAddress(TypeConv.toString(value));
				return this;
			}
			if ("remotePort".Equals(name)){
				setRemotePort(TypeConv.toInt(value));
				return this;
			}
			if ("localPort".Equals(name)){
				setLocalPort(TypeConv.toInt(value));
				return this;
			}
			if ("accounts".Equals(name)){
				setAccounts(TypeConv.toString(value));
				return this;
			}
			if ("encrypt".Equals(name)){
				setEncrypt(TypeConv.toBoolean(value));
				return this;
			}
			if ("decrypt".Equals(name)){
				setDecrypt(TypeConv.toBoolean(value));
				return this;
			}
			log().warn("Could not setProperty : "+name+"="+value);
			return this;
		}
		/// <summary>
		/// Returns null, after a warning, for a name outside PROPERTY_NAMES.
		/// </summary>
		public String get(String name){
			if ("remoteHostname".Equals(name)){
				return TypeConv.toString(getRemoteHostname());
			}
			if ("remoteAddress".Equals(name)){
				return TypeConv.toString(getRemoteAddress());
			}
			if ("remotePort".Equals(name)){
				return TypeConv.toString(getRemotePort());
			}
			if ("localPort".Equals(name)){
				return TypeConv.toString(getLocalPort());
			}
			if ("accounts".Equals(name)){
				return TypeConv.toString(getAccounts());
			}
			if ("encrypt".Equals(name)){
				return TypeConv.toString(getEncrypt());
			}
			if ("decrypt".Equals(name)){
				return TypeConv.toString(getDecrypt());
			}
			log().warn("Could not getProperty : "+name);
			return null;
		}
		/// <summary>
		/// Reads the members directly, so a field never read or set prints its default: null for
		/// strings, 0 for ports, false for flags.
		/// </summary>
		public override String ToString(){
			StringBuilder sb = new StringBuilder();
			sb.Append("id=0x"+ Helper.toHexString(id));
			sb.Append(", remoteHostname="+remoteHostname);
			sb.Append(", remoteAddress="+remoteAddress);
			sb.Append(", remotePort="+remotePort);
			sb.Append(", localPort="+localPort);
			sb.Append(", accounts="+accounts);
			sb.Append(", encrypt="+encrypt);
			sb.Append(", decrypt="+decrypt);
			return sb.ToString();
		}
		private static String[] PROPERTY_NAMES=new String[] {"remoteHostname","remoteAddress","remotePort","localPort","accounts","encrypt","decrypt"};
		private const int FIELDCOUNT=7;
	} // class

	public class DBFTPProxyServerComparator: ChainedComparator
	{
		/// <summary>
		/// Both arguments are cast to DBFTPProxyServer, so any other type raises
		/// InvalidCastException; values come through the getters and are loaded if needed.
		/// </summary>
		public override int compare(Object obj1, Object obj2, String field){
			DBFTPProxyServer src= (DBFTPProxyServer)obj1;
			DBFTPProxyServer tar= (DBFTPProxyServer)obj2;
			if ("remoteHostname".Equals(field)){
				// String fields compare ignoring case.
				return String.Compare(src.getRemoteHostname(),tar.getRemoteHostname(),true);
			}
			if ("remoteAddress".Equals(field)){
				return String.Compare(src.getRemoteAddress(),tar.getRemoteAddress(),true);
			}
			if ("remotePort".Equals(field)){
				int c= src.getRemotePort();int d= tar.getRemotePort();
				// Ports compare explicitly to -1, 0 or 1; for example, 21 against 2121 gives -1.
				if (c<=d) { return (c==d)? 0: -1;}
				else return 1;
			}
			if ("localPort".Equals(field)){
				int c= src.getLocalPort();int d= tar.getLocalPort();
				if (c<=d) { return (c==d)? 0: -1;}
				else return 1;
			}
			if ("accounts".Equals(field)){
				return String.Compare(src.getAccounts(),tar.getAccounts(),true);
			}
			if ("encrypt".Equals(field)){
				// Flags compare as the difference of their TypeConv.toInt values.
				return TypeConv.toInt(src.getEncrypt())-TypeConv.toInt(tar.getEncrypt());
			}
			if ("decrypt".Equals(field)){
				return TypeConv.toInt(src.getDecrypt())-TypeConv.toInt(tar.getDecrypt());
			}
			// Unknown field names count as equal after a warning.
			log().warn("Could not compare for property : "+field);
			return 0;
		}
	} // class
} // namespace
