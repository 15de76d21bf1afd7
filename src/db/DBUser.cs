using System;
using System.Collections;
using System.Text;

using dorsalin.util;
using dorsalin.log;

namespace dorsalin.db
{
	/// <summary>
	/// User record with type code 18. Fields are protocol (0), userid (1) and internalUser (2).
	/// </summary>
	public class DBUser 
		: LogCapability, AppDBObject
	{	
		/// <summary>
		/// Order must match the field indexes used by the getters and setters.
		/// </summary>
		private	static	String[]	PROPERTY_NAMES = new String[]
		{
			"protocol",
			"userid",
			"internalUser",
		};

		private	const	int			FIELDCOUNT	= 3;
		public	const	byte		TYPE		= 18;

		private	DBRObject			reader;
		private	DBWObject			writer;
		private	int					id;
		private	bool				initWriterDone;
		private	DBCommitCallback	commitCallback;
		private	String				protocol;
		private	String				userid;
		private	bool				internalUser;
		private	BitArray			fieldsRead	= new BitArray(FIELDCOUNT);

		/**
		 * Creates a <code>DBUser</code> instance.
		 * @param reader the reader to use to retrieve properties.
		 * @param writer the <code>DBWObject</code> to use to save the data.
		 * @param id id of the underlying data object.
		 * @param commitCallback an optional <code>DBCommitCallback</code>. May be
		 * left <code>null</code>.
		 */
		public DBUser(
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

		public String getProtocol() 
		{
			// Returns the cached value once the field has been read or set.
			if (fieldsRead[0])
				return protocol;
			fieldsRead[0] = true;
			// The first read needs a reader. A record built without a reader must set this field
			// first.
			protocol = reader.getString(0);
			return protocol;
		}
		
		/**
		 * <P>
		 * Sets protocol.
		 * </P>
		 *
		 * @param protocol protocol
		 */
		public DBUser setProtocol(String protocol)
		{
			// Initialising allocates the field array and copies the other fields before this one
			// is overwritten.
			initWriter();
			this.protocol = protocol;
			writer.setString(0, protocol);
			fieldsRead[0] = true;
			return this;
		}

		public String getUserid() 
		{
			if (fieldsRead[1])
				return userid;
			fieldsRead[1] = true;
			userid = reader.getString(1);
			return userid;
		}
		
		/**
		 * <P>
		 * Sets userid.
		 * </P>
		 *
		 * @param userid userid
		 */
		public DBUser setUserid(String userid)
		{
			initWriter();
			this.userid = userid;
			writer.setString(1, userid);
			fieldsRead[1] = true;
			return this;
		}

		public bool isInternalUser()
		{
			// Alias for getInternalUser, so the cached value is shared.
			return getInternalUser();
		}

		public bool getInternalUser() 
		{
			if (fieldsRead[2])
				return internalUser;
			fieldsRead[2] = true;
			internalUser = reader.getBoolean(2);
			return internalUser;
		}
		
		public DBUser setInternalUser(bool internalUser)
		{
			initWriter();
			this.internalUser = internalUser;
			writer.setBoolean(2, internalUser);
			fieldsRead[2] = true;
			return this;
		}

		/**
		 * Reads all fields.
		 */
		public AppDBObject readAll() 
		{
			// Loads all three fields into the cache.
			getProtocol();
			getUserid();
			getInternalUser();
			return this;
		}
		
		/**
		 * Initializes field values to those of the given source object.
		 * @param src source to copy from.
		 * @return this object, useful for method chaining.
		 */
		public DBUser copy(DBUser src)
		{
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
		private	void	initWriter(DBUser src)
		{
			if (initWriterDone)
				return;

			// Must equal FIELDCOUNT, which is 3.
			writer.setFieldCount(3);

			// Set before the setters below run, because each of them calls initWriter again.
			initWriterDone	= true;

			// A new user defaults to empty protocol and userid and is not internal.
			if (src.reader == null)
			{
			setProtocol("");
			setUserid("");
			setInternalUser(false);
				return;
			}

			setProtocol(src.getProtocol());
			setUserid(src.getUserid());
			setInternalUser(src.getInternalUser());
		}

		/**
		 * Discards changes. This will force the changes in property values
		 * to be reset to those read from the underlying object.
		 */
		public AppDBObject discardChanges()
		{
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

			// A record read from the buffer is rewritten at the reader's ID, and the callback is
			// not fired in that case.
			if (reader != null)
			{
				writer.createAt(reader.getID());
				return this;
			}

			// Only a record built without a reader is appended and reported to the callback.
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
			if ("protocol".Equals(name))
			{
				setProtocol(TypeConv.toString(value));
				return this;
			}
			
			if ("userid".Equals(name))
			{
				setUserid(TypeConv.toString(value));
				return this;
			}
			
			if ("internalUser".Equals(name))
			{
				// TypeConv decides which strings become true.
				setInternalUser(TypeConv.toBoolean(value));
				return this;
			}
			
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
			if ("protocol".Equals(name))
				return TypeConv.toString(getProtocol());
			
			if ("userid".Equals(name))
				return TypeConv.toString(getUserid());
			
			if ("internalUser".Equals(name))
				return TypeConv.toString(getInternalUser());
			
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

			buf.Append(", protocol=" + protocol);
			buf.Append(", userid=" + userid);
			buf.Append(", internalUser=" + internalUser);
			
			return buf.ToString();
		}
	}
}
