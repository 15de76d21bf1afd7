/*
 * Wraps one stored record of seven fields (remote host name and address, remote and local port, an
 * accounts string and two flags). Reads come lazily from a DBRObject and are cached, and writes
 * are buffered in a DBWObject. Each getter loads its field from the reader once and records that
 * in a bit of fieldsRead. Each setter first runs initWriter, which fills the writer with every
 * current field, and then overwrites its one field. commit stamps the type code, has the writer
 * create the record and notifies the callback, while set and get reach the same fields by name,
 * converting through TypeConv.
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
public class DBPOP3ProxyServer : LogCapability, DBIProxyServer , AppDBObject
{

    /// <summary>
    /// Property names in field-index order: position n here matches index n used by the getters and
    /// setters with the reader and writer.
    /// </summary>
    private static string[] PROPERTY_NAMES = new string[] { 
                "remoteHostname" , 
                "remoteAddress" , 
                "remotePort" , 
                "localPort" , 
                "accounts" , 
                "encrypt" , 
                "decrypt"   };

    /// <summary>
    /// Must equal the number of names above; it also sizes fieldsRead and is the field count given
    /// to the writer.
    /// </summary>
    private const int FIELDCOUNT = 7;
    /// <summary>
    /// Type code stamped on the record in commit and returned by both getType and getTypeCode.
    /// </summary>
    public const byte TYPE = 49;

    private DBRObject reader;
    private DBWObject writer;
    private int id;
    /// <summary>
    /// Becomes true once the writer has been sized and filled, so that copy happens only once per
    /// edit.
    /// </summary>
    private bool initWriterDone = false;
    private DBCommitCallback commitCallback;

    private string remoteHostname;
    private string remoteAddress;
    private int remotePort;
    private int localPort;
    private string accounts;
    private bool encrypt;    
    private bool decrypt;    

    /// <summary>
    /// One bit per field index, set once a field is loaded from the reader or assigned by a setter;
    /// after that the getter returns the cached value without touching the reader.
    /// </summary>
    private System.Collections.BitArray fieldsRead = new System.Collections.BitArray(FIELDCOUNT);

    public DBPOP3ProxyServer(DBRObject reader,DBWObject writer,int id,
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

    /// <summary>
    /// Lazy read: the first call fetches index 0 from the reader and caches it, and later calls
    /// return the cache. The other getters follow the same pattern with their own index.
    /// </summary>
    public string getRemoteHostname() {
        if (fieldsRead.Get(0))
            return remoteHostname;
        fieldsRead.Set(0,true);
        string r = reader.getString(0);
        remoteHostname = r;
        return r;
    }

    /// <summary>
    /// initWriter runs first so the writer already holds every other field. For example,
    /// setRemoteHostname("x") on a loaded object copies all seven stored values into the writer,
    /// then index 0 becomes "x". The value is cached too, so getters see it before commit.
    /// </summary>
    public DBIProxyServer setRemoteHostname(string remoteHostname) {
        initWriter();
        this.remoteHostname = remoteHostname;
        writer.setString(0, remoteHostname);
        fieldsRead.Set(0, true);
        return this;    
    }

    public string getRemoteAddress() {
        if (fieldsRead.Get(1))
            return remoteAddress;
        fieldsRead.Set(1,true);
        string r = reader.getString(1);
        remoteAddress = r;
        return r;
    }

    public DBIProxyServer setRemoteAddress(string remoteAddress) {
        initWriter();
        this.remoteAddress = remoteAddress;
        writer.setString(1, remoteAddress);
        fieldsRead.Set(1, true);
        return this;    
    }

    public int getRemotePort() {
        if (fieldsRead.Get(2))
            return remotePort;
        fieldsRead.Set(2,true);
        int r = reader.getInt(2);
        remotePort = r;
        return r;
    }

    public DBIProxyServer setRemotePort(int remotePort) {
        initWriter();
        this.remotePort = remotePort;
        writer.setInt(2, remotePort);
        fieldsRead.Set(2, true);
        return this;    
    }

    public int getLocalPort() {
        if (fieldsRead.Get(3))
            return localPort;
        fieldsRead.Set(3,true);
        int r = reader.getInt(3);
        localPort = r;
        return r;
    }

    public DBIProxyServer setLocalPort(int localPort) {
        initWriter();
        this.localPort = localPort;
        writer.setInt(3, localPort);
        fieldsRead.Set(3, true);
        return this;    
    }

    public string getAccounts() {
        if (fieldsRead.Get(4))
            return accounts;
        fieldsRead.Set(4,true);
        string r = reader.getString(4);
        accounts = r;
        return r;
    }

    public DBIProxyServer setAccounts(string accounts) {
        initWriter();
        this.accounts = accounts;
        writer.setString(4, accounts);
        fieldsRead.Set(4, true);
        return this;    
    }

    /// <summary>
    /// Same value as getEncrypt; isDecrypt mirrors this for the decrypt flag.
    /// </summary>
    public bool isEncrypt() {
        return getEncrypt();
    }

    public bool getEncrypt() {
        if (fieldsRead.Get(5))
            return encrypt;
        fieldsRead.Set(5,true);
        bool r = reader.getBoolean(5);
        encrypt = r;
        return r;
    }

    public DBIProxyServer setEncrypt(bool encrypt) {
        initWriter();
        this.encrypt = encrypt;
        writer.setBoolean(5, encrypt);
        fieldsRead.Set(5, true);
        return this;    
    }

    public bool isDecrypt() {
        return getDecrypt();
    }

    public bool getDecrypt() {
        if (fieldsRead.Get(6))
            return decrypt;
        fieldsRead.Set(6,true);
        bool r = reader.getBoolean(6);
        decrypt = r;
        return r;
    }

    public DBIProxyServer setDecrypt(bool decrypt) {
        initWriter();
        this.decrypt = decrypt;
        writer.setBoolean(6, decrypt);
        fieldsRead.Set(6, true);
        return this;    
    }

    /// <summary>
    /// Calls each getter so all seven fields are cached; afterwards no getter touches the reader
    /// and ToString shows the real values.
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

    /// <summary>
    /// Fills this object's writer from src's fields instead of its own. It has no effect if an
    /// earlier setter or copy already initialized this writer.
    /// </summary>
    public DBPOP3ProxyServer copy(DBPOP3ProxyServer src) {
        initWriter(src);
        return this;
    }

    /// <summary>
    /// Uses this object as the source, so an edit starts from its own stored values.
    /// </summary>
    private void initWriter() {
        initWriter(this);
    }

    private void initWriter(DBPOP3ProxyServer src) {
        // Returning early keeps later setters from re-copying and overwriting fields already set
        // in the same edit.
        if (initWriterDone)
            return;
        writer.setFieldCount(FIELDCOUNT);
        // Set before the setters below run, because each of them calls initWriter again; without
        // it the calls would recurse without end.
        initWriterDone = true;
        // No reader means a new record, so every field gets an empty or zero default. This also
        // fills the cache, so later getters never reach the null reader.
        if (src.reader == null) {
            setRemoteHostname("");
            setRemoteAddress("");
            setRemotePort( 0 );
            setLocalPort( 0 );
            setAccounts("");
            setEncrypt( false );
            setDecrypt( false );
            return;
        }
            // Copies each field through src's getters, which read lazily from src's reader or
            // return src's cached values.
            setRemoteHostname(src.getRemoteHostname());
            setRemoteAddress(src.getRemoteAddress());
            setRemotePort(src.getRemotePort());
            setLocalPort(src.getLocalPort());
            setAccounts(src.getAccounts());
            setEncrypt(src.getEncrypt());
            setDecrypt(src.getDecrypt());
    }

    /// <summary>
    /// Only clears the flag, so the next setter or commit re-sizes the writer and copies the fields
    /// again from this object's cache and reader.
    /// </summary>
    public AppDBObject discardChanges() {
        initWriterDone = false;
        return this;
    }

    /// <summary>
    /// initWriter makes a commit with no prior setter still write a full copy of the record. The
    /// type code is stamped, create is called whether or not a reader exists, and the callback,
    /// when present, receives this object.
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

    /// <summary>
    /// Names match exactly and case-sensitively; a null or unknown name only logs a warning and
    /// leaves the object unchanged. The value is converted with TypeConv to the field's type before
    /// the typed setter runs.
    /// </summary>
    public AppDBObject set(string name , string value) {
        if ("remoteHostname".Equals(name))
        {
            setRemoteHostname( TypeConv.toString(value) );
            return this;
        }
        if ("remoteAddress".Equals(name))
        {
            setRemoteAddress( TypeConv.toString(value) );
            return this;
        }
        if ("remotePort".Equals(name))
        {
            setRemotePort( TypeConv.toInt(value) );
            return this;
        }
        if ("localPort".Equals(name))
        {
            setLocalPort( TypeConv.toInt(value) );
            return this;
        }
        if ("accounts".Equals(name))
        {
            setAccounts( TypeConv.toString(value) );
            return this;
        }
        if ("encrypt".Equals(name))
        {
            setEncrypt( TypeConv.toBoolean(value) );
            return this;
        }
        if ("decrypt".Equals(name))
        {
            setDecrypt( TypeConv.toBoolean(value) );
            return this;
        }
        log().warn("Could not setProperty : "+name+"="+value);
        return this;
    }

    /// <summary>
    /// Returns the field as a string via TypeConv, loading it lazily; an unknown or null name
    /// yields null after a warning.
    /// </summary>
    public string get(string name) {
        if ("remoteHostname".Equals(name))
            return TypeConv.toString( getRemoteHostname());
        if ("remoteAddress".Equals(name))
            return TypeConv.toString( getRemoteAddress());
        if ("remotePort".Equals(name))
            return TypeConv.toString( getRemotePort());
        if ("localPort".Equals(name))
            return TypeConv.toString( getLocalPort());
        if ("accounts".Equals(name))
            return TypeConv.toString( getAccounts());
        if ("encrypt".Equals(name))
            return TypeConv.toString( getEncrypt());
        if ("decrypt".Equals(name))
            return TypeConv.toString( getDecrypt());
        log().warn("Could not getProperty : "+name);
        return null;
    }

    /// <summary>
    /// Reads the backing fields directly, not the getters, so a field never loaded or set shows
    /// null, 0 or false; the id is printed in hex.
    /// </summary>
    public override string ToString() {
        StringBuilder s = new StringBuilder();
        s.Append("id=0x" + Helper.toHexString(id));
        s.Append(", remoteHostname=" + remoteHostname);
        s.Append(", remoteAddress=" + remoteAddress);
        s.Append(", remotePort=" + remotePort);
        s.Append(", localPort=" + localPort);
        s.Append(", accounts=" + accounts);
        s.Append(", encrypt=" + encrypt);
        s.Append(", decrypt=" + decrypt);
        return s.ToString();
    }
}
}
