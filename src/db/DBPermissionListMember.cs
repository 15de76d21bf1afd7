/*
 * Holds a stored permission-list entry of type 32 with protocol, userid and an enabled flag,
 * exposed through DBIFeatureMember. Each field is read from reader on first access and then
 * cached, with fieldsRead tracking which are in memory. The first setter seeds writer with all
 * three values through initWriter, using "" and false when there is no reader. Commit always
 * creates a new entry and then notifies the callback, even for an entry loaded through a reader.
 */
using System;
using System.Collections;
using System.Text;

using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db
{
public class DBPermissionListMember : LogCapability, DBIFeatureMember, AppDBObject
{
	// Public Constants
	private const int FIELDCOUNT = 3;
	private const int PROPERTY_COUNT = 3;
	public const byte TYPE = 32;

	// Data Members
	private DBRObject					reader;
	private DBWObject					writer;
	private	int							id;
	private bool						initWriterDone;
	
    private DBCommitCallback            commitCallback;

	private string						protocol;
	private string						userid;
	private bool						enabled;

	/// <summary>
	/// Bits 0 to 2 follow the field order protocol, userid, enabled.
	/// </summary>
	private	BitArray					fieldsRead = new BitArray(FIELDCOUNT); 
	
	/// <summary>
	/// Reader may be null for a new entry; any getter for an unset field then dereferences the null
	/// reader.
	/// </summary>
	public DBPermissionListMember(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
	/// Seeds writer before overwriting field 0, and returns the interface type for chaining.
	/// </summary>
	public DBIFeatureMember setProtocol(string protocol) 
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

	public DBIFeatureMember setUserid(string userid) 
	{
		initWriter();
		this.userid = userid;
		this.writer.setString( 1, userid);
		fieldsRead.Set(1, true);
		return this;
	}

	/// <summary>
	/// Same value as getEnabled, exposed under the interface's name.
	/// </summary>
	public bool isEnabled()
	{
		return getEnabled();
	}

	public bool getEnabled()
	{
		if( fieldsRead.Get(2) ) return enabled;
		
		fieldsRead.Set(2, true);
		enabled = reader.getBoolean( 2);
		return enabled;
	}

	public DBIFeatureMember setEnabled(bool enabled) 
	{
		initWriter();
		this.enabled = enabled;
		this.writer.setBoolean( 2, enabled);
		fieldsRead.Set(2, true);
		return this;
	}


	public AppDBObject readAll()
	{
		getProtocol();
		getUserid();
		getEnabled();
		return this;
	}


	/// <summary>
	/// Copies src's three values into this object's cache and writer, and does nothing if the
	/// writer was already seeded.
	/// </summary>
	public DBPermissionListMember copy(DBPermissionListMember src)
	{
		initWriter(src);
		return this;
	}
	
	private void initWriter()
	{
		initWriter(this);
	}
	
	/// <summary>
	/// Sets the done flag before the setters run so that they return from their own initWriter call
	/// at once.
	/// </summary>
	private void initWriter(DBPermissionListMember src)
	{
		if( initWriterDone)
			return;
		
		writer.setFieldCount(FIELDCOUNT);
		initWriterDone = true;
		if( src.reader == null)
		{
			setProtocol("");
			setUserid("");
			setEnabled(false);
			return;
		}
		setProtocol( src.getProtocol());
		setUserid( src.getUserid());
		setEnabled( src.getEnabled());
	}

	/// <summary>
	/// Cached values survive; the next setter or commit re-seeds writer from them, or with defaults
	/// when reader is null.
	/// </summary>
	public AppDBObject discardChanges()
	{
		initWriterDone = false;
		return this;
	}

	/// <summary>
	/// Calls create() whether or not a reader exists, and then notifies commitCallback when one was
	/// given.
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
	/// Converts value with TypeConv to the setter's type; an unknown name is logged and ignored.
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
		if( "enabled".Equals(name))
		{
			setEnabled(TypeConv.toBoolean(value));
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
		if( "enabled".Equals(name))
			return TypeConv.toString(getEnabled());
		log().warn( "Could not getProperty : " + name);
		return null;
	}

	/// <summary>
	/// Uses the cached fields without reading, so unread strings print empty and an unread flag
	/// prints False.
	/// </summary>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append( "id=0x" + Helper.toHexString( id));
		sb.Append( ", protocol=" + protocol);
		sb.Append( ", userid=" + userid);
		sb.Append( ", enabled=" + enabled);
		return sb.ToString();
	}

	// Data members
	static string[] PROPERTY_NAMES = {
	"protocol",
	"userid",
	"enabled",
	};

}
}
