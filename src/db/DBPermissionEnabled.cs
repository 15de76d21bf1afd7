/*
 * Holds a stored record of type 31 with a single boolean flag, readable through the
 * DBIFeatureEnabled interface. The flag is read from reader on first access and then cached, with
 * fieldsRead marking it. The first setEnabled or commit seeds writer through initWriter,
 * defaulting the flag to false when there is no reader. Commit rewrites an existing entry at the
 * reader's ID or creates a new one, and only a new entry notifies the callback.
 */
using System;
using System.Collections;
using System.Text;

using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db
{
public class DBPermissionEnabled : LogCapability, DBIFeatureEnabled, AppDBObject
{
	// Public Constants
	private const int FIELDCOUNT = 1;
	private const int PROPERTY_COUNT = 1;
	public const byte TYPE = 31;

	// Data Members
	private DBRObject					reader;
	private DBWObject					writer;
	private	int							id;
	private bool						initWriterDone;
	
    private DBCommitCallback            commitCallback;

	private bool						enabled;

	private	BitArray					fieldsRead = new BitArray(FIELDCOUNT); 
	
	public DBPermissionEnabled(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
	/// Same value as getEnabled, exposed under the interface's name.
	/// </summary>
	public bool isEnabled()
	{
		return getEnabled();
	}

	public bool getEnabled()
	{
		if( fieldsRead.Get(0) ) return enabled;
		
		fieldsRead.Set(0, true);
		enabled = reader.getBoolean( 0);
		return enabled;
	}

	/// <summary>
	/// Returns the DBIFeatureEnabled interface type rather than this class, so chained calls only
	/// see interface members.
	/// </summary>
	public DBIFeatureEnabled setEnabled(bool enabled) 
	{
		initWriter();
		this.enabled = enabled;
		this.writer.setBoolean( 0, enabled);
		fieldsRead.Set(0, true);
		return this;
	}


	public AppDBObject readAll()
	{
		getEnabled();
		return this;
	}


	/// <summary>
	/// Takes src's flag into this object's cache and writer, unless the writer is already seeded.
	/// </summary>
	public DBPermissionEnabled copy(DBPermissionEnabled src)
	{
		initWriter(src);
		return this;
	}
	
	private void initWriter()
	{
		initWriter(this);
	}
	
	/// <summary>
	/// Sets the done flag first so that setEnabled does not recurse back into this method.
	/// </summary>
	private void initWriter(DBPermissionEnabled src)
	{
		if( initWriterDone)
			return;
		
		writer.setFieldCount(FIELDCOUNT);
		initWriterDone = true;
		if( src.reader == null)
		{
			setEnabled(false);
			return;
		}
		setEnabled( src.getEnabled());
	}

	/// <summary>
	/// Leaves the cached flag in place; the next write re-seeds writer from it, or with false when
	/// reader is null.
	/// </summary>
	public AppDBObject discardChanges()
	{
		initWriterDone = false;
		return this;
	}

	/// <summary>
	/// A stored entry is rewritten at reader.getID() without a callback; only create() is followed
	/// by commitDone.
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
	/// Converts value with TypeConv.toBoolean; any other name is logged and ignored.
	/// </summary>
	public AppDBObject set(string name, string value)
	{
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
		if( "enabled".Equals(name))
			return TypeConv.toString(getEnabled());
		log().warn( "Could not getProperty : " + name);
		return null;
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append( "id=0x" + Helper.toHexString( id));
		sb.Append( ", enabled=" + enabled);
		return sb.ToString();
	}

	// Data members
	static string[] PROPERTY_NAMES = {
	"enabled",
	};

}
}
