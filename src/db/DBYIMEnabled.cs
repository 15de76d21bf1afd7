using System;
using System.Collections;
using System.Text;

using dorsalin.util;
using dorsalin.log;

namespace dorsalin.db
{
	/// <summary>
	/// Lazily read on/off switch record with type code 59. Field 0 holds the flag.
	/// </summary>
	public class DBYIMEnabled 
		: LogCapability, DBIFeatureEnabled, AppDBObject
	{	
		private	static	String[]	PROPERTY_NAMES = new String[]
		{
			"enabled",
		};

		private	const	int			FIELDCOUNT	= 1;
		public	const	byte		TYPE		= 59;

		private	DBRObject			reader;
		private	DBWObject			writer;
		private	int					id;
		private	bool				initWriterDone;
		private	DBCommitCallback	commitCallback;
		private	bool				enabled;
		private	BitArray			fieldsRead	= new BitArray(FIELDCOUNT);

		/**
		 * Creates a <code>DBYIMEnabled</code> instance.
		 * @param reader the reader to use to retrieve properties.
		 * @param writer the <code>DBWObject</code> to use to save the data.
		 * @param id id of the underlying data object.
		 * @param commitCallback an optional <code>DBCommitCallback</code>. May be
		 * left <code>null</code>.
		 */
		public DBYIMEnabled(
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
			// The cached value wins once the field has been read or set.
			if (fieldsRead[0])
				return enabled;
			fieldsRead[0] = true;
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
			// Initialising allocates the field array before the flag is stored.
			initWriter();
			this.enabled = enabled;
			writer.setBoolean(0, enabled);
			// Later gets return this value rather than the stored one.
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
		public DBYIMEnabled copy(DBYIMEnabled src)
		{
			// Has no effect once the writer has been initialised, until discardChanges is called.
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
		private	void	initWriter(DBYIMEnabled src)
		{
			// Runs once per edit cycle, and stops the recursion through setEnabled.
			if (initWriterDone)
				return;

			writer.setFieldCount(1);

			// Set before setEnabled so that setEnabled's own initWriter call returns at once.
			initWriterDone	= true;

			// With no reader the flag defaults to false.
			if (src.reader == null)
			{
			setEnabled(false);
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
			// The next edit rebuilds the field array from the cached values or the reader.
			initWriterDone	= false;
			if (reader != null)
				fieldsRead.SetAll(false);
			return this;
		}

		/**
		 * Commits changes in buffer to file. If this object
		 * was read from file, the record is written at the reader's ID.
		 * Otherwise a new record will be created, and the
		 * <code>DBCommitCallback</code>, if any, is fired and passed
		 * this object.
		 */
		public AppDBObject commit()
		{
			initWriter();

			writer.setTypeCode(getTypeCode());

			// A record read from the buffer is rewritten at its own ID, and no callback is fired.
			if (reader != null)
			{
				writer.createAt(reader.getID());
				return this;
			}

			// Only a new record is appended and reported to the callback.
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
			
			// An unknown name is only logged.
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
			buf.Append("id=0x" + Helper.toHexString(id));

			buf.Append(", enabled=" + enabled);
			
			return buf.ToString();
		}
	}
}
