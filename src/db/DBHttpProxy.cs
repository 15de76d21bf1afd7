/*
 * Holds one HTTP proxy record with six fields: enabled flag, realm, userid, password, server and
 * port. Reads go through a DBRObject slot by slot, and each value is cached after its first load.
 * Writes go to a DBWObject that initWriter first fills with all six current values, so commit
 * always writes the full record. commit stamps the type code, creates the record and then notifies
 * the optional callback. The string-based set and get convert values with TypeConv and dispatch by
 * property name.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{
	public class DBHttpProxy:LogCapability, AppDBObject
	{
		private const int FIELDCOUNT = 6;
		
		public const byte TYPE = 74;
		
		public DBHttpProxy(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
		{
			this.reader = reader;
			this.writer = writer;
			this.id = id;
			this.commitCallback = commitCallback;
		}
		
		public int getID()
		{
			return id;
		}
		
		public byte getType()
		{
			return DBHttpProxy.TYPE;
		}
		
		public byte getTypeCode()
		{
			return DBHttpProxy.TYPE;
		}

        /// <summary>
        /// One bit per slot, 0 for enabled through 5 for port. A set bit means the field holds the
        /// loaded or assigned value, and the reader is not read again.
        /// </summary>
        private System.Collections.BitArray fieldsRead = new System.Collections.BitArray(FIELDCOUNT);
		
		public bool isEnabled()
		{
			return getEnabled();
		}
		
		public bool getEnabled()
		{
			if (fieldsRead.Get(0))
				return enabled;
			
			fieldsRead.Set(0, true);
			enabled = reader.getBoolean(0);
			return enabled;
		}
		
		public DBHttpProxy setEnabled(bool enabled)
		{
			initWriter();
			
			this.enabled = enabled;
			writer.setBoolean(0, enabled);
			fieldsRead.Set(0, true);
			return this;
		}
		
		
		public System.String getRealm()
		{
			if (fieldsRead.Get(1))
				return realm;
			
			fieldsRead.Set(1, true);
			realm = reader.getString(1);
			return realm;
		}
		
		public DBHttpProxy setRealm(System.String realm)
		{
			initWriter();
			
			this.realm = realm;
			writer.setString(1, realm);
			fieldsRead.Set(1, true);
			return this;
		}
		
		
		public System.String getUserid()
		{
			if (fieldsRead.Get(2))
				return userid;
			
			fieldsRead.Set(2, true);
			userid = reader.getString(2);
			return userid;
		}
		
		public DBHttpProxy setUserid(System.String userid)
		{
			initWriter();
			
			this.userid = userid;
			writer.setString(2, userid);
			fieldsRead.Set(2, true);
			return this;
		}
		
		
		public System.String getPassword()
		{
			if (fieldsRead.Get(3))
				return password;
			
			fieldsRead.Set(3, true);
			password = reader.getString(3);
			return password;
		}
		
		public DBHttpProxy setPassword(System.String password)
		{
			initWriter();
			
			this.password = password;
			writer.setString(3, password);
			fieldsRead.Set(3, true);
			return this;
		}
		
		
		public System.String getServer()
		{
			if (fieldsRead.Get(4))
				return server;
			
			fieldsRead.Set(4, true);
			server = reader.getString(4);
			return server;
		}
		
		public DBHttpProxy setServer(System.String server)
		{
			initWriter();
			
			this.server = server;
			writer.setString(4, server);
			fieldsRead.Set(4, true);
			return this;
		}
		
		
		public int getPort()
		{
			if (fieldsRead.Get(5))
				return port;
			
			fieldsRead.Set(5, true);
			port = reader.getInt(5);
			return port;
		}
		
		public DBHttpProxy setPort(int port)
		{
			initWriter();
			
			this.port = port;
			writer.setInt(5, port);
			fieldsRead.Set(5, true);
			return this;
		}
		
		
		
		/// <summary>
		/// Loads all six slots into the cache, so later getters and ToString use the cached values.
		/// </summary>
		public AppDBObject readAll()
		{
			getEnabled();
			getRealm();
			getUserid();
			getPassword();
			getServer();
			getPort();
			return this;
		}
		
		/// <summary>
		/// Fills this object's writer from src's six values, but only if the writer has not been
		/// seeded yet.
		/// </summary>
		public DBHttpProxy copy(DBHttpProxy src)
		{
			initWriter(src);
			return this;
		}
		
		private void  initWriter()
		{
			initWriter(this);
		}
		
		/// <summary>
		/// initWriterDone is set before the setters because every setter calls initWriter again,
		/// and the flag turns that call into a no-op. With no reader the record starts as disabled,
		/// with empty strings and port 0; otherwise each value comes from src's getters.
		/// </summary>
		private void  initWriter(DBHttpProxy src)
		{
			if (initWriterDone)
				return;
			
			writer.setFieldCount(FIELDCOUNT);
			initWriterDone = true;
			
			if (src.reader == null)
			{
				setEnabled(false);
				setRealm("");
				setUserid("");
				setPassword("");
				setServer("");
				setPort(0);
			}
			else
			{
				setEnabled(src.getEnabled());
				setRealm(src.getRealm());
				setUserid(src.getUserid());
				setPassword(src.getPassword());
				setServer(src.getServer());
				setPort(src.getPort());
			}
		}
		
		/// <summary>
		/// Clears only the seeded flag. Cached values and read bits stay, so the next write
		/// re-seeds the writer from them.
		/// </summary>
		public AppDBObject discardChanges()
		{
			initWriterDone = false;
			return this;
		}
		
		/// <summary>
		/// Seeds the writer if nothing has been set yet, so a commit with no edits writes the
		/// values read from the reader, or the defaults.
		/// </summary>
		public AppDBObject commit()
		{
			initWriter();
			writer.setTypeCode(getTypeCode());
			writer.create();
			
			if (commitCallback != null)
				commitCallback.commitDone(this);
			
			return this;
		}
		
		
		public System.String[] getPropertyNames()
		{
			return DBHttpProxy.PROPERTY_NAMES;
		}
		
		public int getPropertyCount()
		{
			return DBHttpProxy.FIELDCOUNT;
		}
		
		/// <summary>
		/// Port goes through TypeConv.toInt and enabled through TypeConv.toBoolean; the rest are
		/// passed as strings. An unknown name only logs a warning.
		/// </summary>
		public AppDBObject set(System.String name, System.String value)
		{
			if ("enabled".Equals(name))
			{
				setEnabled(TypeConv.toBoolean(value));
				return this;
			}
			else if ("realm".Equals(name))
			{
				setRealm(TypeConv.toString(value));
				return this;
			}
			else if ("userid".Equals(name))
			{
				setUserid(TypeConv.toString(value));
				return this;
			}
			else if ("password".Equals(name))
			{
				setPassword(TypeConv.toString(value));
				return this;
			}
			else if ("server".Equals(name))
			{
				setServer(TypeConv.toString(value));
				return this;
			}
			else if ("port".Equals(name))
			{
				setPort(TypeConv.toInt(value));
				return this;
			}

			log().warn("Could not setProperty : " + name + "=" + value);
			return this;
		}
		
		/// <summary>
		/// Returns each value converted to a string, or null after a warning for an unknown name.
		/// </summary>
		public System.String get(System.String name)
		{
			if ("enabled".Equals(name))
				return TypeConv.toString(getEnabled());
			else if ("realm".Equals(name))
				return TypeConv.toString(getRealm());
			else if ("userid".Equals(name))
				return TypeConv.toString(getUserid());
			else if ("password".Equals(name))
				return TypeConv.toString(getPassword());
			else if ("server".Equals(name))
				return TypeConv.toString(getServer());
			else if ("port".Equals(name))
				return TypeConv.toString(getPort());

			log().warn("Could not getProperty : " + name);
			return null;
		}
		
		/// <summary>
		/// Appends the cached fields, password included, in the same order as PROPERTY_NAMES.
		/// Fields never loaded show their default values.
		/// </summary>
		public override System.String ToString()
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			buf.Append("id=" + "0x" + Helper.toHexString(id));
			buf.Append(", enabled=" + enabled);
			buf.Append(", realm=" + realm);
			buf.Append(", userid=" + userid);
			buf.Append(", password=" + password);
			buf.Append(", server=" + server);
			buf.Append(", port=" + port);
			return buf.ToString();
		}
		
		/// <summary>
		/// The order matches the reader and writer slot indices 0 to 5 used by the accessors, and
		/// the length equals FIELDCOUNT.
		/// </summary>
		private static System.String[] PROPERTY_NAMES = new System.String[]{"enabled", "realm", "userid", "password", "server", "port"};
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		private bool enabled;
		private System.String realm;
		private System.String userid;
		private System.String password;
		private System.String server;
		private int port;
	}
}
