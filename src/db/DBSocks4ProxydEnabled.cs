using System;
using System.Collections;
using System.Text;

using dorsalin.util;
using dorsalin.log;

namespace dorsalin.db
{
	/// <summary>
	/// Lazily read record for the on/off switch stored under type code 75. Field 0 holds the flag
	/// as a boolean.
	/// </summary>
	public class DBSocks4ProxydEnabled 
		: LogCapability, DBIFeatureEnabled, AppDBObject
	{	
		/// <summary>
		/// Order must match the field indexes used by the getters and setters: "enabled" is field
		/// 0.
		/// </summary>
		private	static	String[]	PROPERTY_NAMES = new String[]
		{
			"enabled",
		};

		private	const	int			FIELDCOUNT	= 1;
		public	const	byte		TYPE		= 75;

		private	DBRObject			reader;
		private	DBWObject			writer;
		private	int					id;
		private	bool				initWriterDone;
		private	DBCommitCallback	commitCallback;
		private	bool				enabled;
		/// <summary>
		/// One bit per field. A set bit means the cached member holds the value, so the reader is
		/// not asked again.
		/// </summary>
		private	BitArray			fieldsRead	= new BitArray(FIELDCOUNT);

		/**
		 * Creates a <code>DBSocks4ProxydEnabled</code> instance.
		 * @param reader the reader to use to retrieve properties.
		 * @param writer the <code>DBWObject</code> to use to save the data.
		 * @param id id of the underlying data object.
		 * @param commitCallback an optional <code>DBCommitCallback</code>. May be
		 * left <code>null</code>.
		 */
		public DBSocks4ProxydEnabled(
			DBRObject		reader, 
			DBWObject		writer, 
			int				id, 
			DBCommitCallback	commitCallback)
		{
			this.reader	= reader;
			this.writer	= writer;
			this.id		= id;
			this.commitCallback = commitCallback;
		}
		
		/**
		 * Gets the ID of the underlying <code>imoni.mod</code>.
		 * @return the ID of the underlying <code>imoni.mod</code>.
		 */
		public int getID()
		{
			return id;
		}

		/**
		 * Gets the type of the underlying <code>imoni.mod</code>.
		 * @return the type of the underlying <code>imoni.mod</code>.
		 */		public	byte getType()
		{
			return TYPE;
		}

		/**
		 * Gets the type code number of the underlying <code>imoni.mod</code>.
		 * @return the type code of the underlying <code>imoni.mod</code>.
		 */
		public	byte getTypeCode()
		{
			return TYPE;
		}

		/**
		 * Checks if this feature is enabled. This is the only property of this feature.
		 * @return true if enabled, false otherwise.
		 */
		public bool isEnabled()
		{
			return getEnabled();
		}

		/**
		 * Returns if the feature is enabled. Features should have only one field in which
		 * the enabled flag is stored, and this method must return that stored flag.
		 */
		public bool getEnabled() 
		{
			// Returns the cached value once the field has been read or set, even if the reader's
			// data changes later.
			if (fieldsRead[0])
				return enabled;
			fieldsRead[0] = true;
			// The reader is needed only on the first read. A record built without a reader must be
			// set before it is read.
			enabled = reader.getBoolean(0);
			return enabled;
		}
		
		/**
		 * Sets if the feature is enabled. Features should have only one
		 * field in which the enabled flag is stored, and the enabled flag
		 * must be stored in that field.
		 */
		public DBIFeatureEnabled setEnabled(bool enabled)
		{
			// The writer must be initialised before the field is stored, because initialising
			// allocates the field array that setBoolean writes into.
			initWriter();
			this.enabled = enabled;
			writer.setBoolean(0, enabled);
			// Marks the field as read so later gets return the value just set, not the stored one.
			fieldsRead[0] = true;
			return this;
		}

		/**
		 * Reads all fields.
		 */
		public AppDBObject readAll() 
		{
			getEnabled();
			return this;
		}
		
		/**
		 * Initializes field values to those of the given source object.
		 * @param src source to copy from.
		 * @return this object, useful for method chaining.
		 */
		public DBSocks4ProxydEnabled copy(DBSocks4ProxydEnabled src)
		{
			// The copy happens only if this writer has not been initialised yet. After any set
			// call it does nothing until discardChanges.
			initWriter(src);
			return this;
		}

		/**
		 * Initializes writer with default values.
		 */
		private	void	initWriter()
		{
			initWriter(this);
		}

		/**
		 * Initializes writer with values from the given source.
		 * @param src source of values.
		 */
		private	void	initWriter(DBSocks4ProxydEnabled src)
		{
			// Initialisation runs once per edit cycle. This also ends the recursion, because the
			// setEnabled calls below call back into initWriter.
			if (initWriterDone)
				return;

			// Allocates a fresh field array. This must happen before any setBoolean call, or the
			// index would be out of range.
			writer.setFieldCount(1);

			// Set before the setEnabled calls below so that their own initWriter call returns at
			// once instead of recursing.
			initWriterDone	= true;

			// With no reader there is no stored value, so the field takes the source's cached
			// value if one was set, and defaults to false otherwise.
			if (src.reader == null)
			{
			setEnabled(src.fieldsRead[0] && src.enabled);
				return;
			}

			setEnabled(src.getEnabled());
		}

		/**
		 * Discards changes. This will force the changes in property values
		 * to be reset to those read from the underlying object.
		 */
		public AppDBObject discardChanges()
		{
			// Only clears the flag. The next set or commit rebuilds the field array from the
			// cached values or the reader.
			initWriterDone	= false;
			return this;
		}

		/**
		 * Commits changes in buffer to file. A new record will be created.
		 * This method will also fire the <code>DBCommitCallback</code>,
		 * if any, and pass this object to the <code>DBCommitCallback</code> object.
		 */
		public AppDBObject commit()
		{
			// Makes sure every field has a value, even if nothing was set, before the record is
			// serialised.
			initWriter();

			writer.setTypeCode(getTypeCode());

			// Always appends a new record at the end of the buffer, even when this object was read
			// from an existing one.
			writer.create();
			if (commitCallback != null)
				commitCallback.commitDone(this);

			return this;
		}

		/**
		 * Retrieves names of all properties that can be set/get. All properties are
		 * of type <code>String</code>.
		 * @return names of all properties that can be set or retrieved with <code>
		 * get()</code> method.
		 * @see set
		 * @see get
		 */
		public String[] getPropertyNames()
		{
			return PROPERTY_NAMES;
		}

		/**
		 * Returns total number of properties that can be set/get (this count is
		 * the same as the number of entries in the array returned by <code>getPropertyNames()</code>).
		 * @return number of available properties.
		 * @see getPropertyNames
		 * @see set
		 * @see get
		 */
		public int getPropertyCount()
		{
			return PROPERTY_NAMES.Length;
		}

		/**
		 * Sets the value of a property. If a property with the given name does not
		 * exist, the request is ignored and a warning is logged.
		 * @param name name of property to set.
		 * @param value value of the property. If the 
		 * property not of <code>String</code>
		 * type, the value is converted using <code>TypeConv</code> class.
		 * @return this object.
		 */
		public AppDBObject set(String name, String value)
		{
			if ("enabled".Equals(name))
			{
				setEnabled(TypeConv.toBoolean(value));
				return this;
			}
			
			// Unknown names are not an error: the value is dropped and the caller gets this object
			// back.
			log().warn("Could not setProperty : " + name + "=" + value);

			return this;
		}

		/**
		 * Gets the value of a propert. If a property with the given name does not
		 * exist, a warning is logged and <code>null</code> is returned.
		 * @param name name of property to retrieve.
		 * @return value of the property as a <code>String</code>.
		 */
		public String get(String name)
		{
			if ("enabled".Equals(name))
				return TypeConv.toString(getEnabled());
			
			log().warn("Could not getProperty : " + name);
			return null;
		}
		
		/**
		 * Creates a user-displayable string representation of this object.
		 * @return all fields of this object.
		 */
		public override String ToString()
		{
			StringBuilder buf = new StringBuilder();
			// Shows only cached members. A field not yet read or set prints as its default value.
			buf.Append("id=0x" + Helper.toHexString(id));

			buf.Append(", enabled=" + enabled);
			
			return buf.ToString();
		}
	}
}
