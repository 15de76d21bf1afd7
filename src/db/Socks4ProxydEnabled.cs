/*
 * Pairs a feature configuration for type code 75, whose enabled default is true, with a
 * three-field stored record of type 72: an enabled flag, a server string and a port. DBSocks4Proxy
 * reads each field lazily from its DBRObject and caches it by index in fieldsRead. It stages
 * changes in its DBWObject after seeding it once with all three values. commit always creates a
 * record through the writer and then notifies the callback. The named set and get route the
 * PROPERTY_NAMES entries to the typed accessors.
 */
using System;
using System.Collections;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db{
	public class DBSocks4ProxydConfigImpl : DBFeatureConfigImpl {
		
		public DBSocks4ProxydConfigImpl() : base((byte)75) {}
		
		protected override bool getEnabledDefault() { return true; }
	}
	
	//Socks4ProxyServer
	//<META><CLASS name="Socks4ProxyServer"><PRIV name="FIELDCOUNT">3</PRIV><PRIV name="TYPE">72</PRIV><BOOLEAN name="ENABLED"><DEFAULT>False</DEFAULT></BOOLEAN><STRING name="SERVER"><DEFAULT/></STRING><INT name="PORT"><DEFAULT>0</DEFAULT></INT></CLASS></META>
	
	public class DBSocks4Proxy : LogCapability, AppDBObject {
		private const int FIELDCOUNT = 3;

		public const byte TYPE = 72;
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		private bool enabled;
		private string server;
		private int port;
		/// <summary>
		/// Names are in field-index order: enabled is 0, server 1 and port 2.
		/// </summary>
		private static string[] PROPERTY_NAMES = {"enabled", "server", "port"};

		private BitArray fieldsRead = new BitArray(FIELDCOUNT);
		
		public DBSocks4Proxy(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
			this.reader = reader;
			this.writer = writer;
			this.id = id;
			this.commitCallback = commitCallback;
		}
		
    public int getID() { return id;}
    public byte getType() { return 72;}
    public byte getTypeCode() { return 72; }
    public bool isEnabled() { return getEnabled();}
		public bool getEnabled() { if(fieldsRead.Get(0)) return enabled; fieldsRead.Set(0, true); enabled = reader.getBoolean(0); return enabled;}
		/// <summary>
		/// Returns DBSocks4Proxy rather than an interface, so setter calls can be chained on this
		/// type.
		/// </summary>
		public DBSocks4Proxy setEnabled(bool enabled) {
			initWriter();
			this.enabled=enabled;
			writer.setBoolean(0, enabled);
			fieldsRead.Set(0, true);
			return this;
		}
		public String getServer() { if(fieldsRead.Get(1)) return server; fieldsRead.Set(1, true); server = reader.getString(1); return server;}
		public DBSocks4Proxy setServer(String server) {
			initWriter();
			this.server=server;
			writer.setString(1, server);
			fieldsRead.Set(1, true);
			return this;
		}
		/// <summary>
		/// The first call reads field 2 through reader.getInt and caches it; later calls return the
		/// cached port.
		/// </summary>
		public int getPort() { if(fieldsRead.Get(2)) return port; fieldsRead.Set(2, true); port = reader.getInt(2); return port;}
		public DBSocks4Proxy setPort(int port) {
			initWriter();
			this.port=port;
			writer.setInt(2, port);
			fieldsRead.Set(2, true);
			return this;
		}
		
		public AppDBObject readAll() {
			getEnabled();
			getServer();
			getPort();
			return this;
		}
		
		/// <summary>
		/// Seeds this object's writer from src's values unless the writer was already seeded. A src
		/// with no reader gives false, an empty server and port 0.
		/// </summary>
		public DBSocks4Proxy copy(DBSocks4Proxy src){
			initWriter(src);
			return this;
		}
		
		private void initWriter() { initWriter(this);}
		
		private void initWriter(DBSocks4Proxy src) {
			if(initWriterDone) return;
			writer.setFieldCount(3);
			// Set before the setters run, since each setter calls initWriter again and must return
			// at once.
			initWriterDone = true;
			if(src.reader==null){
				setEnabled(false);
				setServer("");
				setPort(0);
				return;
			}
			setEnabled(src.getEnabled());
			setServer(src.getServer());
			setPort(src.getPort());
		}
		
		public AppDBObject discardChanges() {
			// Only the writer flag is reset; cached values and read bits stay, so the next re-seed
			// copies the cached values.
			initWriterDone = false;
			return this;
		}
		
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
		/// Unknown names log a warning and leave the object unchanged.
		/// </summary>
		public AppDBObject set(String name, String value){
			if("enabled".Equals(name)){ setEnabled(TypeConv.toBoolean(value)); return this; }
			if("server".Equals(name)){ setServer(TypeConv.toString(value)); return this; }
			if("port".Equals(name)){ setPort(TypeConv.toInt(value)); return this; }
			log().warn("Could not setProperty : " + name + "="+value);
			return this;
		}
		public String get(String name){
			if("enabled".Equals(name)){ return TypeConv.toString(getEnabled()); }
			if("server".Equals(name)){ return TypeConv.toString(getServer()); }
			if("port".Equals(name)){ return TypeConv.toString(getPort()); }
			log().warn("Could not getProperty : " + name);
			return null;
		}
		
    public override String ToString() {
		  System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append("id=0x" + Helper.toHexString(id));
			sb.Append(", enabled=" + enabled);
			sb.Append(", server=" + server);
			sb.Append(", port=" + port);
			return sb.ToString();
    }
    
	}
}
