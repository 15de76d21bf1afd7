/*
 * Holds one game member record with three fields (protocol, userid, enabled), read through a
 * DBRObject and written through a DBWObject. Each getter loads its slot from the reader on first
 * use and caches it. The first setter, copy or commit runs initWriter, which sizes the writer and
 * copies every current value into it, so a commit always writes a full record. commit stamps the
 * type code, creates the record and then notifies the optional callback. set and get map string
 * property names onto the typed accessors.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{
	public class DBGameMember:LogCapability, DBIFeatureMember, AppDBObject
	{
		private const int FIELDCOUNT = 3;
		
		public const byte TYPE = 22;
		
		public DBGameMember(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
			return DBGameMember.TYPE;
		}
		
		public byte getTypeCode()
		{
			return DBGameMember.TYPE;
		}

        /// <summary>
        /// Bit i is set once slot i has been loaded from the reader or assigned by a setter. After
        /// that the cached field is returned and the reader is not consulted again.
        /// </summary>
        private System.Collections.BitArray fieldsRead = new System.Collections.BitArray(FIELDCOUNT);
		
		public System.String getProtocol()
		{
			if (fieldsRead.Get(0))
				return protocol;
			
			fieldsRead.Set(0, true);
			protocol = reader.getString(0);
			return protocol;
		}

        public System.String getUserid()
        {
			if (fieldsRead.Get(1))
				return userid;
			
			fieldsRead.Set(1, true);
			userid = reader.getString(1);
			return userid;
		}
		
		public bool isEnabled()
		{
			return getEnabled();
		}
		
		public bool getEnabled()
		{
			if (fieldsRead.Get(2))
				return enabled;
			
			fieldsRead.Set(2, true);
			enabled = reader.getBoolean(2);
			return enabled;
		}
		
		
		
		//-----[WRITERS]------
		
		
		public DBIFeatureMember setProtocol(System.String protocol)
		{
			initWriter();
			
			this.protocol = protocol;
			writer.setString(0, protocol);
			fieldsRead.Set(0, true);
			return this;
		}
		
		
		public DBIFeatureMember setUserid(System.String userid)
		{
			initWriter();
			
			this.userid = userid;
			writer.setString(1, userid);
			fieldsRead.Set(1, true);
			return this;
		}
		
		
		public DBIFeatureMember setEnabled(bool enabled)
		{
			initWriter();
			
			this.enabled = enabled;
			writer.setBoolean(2, enabled);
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
		/// Seeds this object's writer from src's values, but only if the writer has not been seeded
		/// yet; otherwise nothing happens.
		/// </summary>
		public DBGameMember copy(DBGameMember src)
		{
			initWriter(src);
			return this;
		}
		
		private void  initWriter()
		{
			initWriter(this);
		}
		
		/// <summary>
		/// initWriterDone must be set before the setter calls below. Each setter calls initWriter
		/// again, and the flag makes that inner call return at once instead of recursing. With no
		/// reader, the defaults are empty strings and false.
		/// </summary>
		private void  initWriter(DBGameMember src)
		{
			if (initWriterDone)
				return;
			
			writer.setFieldCount(FIELDCOUNT);
			initWriterDone = true;
			
			if (src.reader == null)
			{
				setProtocol("");
				setUserid("");
				setEnabled(false);
			}
			else
			{
				setProtocol(src.getProtocol());
				setUserid(src.getUserid());
				setEnabled(src.getEnabled());
			}
		}
		
		/// <summary>
		/// Only clears the flag. The next setter or commit re-runs initWriter, which re-seeds the
		/// writer from this object's getters, and so from its cached values.
		/// </summary>
		public AppDBObject discardChanges()
		{
			initWriterDone = false;
			return this;
		}
		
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
			return DBGameMember.PROPERTY_NAMES;
		}
		
		public int getPropertyCount()
		{
			return DBGameMember.FIELDCOUNT;
		}
		
		/// <summary>
		/// The value is converted with TypeConv before the typed setter runs. An unknown name only
		/// logs a warning and leaves the object unchanged.
		/// </summary>
		public AppDBObject set(System.String name, System.String value)
		{
			if ("protocol".Equals(name))
			{
				setProtocol(TypeConv.toString(value));
				return this;
			}
			else if ("userid".Equals(name))
			{
				setUserid(TypeConv.toString(value));
				return this;
			}
			else if ("enabled".Equals(name))
			{
				setEnabled(TypeConv.toBoolean(value));
				return this;
			}

			log().warn("Could not setProperty : " + name + "=" + value);
			return this;
		}
		
		public System.String get(System.String name)
		{
			if ("protocol".Equals(name))
				return TypeConv.toString(getProtocol());
			else if ("userid".Equals(name))
				return TypeConv.toString(getUserid());
			else if ("enabled".Equals(name))
				return TypeConv.toString(getEnabled());

			log().warn("Could not getProperty : " + name);
			return null;
		}
		
		/// <summary>
		/// Prints only the cached fields, so a field that was never read or set shows as null or
		/// false.
		/// </summary>
		public override System.String ToString()
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			buf.Append("id=" + "0x" + Helper.toHexString(id));
			buf.Append(", protocol=" + protocol);
			buf.Append(", userid=" + userid);
			buf.Append(", enabled=" + enabled);
			return buf.ToString();
		}
		
		private static System.String[] PROPERTY_NAMES = new System.String[]{"protocol", "userid", "enabled"};
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		private System.String protocol;
		private System.String userid;
		private bool enabled;
	}
}
