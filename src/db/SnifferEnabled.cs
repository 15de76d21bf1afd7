/*
 * Pairs a feature configuration that defaults to disabled with a one-boolean stored record of type
 * 82. DBSniffEnabled caches its field after the first read, seeds its writer once before any
 * change and writes the whole record on commit. For a stored record, commit rewrites it in place
 * at its reader's position and skips the callback; only new records are created and reported.
 */
using System;
using System.Collections;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db{
	public class DBSniffConfigImpl : DBFeatureConfigImpl {
		
		/// <summary>
		/// Feature configuration stored under DBSniffEnabled's type code. Unlike the other features
		/// it defaults to disabled.
		/// </summary>
		public DBSniffConfigImpl() : base(DBSniffEnabled.TYPE) {}
		
		protected override bool getEnabledDefault() { return false; }
	}
	
	public class DBSniffEnabled : LogCapability, DBIFeatureEnabled, AppDBObject {
		private const int FIELDCOUNT = 1;

		public const byte TYPE = 82;
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		private bool enabled;
		private static string[] PROPERTY_NAMES = {"enabled"};

		private BitArray fieldsRead = new BitArray(FIELDCOUNT);
		
		public DBSniffEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback){
			this.reader = reader;
			this.writer = writer;
			this.id = id;
			this.commitCallback = commitCallback;
		}
		
    public int getID() { return id;}
    public byte getType() { return TYPE;}
    public byte getTypeCode() { return TYPE; }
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
		
		public DBSniffEnabled copy(DBSniffEnabled src){
			initWriter(src);
			return this;
		}
		
		private void initWriter() { initWriter(this);}
		
		/// <summary>
		/// With no reader, as for a new record, the writer is seeded with false; otherwise it is
		/// seeded with src's value.
		/// </summary>
		private void initWriter(DBSniffEnabled src) {
			if(initWriterDone) return;
			writer.setFieldCount(1);
			initWriterDone = true;
			if(src.reader==null){
				setEnabled(false);
				return;
			}
			setEnabled(src.getEnabled());
		}
		
		public AppDBObject discardChanges() {
			// Resets only the writer flag; the cached value and read bit stay, so a re-seed copies
			// the cached value.
			initWriterDone = false;
			return this;
		}
		
		public AppDBObject commit() {
			initWriter();
			writer.setTypeCode(getTypeCode());
			// A stored record is written at reader.getID(), the position where its header starts.
			// This branch returns early, so commitCallback runs only when a new record is created.
			if(this.reader!=null){writer.createAt(this.reader.getID());return this;}
			writer.create();
			if(commitCallback!=null) commitCallback.commitDone(this);
			return this;
		}
		
		public String[] getPropertyNames(){ return PROPERTY_NAMES; }
		public int getPropertyCount(){ return PROPERTY_NAMES.Length; }
		public AppDBObject set(String name, String value){
			// Unknown names log a warning and change nothing.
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
