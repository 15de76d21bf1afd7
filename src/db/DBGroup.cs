/*
 * Holds one group record with three string fields (name, domain, ldapdn), read lazily from a
 * DBRObject and written through a DBWObject. Each getter fetches its slot once and then serves the
 * cached copy. Any setter, copy or commit first seeds the writer with all three current values, so
 * a partial edit still produces a complete record. commit adds the type code, creates the record
 * and calls the callback when one is given.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{
	public class DBGroup:LogCapability, AppDBObject
	{
		private const int FIELDCOUNT = 3;
		
		public const byte TYPE = 77;
		
		public DBGroup(DBRObject reader, DBWObject writer, int id, DBCommitCallback commitCallback)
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
			return DBGroup.TYPE;
		}
		
		public byte getTypeCode()
		{
			return DBGroup.TYPE;
		}

        /// <summary>
        /// Bit i marks slot i as cached, either loaded from the reader or assigned by a setter.
        /// While it is set, the reader is skipped.
        /// </summary>
        private System.Collections.BitArray fieldsRead = new System.Collections.BitArray(FIELDCOUNT);
		
		public System.String getName()
		{
			if (fieldsRead.Get(0))
				return name;
			
			fieldsRead.Set(0, true);
			name = reader.getString(0);
			return name;
		}
		
		public DBGroup setName(System.String name)
		{
			initWriter();
			
			this.name = name;
			writer.setString(0, name);
			fieldsRead.Set(0, true);
			return this;
		}
		
		
		public System.String getDomain()
		{
			if (fieldsRead.Get(1))
				return domain;
			
			fieldsRead.Set(1, true);
			domain = reader.getString(1);
			return domain;
		}
		
		public DBGroup setDomain(System.String domain)
		{
			initWriter();
			
			this.domain = domain;
			writer.setString(1, domain);
			fieldsRead.Set(1, true);
			return this;
		}
		
		
		public System.String getLdapdn()
		{
			if (fieldsRead.Get(2))
				return ldapdn;
			
			fieldsRead.Set(2, true);
			ldapdn = reader.getString(2);
			return ldapdn;
		}
		
		public DBGroup setLdapdn(System.String ldapdn)
		{
			initWriter();
			
			this.ldapdn = ldapdn;
			writer.setString(2, ldapdn);
			fieldsRead.Set(2, true);
			return this;
		}
		
		
		
		public AppDBObject readAll()
		{
			getName();
			getDomain();
			getLdapdn();
			return this;
		}
		
		/// <summary>
		/// Copies src's name, domain and ldapdn into this object's writer. It has no effect once
		/// this object's writer has already been seeded.
		/// </summary>
		public DBGroup copy(DBGroup src)
		{
			initWriter(src);
			return this;
		}
		
		private void  initWriter()
		{
			initWriter(this);
		}
		
		/// <summary>
		/// The flag is raised before the setters run because each setter re-enters initWriter, and
		/// the raised flag stops the recursion. Without a reader, all three fields start as empty
		/// strings.
		/// </summary>
		private void  initWriter(DBGroup src)
		{
			if (initWriterDone)
				return;
			
			writer.setFieldCount(FIELDCOUNT);
			initWriterDone = true;
			
			if (src.reader == null)
			{
				setName("");
				setDomain("");
				setLdapdn("");
			}
			else
			{
				setName(src.getName());
				setDomain(src.getDomain());
				setLdapdn(src.getLdapdn());
			}
		}
		
		/// <summary>
		/// Only lowers the flag. The next write re-seeds the writer from the cached values,
		/// including any values set earlier.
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
			return DBGroup.PROPERTY_NAMES;
		}
		
		public int getPropertyCount()
		{
			return DBGroup.FIELDCOUNT;
		}
		
		/// <summary>
		/// Recognised names are routed to the typed setter. Anything else logs a warning and
		/// returns this unchanged.
		/// </summary>
		public AppDBObject set(System.String name, System.String value)
		{
			if ("name".Equals(name))
			{
				setName(TypeConv.toString(value));
				return this;
			}
			else if ("domain".Equals(name))
			{
				setDomain(TypeConv.toString(value));
				return this;
			}
			else if ("ldapdn".Equals(name))
			{
				setLdapdn(TypeConv.toString(value));
				return this;
			}

			log().warn("Could not setProperty : " + name + "=" + value);
			return this;
		}
		
		/// <summary>
		/// An unknown name logs a warning and yields null.
		/// </summary>
		public System.String get(System.String name)
		{
			if ("name".Equals(name))
				return TypeConv.toString(getName());
			else if ("domain".Equals(name))
				return TypeConv.toString(getDomain());
			else if ("ldapdn".Equals(name))
				return TypeConv.toString(getLdapdn());

			log().warn("Could not getProperty : " + name);
			return null;
		}
		
		/// <summary>
		/// Uses the cached fields directly, so a field that was never loaded prints as null.
		/// </summary>
		public override System.String ToString()
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			buf.Append("id=" + "0x" + Helper.toHexString(id));
			buf.Append(", name=" + name);
			buf.Append(", domain=" + domain);
			buf.Append(", ldapdn=" + ldapdn);
			return buf.ToString();
		}
		
		private static System.String[] PROPERTY_NAMES = new System.String[]{"name", "domain", "ldapdn"};
		private DBRObject reader;
		private DBWObject writer;
		private int id;
		private bool initWriterDone;
		private DBCommitCallback commitCallback;
		private System.String name;
		private System.String domain;
		private System.String ldapdn;
	}
}
