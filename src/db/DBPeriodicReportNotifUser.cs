/*
 * Holds one stored record of type 42 with three string fields, protocol, userid and emailTo. It
 * uses the same lazy-read, buffered-write scheme as the other records: getters load a field from
 * reader once and cache it, with fieldsRead marking what is in memory. Unlike the report record,
 * these strings are stored as given, with no padding or width limit. The first setter seeds writer
 * with all three values through initWriter, and commit always creates a new entry and then
 * notifies the callback.
 */
using System;
using System.Collections;
using System.Text;

using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db
{
public class DBPeriodicReportNotifUser : LogCapability, AppDBObject
{
	// Public Constants
	private const int FIELDCOUNT = 3;
	private const int PROPERTY_COUNT = 3;
	public const byte TYPE = 42;

	// Data Members
	private DBRObject					reader;
	private DBWObject					writer;
	private	int							id;
	private bool						initWriterDone;
	
    private DBCommitCallback            commitCallback;

	private string						protocol;
	private string						userid;
	private string						emailTo;

	/// <summary>
	/// Bit i set means field i is cached, so the getter does not read it again.
	/// </summary>
	private	BitArray					fieldsRead = new BitArray(FIELDCOUNT); 
	
	/// <summary>
	/// Reader may be null for an entry not yet stored; a getter for an unset field then
	/// dereferences the null reader.
	/// </summary>
	public DBPeriodicReportNotifUser(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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

	public string getProtocol()
	{
		if( fieldsRead.Get(0) ) return protocol;
		
		fieldsRead.Set(0, true);
		protocol = reader.getString( 0);
		return protocol;
	}

	/// <summary>
	/// Seeds writer with the whole record before overwriting field 0 with the value as given.
	/// </summary>
	public DBPeriodicReportNotifUser setProtocol(string protocol) 
	{
		initWriter();
		this.protocol = protocol;
		this.writer.setString( 0, protocol);
		fieldsRead.Set(0, true);
		return this;
	}

	public string getUserid()
	{
		if( fieldsRead.Get(1) ) return userid;
		
		fieldsRead.Set(1, true);
		userid = reader.getString( 1);
		return userid;
	}

	public DBPeriodicReportNotifUser setUserid(string userid) 
	{
		initWriter();
		this.userid = userid;
		this.writer.setString( 1, userid);
		fieldsRead.Set(1, true);
		return this;
	}

	public string getEmailTo()
	{
		if( fieldsRead.Get(2) ) return emailTo;
		
		fieldsRead.Set(2, true);
		emailTo = reader.getString( 2);
		return emailTo;
	}

	public DBPeriodicReportNotifUser setEmailTo(string emailTo) 
	{
		initWriter();
		this.emailTo = emailTo;
		this.writer.setString( 2, emailTo);
		fieldsRead.Set(2, true);
		return this;
	}


	public AppDBObject readAll()
	{
		getProtocol();
		getUserid();
		getEmailTo();
		return this;
	}


	public DBPeriodicReportNotifUser copy(DBPeriodicReportNotifUser src)
	{
		initWriter(src);
		return this;
	}
	
	private void initWriter()
	{
		initWriter(this);
	}
	
	/// <summary>
	/// Marks done before calling the setters so they do not re-enter. It fills "" defaults when src
	/// has no reader; otherwise it copies src's values, reading any that are uncached.
	/// </summary>
	private void initWriter(DBPeriodicReportNotifUser src)
	{
		if( initWriterDone)
			return;
		
		writer.setFieldCount(FIELDCOUNT);
		initWriterDone = true;
		if( src.reader == null)
		{
			setProtocol("");
			setUserid("");
			setEmailTo("");
			return;
		}
		setProtocol( src.getProtocol());
		setUserid( src.getUserid());
		setEmailTo( src.getEmailTo());
	}

	/// <summary>
	/// Keeps the cached values; the next setter or commit re-seeds writer from them, or with ""
	/// defaults when reader is null.
	/// </summary>
	public AppDBObject discardChanges()
	{
		initWriterDone = false;
		return this;
	}

	/// <summary>
	/// Calls create() even when reader is set, unlike DBPeriodicReportNotif, and then notifies
	/// commitCallback when one was given.
	/// </summary>
	public AppDBObject commit()
	{
		initWriter();
		writer.setTypeCode( getTypeCode());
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
	/// Dispatches on the exact property name; an unknown name is logged and ignored.
	/// </summary>
	public AppDBObject set(string name, string value)
	{
		if( "protocol".Equals(name))
		{
			setProtocol(TypeConv.toString(value));
			return this;
		}
		if( "userid".Equals(name))
		{
			setUserid(TypeConv.toString(value));
			return this;
		}
		if( "emailTo".Equals(name))
		{
			setEmailTo(TypeConv.toString(value));
			return this;
		}
		log().warn( "Could not setProperty : " + name + "=" + value);
		return this;
	}
	
	public string get(string name)
	{
		if( "protocol".Equals(name))
			return TypeConv.toString(getProtocol());
		if( "userid".Equals(name))
			return TypeConv.toString(getUserid());
		if( "emailTo".Equals(name))
			return TypeConv.toString(getEmailTo());
		log().warn( "Could not getProperty : " + name);
		return null;
	}

	/// <summary>
	/// Prints the cached fields without reading, so unread values appear empty.
	/// </summary>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append( "id=0x" + Helper.toHexString( id));
		sb.Append( ", protocol=" + protocol);
		sb.Append( ", userid=" + userid);
		sb.Append( ", emailTo=" + emailTo);
		return sb.ToString();
	}

	// Data members
	static string[] PROPERTY_NAMES = {
	"protocol",
	"userid",
	"emailTo",
	};

}
}
