/*
 * Wraps a one-field record holding an enabled flag, read lazily from a DBRObject and written
 * through a DBWObject. getEnabled caches the flag after the first read. setEnabled runs initWriter
 * first, which sizes the writer and copies the stored flag (or false for a new record) before
 * writing. commit always calls create and then the callback, whether or not the object came from a
 * reader.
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
public class DBProxydPortsWhiteListEnabled : LogCapability, DBIFeatureEnabled , AppDBObject
{

    private static string[] PROPERTY_NAMES = new string[] { 
                "enabled"   };

    private const int FIELDCOUNT = 1;
    /// <summary>
    /// Type code stamped by commit; DBProxydPortsWhiteListConfigImpl passes the same value to its
    /// base.
    /// </summary>
    public const byte TYPE = 76;

    private DBRObject reader;
    private DBWObject writer;
    private int id;
    private bool initWriterDone = false;
    private DBCommitCallback commitCallback;

    private bool enabled;    

    /// <summary>
    /// Bit 0 marks the flag as cached, after which getEnabled no longer reads.
    /// </summary>
    private System.Collections.BitArray fieldsRead = new System.Collections.BitArray(FIELDCOUNT);

    public DBProxydPortsWhiteListEnabled(DBRObject reader,DBWObject writer,int id,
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
    /// initWriter runs before the write so the writer is sized and holds the record; the cache is
    /// updated so getEnabled returns the new value.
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

    /// <summary>
    /// Only copies when this writer is not yet initialized; otherwise nothing happens.
    /// </summary>
    public DBProxydPortsWhiteListEnabled copy(DBProxydPortsWhiteListEnabled src) {
        initWriter(src);
        return this;
    }

    private void initWriter() {
        initWriter(this);
    }

    private void initWriter(DBProxydPortsWhiteListEnabled src) {
        if (initWriterDone)
            return;
        writer.setFieldCount(FIELDCOUNT);
        // Set before setEnabled below, which re-enters initWriter and would otherwise recurse.
        initWriterDone = true;
        if (src.reader == null) {
            setEnabled( false );
            return;
        }
            setEnabled(src.getEnabled());
    }

    /// <summary>
    /// Clears the flag so the next setter or commit copies the record afresh.
    /// </summary>
    public AppDBObject discardChanges() {
        initWriterDone = false;
        return this;
    }

    /// <summary>
    /// A commit with no prior setter still writes the full record through initWriter.
    /// </summary>
    public AppDBObject commit() {
        initWriter();
        writer.setTypeCode(getTypeCode());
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

    public AppDBObject set(string name , string value) {
        if ("enabled".Equals(name))
        {
            setEnabled( TypeConv.toBoolean(value) );
            return this;
        }
        log().warn("Could not setProperty : "+name+"="+value);
        return this;
    }

    /// <summary>
    /// Unknown or null names log a warning and return null.
    /// </summary>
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
