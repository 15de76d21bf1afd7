using System;
using System.Text;
using System.Collections;

using dorsalin.log;
using dorsalin.util;
using dorsalin.db;
namespace dorsalin.db
{
    /// <summary>
    ///  Object mapping for the table 'email_notif'
    /// </summary>
    public class DBEmailNotif : LogCapability, AppDBObject
    {
        /// <summary>
        /// Seven fields with indexes 0 to 6 in PROPERTY_NAMES order; fieldsRead and the writer are
        /// both sized from this.
        /// </summary>
        private const int FIELDCOUNT = 7;
        /// <summary>
        /// Written into every commit through setTypeCode.
        /// </summary>
        public const byte TYPE = 54;

        private DBRObject reader;
        private DBWObject writer;
        private int id;
        private bool initWriterDone;
        private DBCommitCallback commitCallback;
        /// <summary>
        /// String fields are stored padded with spaces to a fixed width, and the getters strip that
        /// padding before returning.
        /// </summary>
        private String server;
        private String from;
        private String to;
        private String subject;
        private int freq;
        private String freqqual;
        private String rules;
        /// <summary>
        /// One bit per field: set once the field holds a value read from the reader or set by the
        /// caller, so a getter never goes back to the reader and never overwrites a pending change.
        /// </summary>
        private BitArray fieldsRead = new BitArray(FIELDCOUNT);

        public DBEmailNotif(DBRObject reader,
                            DBWObject writer,
                            int id,
                            DBCommitCallback commitCallback)
        {
            this.reader = reader;
            this.writer = writer;
            this.id = id;
            this.commitCallback = commitCallback;
        }

