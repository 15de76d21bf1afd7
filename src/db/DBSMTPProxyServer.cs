/*
 * Holds a seven-field stored record of type 50: remote host name and address, remote and local
 * port, an accounts string and two flags. Each getter reads its field from the DBRObject once,
 * caches it and sets the matching fieldsRead bit. Each setter first makes sure the DBWObject is
 * seeded with all seven values, then writes its own. commit stages the type code, creates the
 * record and notifies the callback. discardChanges resets the writer flag and, for stored records,
 * the cache. The named set and get map PROPERTY_NAMES entries to the typed accessors.
 */
using System;
using System.Collections;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db{
	//SMTPDaemon
	//<META><CLASS name="SMTPDaemon"><STRING name="REMOTEHOSTNAME"><KEY/></STRING><STRING name="REMOTEADDRESS"><DEFAULT/></STRING><INT name="REMOTEPORT"><DEFAULT>0</DEFAULT></INT><INT name="LISTENPORT"><DEFAULT>0</DEFAULT></INT><STRING name="ACCOUNTS"><DEFAULT/></STRING><BOOLEAN name="ENCRYPT"><DEFAULT>False</DEFAULT></BOOLEAN><BOOLEAN name="DECRYPT"><DEFAULT>False</DEFAULT></BOOLEAN></CLASS></META>
	
	public class DBSMTPProxyServer : LogCapability, DBIProxyServer, AppDBObject {
		
		private const int FIELDCOUNT = 7;

		public const byte TYPE = 50;
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		private string remoteHostname;
		private string remoteAddress;
		private int remotePort;
		private int localPort;
		private string accounts;
		private bool encrypt;
		private bool decrypt;
		/// <summary>
		/// Order matches the field indices 0 to 6 used by the getters, the setters and the writer.
		/// </summary>
		private static string[] PROPERTY_NAMES = {"remoteHostname", "remoteAddress", "remotePort", "localPort", "accounts", "encrypt", "decrypt"};

		/// <summary>
		/// Bit i set means field i is cached, either read from the reader or written by a setter.
		/// </summary>
		private BitArray fieldsRead = new BitArray(FIELDCOUNT);
		
		public DBSMTPProxyServer(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
			this.reader = reader;
			this.writer = writer;
			this.id = id;
			this.commitCallback = commitCallback;
		}
		
    public int getID() { return id;}
    public byte getType() { return 50;}
    public byte getTypeCode() { return 50; }
		/// <summary>
		/// Lazy read: the first call pulls field 0 from the reader and sets bit 0, and later calls
		/// return the cached string.
		/// </summary>
		public String getRemoteHostname() { if(fieldsRead.Get(0)) return remoteHostname; fieldsRead.Set(0, true); remoteHostname = reader.getString(0); return remoteHostname;}
		/// <summary>
		/// Seeding the writer first means that a single change still leaves a full seven-field
		/// record in the writer.
		/// </summary>
		public DBIProxyServer setRemoteHostname(String remoteHostname) {
			initWriter();
			this.remoteHostname=remoteHostname;
			writer.setString(0, remoteHostname);
			fieldsRead.Set(0, true);
			return this;
		}
		public String getRemoteAddress() { if(fieldsRead.Get(1)) return remoteAddress; fieldsRead.Set(1, true); remoteAddress = reader.getString(1); return remoteAddress;}
		public DBIProxyServer setRemoteAddress(String remoteAddress) {
			initWriter();
			this.remoteAddress=remoteAddress;
			writer.setString(1, remoteAddress);
			fieldsRead.Set(1, true);
			return this;
		}
		public int getRemotePort() { if(fieldsRead.Get(2)) return remotePort; fieldsRead.Set(2, true); remotePort = reader.getInt(2); return remotePort;}
		public DBIProxyServer setRemotePort(int remotePort) {
			initWriter();
			this.remotePort=remotePort;
			writer.setInt(2, remotePort);
			fieldsRead.Set(2, true);
			return this;
		}
		public int getLocalPort() { if(fieldsRead.Get(3)) return localPort; fieldsRead.Set(3, true); localPort = reader.getInt(3); return localPort;}
		public DBIProxyServer setLocalPort(int localPort) {
			initWriter();
			this.localPort=localPort;
			writer.setInt(3, localPort);
			fieldsRead.Set(3, true);
			return this;
		}
		public String getAccounts() { if(fieldsRead.Get(4)) return accounts; fieldsRead.Set(4, true); accounts = reader.getString(4); return accounts;}
		public DBIProxyServer setAccounts(String accounts) {
			initWriter();
			this.accounts=accounts;
			writer.setString(4, accounts);
			fieldsRead.Set(4, true);
			return this;
		}
    public bool isEncrypt() { return getEncrypt();}
		public bool getEncrypt() { if(fieldsRead.Get(5)) return encrypt; fieldsRead.Set(5, true); encrypt = reader.getBoolean(5); return encrypt;}
		public DBIProxyServer setEncrypt(bool encrypt) {
			initWriter();
			this.encrypt=encrypt;
			writer.setBoolean(5, encrypt);
			fieldsRead.Set(5, true);
			return this;
		}
    public bool isDecrypt() { return getDecrypt();}
		public bool getDecrypt() { if(fieldsRead.Get(6)) return decrypt; fieldsRead.Set(6, true); decrypt = reader.getBoolean(6); return decrypt;}
		public DBIProxyServer setDecrypt(bool decrypt) {
			initWriter();
			this.decrypt=decrypt;
			writer.setBoolean(6, decrypt);
			fieldsRead.Set(6, true);
			return this;
		}
		
		/// <summary>
		/// Forces every field into the cache, so ToString shows real values and later getters no
		/// longer touch the reader.
		/// </summary>
		public AppDBObject readAll() {
			getRemoteHostname();
			getRemoteAddress();
			getRemotePort();
			getLocalPort();
			getAccounts();
			getEncrypt();
			getDecrypt();
			return this;
		}
		
		public DBSMTPProxyServer copy(DBSMTPProxyServer src){
			initWriter(src);
			return this;
		}
		
		private void initWriter() { initWriter(this);}
		
		/// <summary>
		/// Runs once until discardChanges. It sets the field count, then copies all seven values
		/// from src, or empty strings, zeros and false when src has no reader. The flag is set
		/// before the setters because each one calls initWriter again.
		/// </summary>
		private void initWriter(DBSMTPProxyServer src) {
			if(initWriterDone) return;
			writer.setFieldCount(7);
			initWriterDone = true;
			if(src.reader==null){
				setRemoteHostname("");
				setRemoteAddress("");
				setRemotePort(0);
				setLocalPort(0);
				setAccounts("");
				setEncrypt(false);
				setDecrypt(false);
				return;
			}
			// For copy, src's getters load its values; for the self-call they return this object's
			// cached or stored values.
			setRemoteHostname(src.getRemoteHostname());
			setRemoteAddress(src.getRemoteAddress());
			setRemotePort(src.getRemotePort());
			setLocalPort(src.getLocalPort());
			setAccounts(src.getAccounts());
			setEncrypt(src.getEncrypt());
			setDecrypt(src.getDecrypt());
		}
		
		/// <summary>
		/// Clearing the flag makes the next setter re-seed the writer from the record. For a stored
		/// record the read bits are cleared so the getters load the stored values again.
		/// </summary>
		public AppDBObject discardChanges() {
			initWriterDone = false;
			if(reader!=null) fieldsRead.SetAll(false);
			return this;
		}
		
		/// <summary>
		/// initWriter makes the writer hold every field even if no setter ran, so an untouched
		/// stored record is written with its stored values.
		/// </summary>
		public AppDBObject commit() {
			initWriter();
			writer.setTypeCode(getTypeCode());
			writer.create();
			if(commitCallback!=null) commitCallback.commitDone(this);
			return this;
		}
		
		public String[] getPropertyNames(){ return PROPERTY_NAMES; }
		public int getPropertyCount(){ return PROPERTY_NAMES.Length; }
		/// <summary>
		/// The string is converted with TypeConv to the field's type; unknown names only log a
		/// warning and leave the object unchanged.
		/// </summary>
		public AppDBObject set(String name, String value){
			if("remoteHostname".Equals(name)){ setRemoteHostname(TypeConv.toString(value)); return this; }
			if("remoteAddress".Equals(name)){ setRemoteAddress(TypeConv.toString(value)); return this; }
			if("remotePort".Equals(name)){ setRemotePort(TypeConv.toInt(value)); return this; }
			if("localPort".Equals(name)){ setLocalPort(TypeConv.toInt(value)); return this; }
			if("accounts".Equals(name)){ setAccounts(TypeConv.toString(value)); return this; }
			if("encrypt".Equals(name)){ setEncrypt(TypeConv.toBoolean(value)); return this; }
			if("decrypt".Equals(name)){ setDecrypt(TypeConv.toBoolean(value)); return this; }
			log().warn("Could not setProperty : " + name + "="+value);
			return this;
		}
		/// <summary>
		/// Returns null, after a warning, for names not in PROPERTY_NAMES.
		/// </summary>
		public String get(String name){
			if("remoteHostname".Equals(name)){ return TypeConv.toString(getRemoteHostname()); }
			if("remoteAddress".Equals(name)){ return TypeConv.toString(getRemoteAddress()); }
			if("remotePort".Equals(name)){ return TypeConv.toString(getRemotePort()); }
			if("localPort".Equals(name)){ return TypeConv.toString(getLocalPort()); }
			if("accounts".Equals(name)){ return TypeConv.toString(getAccounts()); }
			if("encrypt".Equals(name)){ return TypeConv.toString(getEncrypt()); }
			if("decrypt".Equals(name)){ return TypeConv.toString(getDecrypt()); }
			log().warn("Could not getProperty : " + name);
			return null;
		}
		
    /// <summary>
    /// Uses the fields directly, so values not yet read show as null, 0 or False.
    /// </summary>
    public override String ToString() {
		  System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append("id=0x" + Helper.toHexString(id));
			sb.Append(", remoteHostname=" + remoteHostname);
			sb.Append(", remoteAddress=" + remoteAddress);
			sb.Append(", remotePort=" + remotePort);
			sb.Append(", localPort=" + localPort);
			sb.Append(", accounts=" + accounts);
			sb.Append(", encrypt=" + encrypt);
			sb.Append(", decrypt=" + decrypt);
			return sb.ToString();
    }
    
	}
}
