/*
 * Holds one stored record of nine fields that reads lazily and buffers its writes. A field is
 * fetched from reader the first time it is asked for and then cached, and a bit per field in
 * fieldsRead marks which values are already in memory. The first setter seeds writer with a full
 * copy of the record through initWriter, so commit writes every field, not only the changed ones.
 * String fields are stored space-padded to fixed widths and returned with the pad removed. The
 * generic set/get and the comparator reach the same fields by their property names.
 */
using System;
using System.Collections;
using System.Text;

using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db
{
/// <summary>
/// With a null reader, commit creates a new entry; with a reader, commit writes at the reader's ID.
/// </summary>
public class DBPeriodicReportNotif : LogCapability, AppDBObject
{
	// Public Constants
	private const int FIELDCOUNT = 9;
	/// <summary>
	/// Equals FIELDCOUNT and the length of PROPERTY_NAMES, so all three must change together when a
	/// field is added.
	/// </summary>
	private const int PROPERTY_COUNT = 9;
	/// <summary>
	/// Written to writer as the type code on every commit.
	/// </summary>
	public const byte TYPE = 55;

	// Data Members
	private DBRObject					reader;
	/// <summary>
	/// Collects every field value, but storage is only written when commit calls create or
	/// createAt.
	/// </summary>
	private DBWObject					writer;
	private	int							id;
	/// <summary>
	/// Set before initWriter calls the setters, so each setter's own initWriter call returns at
	/// once instead of recursing.
	/// </summary>
	private bool						initWriterDone;
	
    private DBCommitCallback            commitCallback;

	/// <summary>
	/// String values are cached with their pad, and the getters strip it on every call.
	/// </summary>
	private string						server;
	private string						from;
	private string						to;
	private string						subject;
	private string						emailUserid;
	private string						emailPassword;
	private int							freq;
	private string						freqqual;
	private int							reportHour;

	/// <summary>
	/// Bit i set means field i is already in memory, from reader or from a setter, so the getter
	/// skips reader. Indexes 0 to 8 are the same as the reader and writer field indexes.
	/// </summary>
	private	BitArray					fieldsRead = new BitArray(FIELDCOUNT); 
	
	/// <summary>
	/// Reader may be null for an entry that has not been stored yet; a getter for a field that was
	/// never set then dereferences the null reader.
	/// </summary>
	public DBPeriodicReportNotif(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
	{
		this.reader = reader;
		this.writer = writer;
		this.id = id;
		this.commitCallback = commitCallback;
	}

	public int getID()
	{
		return this.id;
	}

	public byte getType()
	{ 
		return TYPE;
	}

	public byte getTypeCode()
	{ 
		return TYPE;
	}

	/// <summary>
	/// Reads field 0 only on the first call and serves the cache afterwards, removing the pad in
	/// both cases.
	/// </summary>
	public string getServer()
	{
		if( fieldsRead.Get(0) ) return Helper.removePad( server, ' ');
		
		fieldsRead.Set(0, true);
		server = reader.getString( 0);
		return Helper.removePad( server, ' ');
	}

	/// <summary>
	/// Runs initWriter first, so the rest of the record reaches writer before this field overwrites
	/// it. Example: "smtp1" gets 27 pad spaces to reach 32 characters, and Substring keeps the
	/// first 32. A null argument throws at server.Length.
	/// </summary>
	public DBPeriodicReportNotif setServer(string server) 
	{
		initWriter();
		server = server + Helper.pad( ' ', 32-server.Length);
		server = server.Substring( 0, 32);
		this.server = server;
		this.writer.setString( 0, server);
		fieldsRead.Set(0, true);
		return this;
	}

	public string getFrom()
	{
		if( fieldsRead.Get(1) ) return Helper.removePad( from, ' ');
		
		fieldsRead.Set(1, true);
		from = reader.getString( 1);
		return Helper.removePad( from, ' ');
	}

	public DBPeriodicReportNotif setFrom(string from) 
	{
		initWriter();
		from = from + Helper.pad( ' ', 32-from.Length);
		from = from.Substring( 0, 32);
		this.from = from;
		this.writer.setString( 1, from);
		fieldsRead.Set(1, true);
		return this;
	}

	public string getTo()
	{
		if( fieldsRead.Get(2) ) return Helper.removePad( to, ' ');
		
		fieldsRead.Set(2, true);
		to = reader.getString( 2);
		return Helper.removePad( to, ' ');
	}

	public DBPeriodicReportNotif setTo(string to) 
	{
		initWriter();
		to = to + Helper.pad( ' ', 32-to.Length);
		to = to.Substring( 0, 32);
		this.to = to;
		this.writer.setString( 2, to);
		fieldsRead.Set(2, true);
		return this;
	}

	public string getSubject()
	{
		if( fieldsRead.Get(3) ) return Helper.removePad( subject, ' ');
		
		fieldsRead.Set(3, true);
		subject = reader.getString( 3);
		return Helper.removePad( subject, ' ');
	}

	public DBPeriodicReportNotif setSubject(string subject) 
	{
		initWriter();
		// Subject is the one 64-character field; the others are 32 wide, except freqqual.
		subject = subject + Helper.pad( ' ', 64-subject.Length);
		subject = subject.Substring( 0, 64);
		this.subject = subject;
		this.writer.setString( 3, subject);
		fieldsRead.Set(3, true);
		return this;
	}

	public string getEmailUserid()
	{
		if( fieldsRead.Get(4) ) return Helper.removePad( emailUserid, ' ');
		
		fieldsRead.Set(4, true);
		emailUserid = reader.getString( 4);
		return Helper.removePad( emailUserid, ' ');
	}

	public DBPeriodicReportNotif setEmailUserid(string emailUserid) 
	{
		initWriter();
		emailUserid = emailUserid + Helper.pad( ' ', 32-emailUserid.Length);
		emailUserid = emailUserid.Substring( 0, 32);
		this.emailUserid = emailUserid;
		this.writer.setString( 4, emailUserid);
		fieldsRead.Set(4, true);
		return this;
	}

	public string getEmailPassword()
	{
		if( fieldsRead.Get(5) ) return Helper.removePad( emailPassword, ' ');
		
		fieldsRead.Set(5, true);
		emailPassword = reader.getString( 5);
		return Helper.removePad( emailPassword, ' ');
	}

	public DBPeriodicReportNotif setEmailPassword(string emailPassword) 
	{
		initWriter();
		emailPassword = emailPassword + Helper.pad( ' ', 32-emailPassword.Length);
		emailPassword = emailPassword.Substring( 0, 32);
		this.emailPassword = emailPassword;
		this.writer.setString( 5, emailPassword);
		fieldsRead.Set(5, true);
		return this;
	}

	/// <summary>
	/// Integer fields are cached and written unpadded.
	/// </summary>
	public int getFreq()
	{
		if( fieldsRead.Get(6) ) return freq;
		
		fieldsRead.Set(6, true);
		freq = reader.getInt( 6);
		return freq;
	}

	public DBPeriodicReportNotif setFreq(int freq) 
	{
		initWriter();
		this.freq = freq;
		this.writer.setInt( 6, freq);
		fieldsRead.Set(6, true);
		return this;
	}

	public string getFreqqual()
	{
		if( fieldsRead.Get(7) ) return Helper.removePad( freqqual, ' ');
		
		fieldsRead.Set(7, true);
		freqqual = reader.getString( 7);
		return Helper.removePad( freqqual, ' ');
	}

	public DBPeriodicReportNotif setFreqqual(string freqqual) 
	{
		initWriter();
		// Width is 1, so an empty string is stored as a single space and comes back empty through
		// removePad.
		freqqual = freqqual + Helper.pad( ' ', 1-freqqual.Length);
		freqqual = freqqual.Substring( 0, 1);
		this.freqqual = freqqual;
		this.writer.setString( 7, freqqual);
		fieldsRead.Set(7, true);
		return this;
	}

	public int getReportHour()
	{
		if( fieldsRead.Get(8) ) return reportHour;
		
		fieldsRead.Set(8, true);
		reportHour = reader.getInt( 8);
		return reportHour;
	}

	public DBPeriodicReportNotif setReportHour(int reportHour) 
	{
		initWriter();
		this.reportHour = reportHour;
		this.writer.setInt( 8, reportHour);
		fieldsRead.Set(8, true);
		return this;
	}


	/// <summary>
	/// Calls every getter so all nine fields end up cached. This needs a non-null reader unless
	/// each field was set first.
	/// </summary>
	public AppDBObject readAll()
	{
		getServer();
		getFrom();
		getTo();
		getSubject();
		getEmailUserid();
		getEmailPassword();
		getFreq();
		getFreqqual();
		getReportHour();
		return this;
	}


	/// <summary>
	/// Runs this object's setters with src's values, so both its cache and its writer take src's
	/// fields. It does nothing if the writer was already seeded.
	/// </summary>
	public DBPeriodicReportNotif copy(DBPeriodicReportNotif src)
	{
		initWriter(src);
		return this;
	}
	
	private void initWriter()
	{
		initWriter(this);
	}
	
	/// <summary>
	/// When src is this, fields already set are copied from the cache and the rest come from
	/// reader. With no reader on src, the fields get "" and 0 instead. Each setter call below also
	/// pads its value and marks its bit.
	/// </summary>
	private void initWriter(DBPeriodicReportNotif src)
	{
		if( initWriterDone)
			return;
		
		writer.setFieldCount(FIELDCOUNT);
		initWriterDone = true;
		if( src.reader == null)
		{
			setServer("");
			setFrom("");
			setTo("");
			setSubject("");
			setEmailUserid("");
			setEmailPassword("");
			setFreq(0);
			setFreqqual("");
			setReportHour(0);
			return;
		}
		setServer( src.getServer());
		setFrom( src.getFrom());
		setTo( src.getTo());
		setSubject( src.getSubject());
		setEmailUserid( src.getEmailUserid());
		setEmailPassword( src.getEmailPassword());
		setFreq( src.getFreq());
		setFreqqual( src.getFreqqual());
		setReportHour( src.getReportHour());
	}

	/// <summary>
	/// Only clears initWriterDone; cached values and bits stay. The next setter or commit re-seeds
	/// writer, from the cache and reader when reader exists, or with "" and 0 defaults when it is
	/// null.
	/// </summary>
	public AppDBObject discardChanges()
	{
		initWriterDone = false;
		return this;
	}

	/// <summary>
	/// An untouched new object is still seeded here, so it is written with defaults. A stored entry
	/// is rewritten at reader.getID() and returns before commitCallback runs, so only a newly
	/// created entry triggers commitDone.
	/// </summary>
	public AppDBObject commit()
	{
		initWriter();
		writer.setTypeCode( getTypeCode());
		if( reader != null)
		{
			writer.createAt( reader.getID());
			return this;
		}
		writer.create();
		// notify the callback
		if( commitCallback != null)
			commitCallback.commitDone( this);

		return this;
	}

	public string[] getPropertyNames()
	{
		return PROPERTY_NAMES;
	}

	public int getPropertyCount()
	{
		return PROPERTY_COUNT;
	}

	/// <summary>
	/// Matches the name case-sensitively and converts value with TypeConv, then calls the typed
	/// setter, so padding and seeding still apply. An unknown name is logged and ignored, and this
	/// is returned either way.
	/// </summary>
	public AppDBObject set(string name, string value)
	{
		if( "server".Equals(name))
		{
			setServer(TypeConv.toString(value));
			return this;
		}
		if( "from".Equals(name))
		{
			setFrom(TypeConv.toString(value));
			return this;
		}
		if( "to".Equals(name))
		{
			setTo(TypeConv.toString(value));
			return this;
		}
		if( "subject".Equals(name))
		{
			setSubject(TypeConv.toString(value));
			return this;
		}
		if( "emailUserid".Equals(name))
		{
			setEmailUserid(TypeConv.toString(value));
			return this;
		}
		if( "emailPassword".Equals(name))
		{
			setEmailPassword(TypeConv.toString(value));
			return this;
		}
		if( "freq".Equals(name))
		{
			setFreq(TypeConv.toInt(value));
			return this;
		}
		if( "freqqual".Equals(name))
		{
			setFreqqual(TypeConv.toString(value));
			return this;
		}
		if( "reportHour".Equals(name))
		{
			setReportHour(TypeConv.toInt(value));
			return this;
		}
		log().warn( "Could not setProperty : " + name + "=" + value);
		return this;
	}
	
	/// <summary>
	/// Returns the unpadded value as a string; an unknown name logs a warning and returns null.
	/// </summary>
	public string get(string name)
	{
		if( "server".Equals(name))
			return TypeConv.toString(getServer());
		if( "from".Equals(name))
			return TypeConv.toString(getFrom());
		if( "to".Equals(name))
			return TypeConv.toString(getTo());
		if( "subject".Equals(name))
			return TypeConv.toString(getSubject());
		if( "emailUserid".Equals(name))
			return TypeConv.toString(getEmailUserid());
		if( "emailPassword".Equals(name))
			return TypeConv.toString(getEmailPassword());
		if( "freq".Equals(name))
			return TypeConv.toString(getFreq());
		if( "freqqual".Equals(name))
			return TypeConv.toString(getFreqqual());
		if( "reportHour".Equals(name))
			return TypeConv.toString(getReportHour());
		log().warn( "Could not getProperty : " + name);
		return null;
	}

	/// <summary>
	/// Uses the fields directly rather than the getters, so reader is never touched. Unread strings
	/// print empty, unread ints print 0, and set strings keep their pad.
	/// </summary>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append( "id=0x" + Helper.toHexString( id));
		sb.Append( ", server=" + server);
		sb.Append( ", from=" + from);
		sb.Append( ", to=" + to);
		sb.Append( ", subject=" + subject);
		sb.Append( ", emailUserid=" + emailUserid);
		sb.Append( ", emailPassword=" + emailPassword);
		sb.Append( ", freq=" + freq);
		sb.Append( ", freqqual=" + freqqual);
		sb.Append( ", reportHour=" + reportHour);
		return sb.ToString();
	}

	// Data members
	static string[] PROPERTY_NAMES = {
	"server",
	"from",
	"to",
	"subject",
	"emailUserid",
	"emailPassword",
	"freq",
	"freqqual",
	"reportHour",
	};

}
}
