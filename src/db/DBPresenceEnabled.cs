/*
 * Wraps a one-field record holding an enabled flag, read lazily from a DBRObject and cached, with
 * writes buffered in a DBWObject. getEnabled loads the flag once. setEnabled first runs
 * initWriter, which sizes the writer and copies the stored flag (or false for a new record), then
 * writes the new value. commit rewrites an existing record at its reader's ID and otherwise
 * creates a new one, calling the callback only in that case.
 */
using System;
using System.Collections;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Resources;
using System.Text;

using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db {
public class DBPresenceEnabled : LogCapability, DBIFeatureEnabled , AppDBObject
{

    private static string[] PROPERTY_NAMES = new string[] { 
                "enabled"   };

    private const int FIELDCOUNT = 1;
    public const byte TYPE = 43;

    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone = false;
    private DBCommitCallback commitCallback;

    private bool enabled;    

    /// <summary>
    /// Single bit for field 0: set once the flag is loaded or assigned, after which getEnabled
    /// skips the reader.
    /// </summary>
    private System.Collections.BitArray fieldsRead = new System.Collections.BitArray(FIELDCOUNT);

    public DBPresenceEnabled(DBRObject reader,DBWObject writer,int id,
          DBCommitCallback commitCallback) {
        this.reader = reader;
        this.writer = writer;
        this.id = id;
        this.commitCallback = commitCallback;
    }

    public int getID() {
        return id;
    }

    public byte getType() {
        return TYPE;
    }

    public byte getTypeCode() {
        return TYPE;
    }

    public bool isEnabled() {
        return getEnabled();
    }

    public bool getEnabled() {
        if (fieldsRead.Get(0))
            return enabled;
        fieldsRead.Set(0,true);
        bool r = reader.getBoolean(0);
        enabled = r;
        return r;
    }

    /// <summary>
    /// Runs initWriter before writing so the writer is sized and the record copied first; returns
    /// the DBIFeatureEnabled interface for chaining.
    /// </summary>
    public DBIFeatureEnabled setEnabled(bool enabled) {
        initWriter();
        this.enabled = enabled;
        writer.setBoolean(0, enabled);
        fieldsRead.Set(0, true);
        return this;    
    }

    public AppDBObject readAll() {
        getEnabled();
        return this;
    }

    public DBPresenceEnabled copy(DBPresenceEnabled src) {
        initWriter(src);
        return this;
    }

    private void initWriter() {
        initWriter(this);
    }

    private void initWriter(DBPresenceEnabled src) {
        if (initWriterDone)
            return;
        writer.setFieldCount(FIELDCOUNT);
        // Set before setEnabled below, which calls initWriter again and would otherwise recurse.
        initWriterDone = true;
        // No reader means a new record, so the flag starts false and is cached.
        if (src.reader == null) {
            setEnabled( false );
            return;
        }
            setEnabled(src.getEnabled());
    }

    public AppDBObject discardChanges() {
        initWriterDone = false;
        return this;
    }

    public AppDBObject commit() {
        initWriter();
        writer.setTypeCode(getTypeCode());
        // A loaded record is rewritten at the reader's ID and the method returns without calling
        // the callback.
        if (reader != null) {
            writer.createAt(reader.getID());
            return this;
        }
        writer.create();
        if (commitCallback != null)
            commitCallback.commitDone(this);
        return this;
    }

    public string[] getPropertyNames()
    {
        return PROPERTY_NAMES;
    }

    public int getPropertyCount() {
        return FIELDCOUNT;
    }

    /// <summary>
    /// Only the exact name enabled is accepted; anything else, including null, logs a warning and
    /// is ignored.
    /// </summary>
    public AppDBObject set(string name , string value) {
        if ("enabled".Equals(name))
        {
            setEnabled( TypeConv.toBoolean(value) );
            return this;
        }
        log().warn("Could not setProperty : "+name+"="+value);
        return this;
    }

    public string get(string name) {
        if ("enabled".Equals(name))
            return TypeConv.toString( getEnabled());
        log().warn("Could not getProperty : "+name);
        return null;
    }

    public override string ToString() {
        StringBuilder s = new StringBuilder();
        s.Append("id=0x" + Helper.toHexString(id));
        s.Append(", enabled=" + enabled);
        return s.ToString();
    }
}
}
