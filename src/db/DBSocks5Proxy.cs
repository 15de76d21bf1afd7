using System;
using System.Collections;
using System.Text;

using dorsalin.util;
using dorsalin.log;

namespace dorsalin.db
{
	/// <summary>
	/// Lazily read settings record with type code 73. Fields 0 to 4 are enabled, userid, password,
	/// server and port, in that order.
	/// </summary>
	public class DBSocks5Proxy 
		: LogCapability, AppDBObject
	{	
		/// <summary>
		/// Order must match the field indexes 0 to 4 used by the getters and setters.
		/// </summary>
		private	static	String[]	PROPERTY_NAMES = new String[]
		{
			"enabled",
			"userid",
			"password",
			"server",
			"port",
		};

		private	const	int			FIELDCOUNT	= 5;
		public	const	byte		TYPE		= 73;

		private	DBRObject			reader;
		private	DBWObject			writer;
		private	int					id;
		private	bool				initWriterDone;
		private	DBCommitCallback	commitCallback;
		private	bool				enabled;
		private	String				userid;
		private	String				password;
		private	String				server;
		private	int					port;
		private	BitArray			fieldsRead	= new BitArray(FIELDCOUNT);

		/**
		 * Creates a <code>DBSocks5Proxy</code> instance.
		 * @param reader the reader to use to retrieve properties.
		 * @param writer the <code>DBWObject</code> to use to save the data.
		 * @param id id of the underlying data object.
		 * @param commitCallback an optional <code>DBCommitCallback</code>. May be
		 * left <code>null</code>.
		 */
		public DBSocks5Proxy(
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
		 * Checks if the proxy is enabled.
		 * @return true if enabled, false otherwise.
		 */
		public bool isEnabled()
		{
			return getEnabled();
		}

		/**
		 * Returns true if the SOCKS5 proxy is enabled.
		 */
		public bool getEnabled() 
		{
			if (fieldsRead[0])
				return enabled;
			fieldsRead[0] = true;
			enabled = reader.getBoolean(0);
			return enabled;
		}
		
		public DBSocks5Proxy setEnabled(bool enabled)
		{
			initWriter();
			this.enabled = enabled;
			writer.setBoolean(0, enabled);
			fieldsRead[0] = true;
			return this;
		}

		public String getUserid() 
		{
			if (fieldsRead[1])
				return userid;
			fieldsRead[1] = true;
			// A null string stored through the writer is serialised as zero bytes. What it reads
			// back as depends on the reader.
			userid = reader.getString(1);
			return userid;
		}
		
		public DBSocks5Proxy setUserid(String userid)
		{
			initWriter();
			this.userid = userid;
			writer.setString(1, userid);
			fieldsRead[1] = true;
			return this;
		}

		public String getPassword() 
		{
			if (fieldsRead[2])
				return password;
			fieldsRead[2] = true;
			password = reader.getString(2);
			return password;
		}
		
		public DBSocks5Proxy setPassword(String password)
		{
			initWriter();
			this.password = password;
			writer.setString(2, password);
			fieldsRead[2] = true;
			return this;
		}

		public String getServer() 
		{
			if (fieldsRead[3])
				return server;
			fieldsRead[3] = true;
			server = reader.getString(3);
			return server;
		}
		
		public DBSocks5Proxy setServer(String server)
		{
			initWriter();
			this.server = server;
			writer.setString(3, server);
			fieldsRead[3] = true;
			return this;
		}

		public int getPort() 
		{
			if (fieldsRead[4])
				return port;
			fieldsRead[4] = true;
			// Port is stored as an int field with no range check, so any int value is written
			// unchanged.
			port = reader.getInt(4);
			return port;
		}
		
		public DBSocks5Proxy setPort(int port)
		{
			initWriter();
			this.port = port;
			writer.setInt(4, port);
			fieldsRead[4] = true;
			return this;
		}

		/**
		 * Reads all fields.
		 */
		public AppDBObject readAll() 
		{
			// Forces all five fields into the cache, for example before ToString or before the
			// reader goes away.
			getEnabled();
			getUserid();
			getPassword();
			getServer();
			getPort();
			return this;
		}
		
		/**
		 * Initializes field values to those of the given source object.
		 * @param src source to copy from.
		 * @return this object, useful for method chaining.
		 */
		public DBSocks5Proxy copy(DBSocks5Proxy src)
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
		private	void	initWriter(DBSocks5Proxy src)
		{
			if (initWriterDone)
				return;

			// Must equal FIELDCOUNT. The index used by every setter has to be below this count.
			writer.setFieldCount(5);

			// Set before the setters below run, because each of them calls initWriter again.
			initWriterDone	= true;

			// A record without a reader starts out disabled, with empty strings and port 0.
			if (src.reader == null)
			{
			setEnabled(false);
			setUserid("");
			setPassword("");
			setServer("");
			setPort(0);
				return;
			}

			// Copies each field through the source's getters, so the source reads its own reader
			// lazily.
			setEnabled(src.getEnabled());
			setUserid(src.getUserid());
			setPassword(src.getPassword());
			setServer(src.getServer());
			setPort(src.getPort());
		}

		/**
		 * Discards changes. This will force the changes in property values
		 * to be reset to those read from the underlying object.
		 */
		public AppDBObject discardChanges()
		{
			initWriterDone	= false;
			if (reader != null) fieldsRead.SetAll(false);
			return this;
		}

		/**
		 * Commits changes in buffer to file. A new record will be created.
		 * This method will also fire the <code>DBCommitCallback</code>,
		 * if any, and pass this object to the <code>DBCommitCallback</code> object.
		 */
		public AppDBObject commit()
		{
			initWriter();

			writer.setTypeCode(getTypeCode());

			// Always creates a new record at the end of the buffer and then notifies the callback,
			// if there is one.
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
			
			if ("userid".Equals(name))
			{
				setUserid(TypeConv.toString(value));
				return this;
			}
			
			if ("password".Equals(name))
			{
				setPassword(TypeConv.toString(value));
				return this;
			}
			
			if ("server".Equals(name))
			{
				setServer(TypeConv.toString(value));
				return this;
			}
			
			if ("port".Equals(name))
			{
				// TypeConv decides how a value that is not a number is converted.
				setPort(TypeConv.toInt(value));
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
			if ("enabled".Equals(name))
				return TypeConv.toString(getEnabled());
			
			if ("userid".Equals(name))
				return TypeConv.toString(getUserid());
			
			if ("password".Equals(name))
				return TypeConv.toString(getPassword());
			
			if ("server".Equals(name))
				return TypeConv.toString(getServer());
			
			if ("port".Equals(name))
				return TypeConv.toString(getPort());
			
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
			// Prints the cached password as it stands.
			buf.Append(", userid=" + userid);
			buf.Append(", password=" + password);
			buf.Append(", server=" + server);
			buf.Append(", port=" + port);
			
			return buf.ToString();
		}
	}
}