        /// <summary>
        ///  Return the ID associated with this object
        /// </summary>
        /// <returns>the ID</returns>
        public int getID() { return id; }
        /// <summary>
        ///  Return the type associated with this object
        /// </summary>
        /// <returns>the type code</returns>
        public byte getType() { return TYPE; }
        /// <summary>
        ///  Return the type associated with this object
        /// </summary>
        /// <returns>the type code</returns>
        public byte getTypeCode() { return TYPE; }
        /// <summary>
        ///  Get the value of the field 'server'
        /// </summary>
        /// <returns>the value of 'server'</returns>
        public String getServer() { 
            // The cached value keeps its padding; only the returned copy has the padding removed.
            if (fieldsRead.Get(0)) { return Helper.removePad(server, ' '); }
            fieldsRead.Set(0, true);
            // Read lazily on the first access, so a record that is never read makes no reader
            // call.
            server = reader.getString(0);
            return Helper.removePad(server, ' ');
        }
        /// <summary>
        ///  Set the value of the field 'server'
        /// </summary>
        /// <param name="server">the new value</param
        /// <returns>this</returns>
        public DBEmailNotif setServer(String server) {
            // initWriter runs first because it calls setServer itself; doing it after the
            // assignment would replace the new value.
            initWriter();
            // Pads with spaces to exactly 32 characters and cuts longer input, so "mail" becomes
            // "mail" plus 28 spaces and a 40-character name keeps only its first 32. The argument
            // must not be null, since its Length is read.
            server = (server + Helper.pad(' ', 32 - server.Length)).Substring(0, 32);
            this.server = server;
            writer.setString(0, server);
            fieldsRead.Set(0, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'from'
        /// </summary>
        /// <returns>the value of 'from'</returns>
        public String getFrom() { 
            // The cached value keeps its padding; only the returned copy has the padding removed.
            if (fieldsRead.Get(1)) { return Helper.removePad(from, ' '); }
            fieldsRead.Set(1, true);
            from = reader.getString(1);
            return Helper.removePad(from, ' ');
        }
        /// <summary>
        ///  Set the value of the field 'from'
        /// </summary>
        /// <param name="from">the new value</param
        /// <returns>this</returns>
        public DBEmailNotif setFrom(String from) {
            initWriter();
            // Same fixed width of 32 as server; longer addresses are cut.
            from = (from + Helper.pad(' ', 32 - from.Length)).Substring(0, 32);
            this.from = from;
            writer.setString(1, from);
            fieldsRead.Set(1, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'to'
        /// </summary>
        /// <returns>the value of 'to'</returns>
        public String getTo() { 
            if (fieldsRead.Get(2)) { return Helper.removePad(to, ' '); }
            fieldsRead.Set(2, true);
            to = reader.getString(2);
            return Helper.removePad(to, ' ');
        }
        /// <summary>
        ///  Set the value of the field 'to'
        /// </summary>
        /// <param name="to">the new value</param
        /// <returns>this</returns>
        public DBEmailNotif setTo(String to) {
            initWriter();
            // Fixed width of 64: a 70-character list keeps its first 64 characters.
            to = (to + Helper.pad(' ', 64 - to.Length)).Substring(0, 64);
            this.to = to;
            writer.setString(2, to);
            fieldsRead.Set(2, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'subject'
        /// </summary>
        /// <returns>the value of 'subject'</returns>
        public String getSubject() { 
            if (fieldsRead.Get(3)) { return Helper.removePad(subject, ' '); }
            fieldsRead.Set(3, true);
            subject = reader.getString(3);
            return Helper.removePad(subject, ' ');
        }
        /// <summary>
        ///  Set the value of the field 'subject'
        /// </summary>
        /// <param name="subject">the new value</param
        /// <returns>this</returns>
        public DBEmailNotif setSubject(String subject) {
            initWriter();
            // Fixed width of 64, padded or cut the same way.
            subject = (subject + Helper.pad(' ', 64 - subject.Length)).Substring(0, 64);
            this.subject = subject;
            writer.setString(3, subject);
            fieldsRead.Set(3, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'freq'
        /// </summary>
        /// <returns>the value of 'freq'</returns>
        public int getFreq() { 
            // Numeric fields are not padded and are returned as cached.
            if (fieldsRead.Get(4)) { return freq; }
            fieldsRead.Set(4, true);
            freq = reader.getInt(4);
            return freq;
        }
        /// <summary>
        ///  Set the value of the field 'freq'
        /// </summary>
        /// <param name="freq">the new value</param
        /// <returns>this</returns>
        public DBEmailNotif setFreq(int freq) {
            initWriter();
            this.freq = freq;
            writer.setInt(4, freq);
            fieldsRead.Set(4, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'freqqual'
        /// </summary>
        /// <returns>the value of 'freqqual'</returns>
        public String getFreqqual() { 
            if (fieldsRead.Get(5)) { return Helper.removePad(freqqual, ' '); }
            fieldsRead.Set(5, true);
            freqqual = reader.getString(5);
            return Helper.removePad(freqqual, ' ');
        }
        /// <summary>
        ///  Set the value of the field 'freqqual'
        /// </summary>
        /// <param name="freqqual">the new value</param
        /// <returns>this</returns>
        public DBEmailNotif setFreqqual(String freqqual) {
            initWriter();
            // Width of one character: "" becomes a single space, which the getter returns as
            // empty, and "hours" becomes "h".
            freqqual = (freqqual + Helper.pad(' ', 1 - freqqual.Length)).Substring(0, 1);
            this.freqqual = freqqual;
            writer.setString(5, freqqual);
            fieldsRead.Set(5, true);
            return this;
        }
        /// <summary>
        ///  Get the value of the field 'rules'
        /// </summary>
        /// <returns>the value of 'rules'</returns>
        public String getRules() { 
            if (fieldsRead.Get(6)) { return Helper.removePad(rules, ' '); }
            fieldsRead.Set(6, true);
            rules = reader.getString(6);
            return Helper.removePad(rules, ' ');
        }
        /// <summary>
        ///  Set the value of the field 'rules'
        /// </summary>
        /// <param name="rules">the new value</param
        /// <returns>this</returns>
        public DBEmailNotif setRules(String rules) {
            initWriter();
            // Fixed width of 4096, so longer rule text is cut without warning.
            rules = (rules + Helper.pad(' ', 4096 - rules.Length)).Substring(0, 4096);
            this.rules = rules;
            writer.setString(6, rules);
            fieldsRead.Set(6, true);
            return this;
        }
        /// <summary>
        ///  Read all properties of this for later use
        /// </summary>
        /// <returns>this</returns>
        public AppDBObject readAll() {
            // Fills every cached field so later getters and ToString need no reader.
            getServer();
            getFrom();
            getTo();
            getSubject();
            getFreq();
            getFreqqual();
            getRules();
            return this;
        }
        /// <summary>
        ///  Copy the values from <code>src</code>
        ///  to this
        /// </summary>
        /// <param name="src">object from where the values are to be copied</param>
        /// <returns>this</returns>
        public DBEmailNotif copy(DBEmailNotif src) {
            // Has an effect only before the first change; once this object has set a field,
            // copying from src does nothing until discardChanges.
            initWriter(src);
            return this;
        }
        /// <summary>
        ///  Initialize the writer to blank values
        /// </summary>
        private void initWriter() {
            initWriter(this);
        }
        /// <summary>
        ///  Initialize the writer with the values in <code>src</code>
        /// </summary>
        /// <param name="src">the source objects values</param>
        private void initWriter(DBEmailNotif src) {
            // Guards against recursion: the setters called below call initWriter again and return
            // here.
            if (initWriterDone) { return; }
            // The field count is set before the guard flag so the setters called below write into
            // a sized buffer.
            writer.setFieldCount(FIELDCOUNT);
            // The flag is set before the setters run; setting it later would let each setter
            // re-enter and fill the writer again.
            initWriterDone = true;
            // A new record starts with blank padded strings and a frequency of 0, so every writer
            // field has a value before commit.
            if (src.reader == null && (src == this || !src.initWriterDone)) {
                setServer("");
                setFrom("");
                setTo("");
                setSubject("");
                setFreq(0);
                setFreqqual("");
                setRules("");
                return;
            }
            // The source getters return the padding stripped, and the setters pad it again, so the
            // copied values keep their width.
            setServer(src.getServer());
            setFrom(src.getFrom());
            setTo(src.getTo());
            setSubject(src.getSubject());
            setFreq(src.getFreq());
            setFreqqual(src.getFreqqual());
            setRules(src.getRules());
        }
        public AppDBObject discardChanges() {
            // The flag and the read bits are reset, so cached fields are read again on the next
            // access.
            initWriterDone = false;
            if (reader != null) fieldsRead.SetAll(false);
            return this;
        }
        /// <summary>
        /// Commit the changes to DB.
        /// If this was an existing object, it will be updated,
        /// else will be created new.
        /// </summary>
        /// <returns>this</returns>
        public AppDBObject commit() {
            // A commit with no prior set still fills every writer field, either from the stored
            // row or from blank values.
            initWriter();
            writer.setTypeCode(getTypeCode());
            if (reader != null) {
                // Existing rows are rewritten at the reader's ID, and the commit callback is not
                // called on this path.
                writer.createAt(reader.getID());
                return this;
            }
            writer.create();
            if (commitCallback != null) {
                // Only a newly created record notifies the callback.
                commitCallback.commitDone(this);
            }
            return this;
        }
        /// <summary>
        /// Order must match the field indexes 0 to 6 used with the reader and writer.
        /// </summary>
        private static String[]  PROPERTY_NAMES = {"server","from","to","subject","freq","freqqual","rules"};
        /// <summary>
        ///  Return an array of accessible property names
        /// </summary>
        /// <returns>an array of accessible property names</returns>
        public String[] getPropertyNames() { return PROPERTY_NAMES; }
        /// <summary>
        ///  Return the number of accessible properties
        /// </summary>
        /// <returns>the number of accessible properties</returns>
        public int getPropertyCount() { return FIELDCOUNT; }
        /// <summary>
        ///  Set the specified property to the specified value
        /// </summary>
        /// <param name="name">the property to set</param>
        /// <param name="value">the value to set it to</param>
        /// <returns>this</returns>
        public AppDBObject set(String name, String value) {
            if ("server".Equals(name)) {
                setServer(TypeConv.toString(value)); return this;
            }
            if ("from".Equals(name)) {
                setFrom(TypeConv.toString(value)); return this;
            }
            if ("to".Equals(name)) {
                setTo(TypeConv.toString(value)); return this;
            }
            if ("subject".Equals(name)) {
                setSubject(TypeConv.toString(value)); return this;
            }
            if ("freq".Equals(name)) {
                // Numeric text is converted by TypeConv; the string fields are passed through it
                // unchanged in type.
                setFreq(TypeConv.toInt(value)); return this;
            }
            if ("freqqual".Equals(name)) {
                setFreqqual(TypeConv.toString(value)); return this;
            }
            if ("rules".Equals(name)) {
                setRules(TypeConv.toString(value)); return this;
            }
            // An unknown name is logged and ignored, so a misspelled property changes nothing and
            // raises no error.
            log().warn("Could not setProperty : " + name + "=" + value);
            return this;
        }
        /// <summary>
        ///  Get the value of the specified peoperty
        /// </summary>
        /// <param name="name">the name of the property</param>
        /// <returns>the value</returns>
        public String get(String name) {
            if ("server".Equals(name)) {
                return TypeConv.toString(getServer());
            }
            if ("from".Equals(name)) {
                return TypeConv.toString(getFrom());
            }
            if ("to".Equals(name)) {
                return TypeConv.toString(getTo());
            }
            if ("subject".Equals(name)) {
                return TypeConv.toString(getSubject());
            }
            if ("freq".Equals(name)) {
                return TypeConv.toString(getFreq());
            }
            if ("freqqual".Equals(name)) {
                return TypeConv.toString(getFreqqual());
            }
            if ("rules".Equals(name)) {
                return TypeConv.toString(getRules());
            }
            // Callers must handle null for an unknown name.
            log().warn("Could not getProperty : " + name); return null;
        }
        /// <summary>
        ///  String representation of this object.
        /// </summary>
        /// <returns>String repr. of this</returns>
        public override String ToString() {
            StringBuilder buff = new StringBuilder();
            buff.Append("id=0x" + Helper.toHexString(id));
            // Shows the cached values with their padding and without reading, so fields never read
            // or set show as empty.
            buff.Append( ", server=" + server);
            buff.Append( ", from=" + from);
            buff.Append( ", to=" + to);
            buff.Append( ", subject=" + subject);
            buff.Append(", freq=" + freq);
            buff.Append( ", freqqual=" + freqqual);
            buff.Append( ", rules=" + rules);
            return buff.ToString();
        }
        
    }
}
