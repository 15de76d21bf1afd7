/*
 * Holds one stored boolean record of type 71. The value is read lazily through a DBRObject, and
 * changes are staged in a DBWObject until commit. getEnabled loads the field from the reader on
 * its first call, caches it and marks its bit in fieldsRead. setEnabled first seeds the writer
 * through initWriter, then writes the new value and marks the bit so later reads skip the reader.
 * commit writes the type code, creates the record through the writer and then notifies the
 * callback. The string-keyed set and get route the name "enabled" to the typed accessors via
 * TypeConv.
 */
using System;
using System.Collections;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db{
	//SMTPProxyd_enabled
	//<META><CLASS name="SMTPProxyd_enabled"><PRIV name="FIELDCOUNT">1</PRIV><PRIV name="TYPE">71</PRIV><BOOLEAN name="ENABLED"><DEFAULT>False</DEFAULT></BOOLEAN></CLASS></META>
	
	public class DBProxyEnabled : LogCapability, DBIFeatureEnabled, AppDBObject {
		private const int FIELDCOUNT = 1;

		public const byte TYPE = 71;
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		private bool enabled;
		private static string[] PROPERTY_NAMES = {"enabled"};

		/// <summary>
		/// One bit per field index; a set bit means the cached field is current and the reader is
		/// not consulted.
		/// </summary>
		private BitArray fieldsRead = new BitArray(FIELDCOUNT);
		
		public DBProxyEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
			this.reader = reader;
			this.writer = writer;
			this.id = id;
			this.commitCallback = commitCallback;
		}
		
    public int getID() { return id;}
    public byte getType() { return 71;}
    public byte getTypeCode() { return 71; }
    public bool isEnabled() { return getEnabled();}
		public bool getEnabled() { if(fieldsRead.Get(0)) return enabled; fieldsRead.Set(0, true); enabled = reader.getBoolean(0); return enabled;}
		public DBIFeatureEnabled setEnabled(bool enabled) {
			initWriter();
			this.enabled=enabled;
			writer.setBoolean(0, enabled);
			fieldsRead.Set(0, true);
			return this;
		}
		
		public AppDBObject readAll() {
			getEnabled();
			return this;
		}
		
		public DBProxyEnabled copy(DBProxyEnabled src){
			initWriter(src);
			return this;
		}
		
		private void initWriter() { initWriter(this);}
		
		/// <summary>
		/// The flag is set before the setters run because each setter calls initWriter again; the
		/// early return at the top stops that recursion.
		/// </summary>
		private void initWriter(DBProxyEnabled src) {
			if(initWriterDone) return;
			writer.setFieldCount(1);
			initWriterDone = true;
			if(src.reader==null){
				setEnabled(false);
				return;
			}
			setEnabled(src.getEnabled());
		}
		
		/// <summary>
		/// Only the writer flag is reset; the cached value and its read bit are kept, so the next
		/// setter or commit re-seeds the writer from the cached value.
		/// </summary>
		public AppDBObject discardChanges() {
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
		public AppDBObject set(String name, String value){
			if("enabled".Equals(name)){ setEnabled(TypeConv.toBoolean(value)); return this; }
			log().warn("Could not setProperty : " + name + "="+value);
			return this;
		}
		public String get(String name){
			if("enabled".Equals(name)){ return TypeConv.toString(getEnabled()); }
			log().warn("Could not getProperty : " + name);
			return null;
		}
		
    public override String ToString() {
		  System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append("id=0x" + Helper.toHexString(id));
			sb.Append(", enabled=" + enabled);
			return sb.ToString();
    }
    
	}
}
