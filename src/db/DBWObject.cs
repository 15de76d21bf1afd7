using dorsalin.util;

namespace dorsalin.db
{
	/// <summary>
	/// Builds one binary record in memory and writes it into the shared buffer. setFieldCount must
	/// be called before any field setter.
	/// </summary>
	public class DBWObject
	{
		private	int	m_type;
		private	byte[][]	m_data;
		private	int	m_createdRef;
		int m_origRef;

		private IOBuffer m_buf;
		/// <summary>
		/// May be null. When it is present, it receives a reference to the newly written record.
		/// </summary>
		private IOBuffer m_assoc;	// if we have one

		/**
		 * 
		 * @param assoc an associated buffer, may be <code>null</code>.
		 * @param buf a buffer to use.
		 * @param origRef original object reference.
		 */
		public DBWObject(IOBuffer assoc, IOBuffer buf, int origRef)
		{
			m_buf     = buf;
			m_origRef = origRef;
			m_assoc   = assoc;
		}

		/**
		 * Sets the object's type code.
		 * @param typeCode the type code to be set.
		 * @return this object.
		 */
		public DBWObject setTypeCode(int typeCode)
		{
			// Only the low 16 bits are kept, because the type is written as a short.
			m_type	= (short) typeCode;
			return this;
		}

		/**
		 * Sets how many fields this object will have. Fields are 0-based, so
		 * the number of fields must be specified before setting the fields.
		 * @param fieldCount how many user-data fields this object will contain.
		 * @return this object.
		 */
		public DBWObject setFieldCount(int fieldCount)
		{
			// Replaces any earlier array, so every field has to be set again after this call.
			m_data	= new byte[fieldCount][];
			return this;
		}

		/**
		 * Stores the given <code>String</code> in the field specified by the index.
		 * The index is <code>0</code>-based.
		 * @param idx index of field to set.
		 * @param v the value to set in the field.
		 * @return this object.
		 */
		public DBWObject setString(int idx, string v)
		{
			// A null string is stored as an empty field of zero bytes.
			m_data[idx]	= (v == null) ? new byte[0] : Helper.getBytes(v);
			return this;
		}

		/**
		 * Sets the object's field at the given index to the given <code>boolean
		 * </code> value. The value will be serialized to <code>1</code> or <code>
		 * 0</code> and stored in a single byte. Field index is <code>0</code>-based.
		 * @param idx index of the field to set.
		 * @param v value of the field.
		 * @return this object.
		 */
		public DBWObject setBoolean(int idx, bool v)
		{
			m_data[idx]	= new byte[] {(byte)(v ? 1: 0)};
			return this;
		}

		/**
		 * Sets the object's field at the given index to the given <code>short</code>
		 * number.
		 * @param idx index of the field to set.
		 * @param v value of the field.
		 * @return this object.
		 */
		public DBWObject setShort(int idx, short v)
		{
			m_data[idx]	= Helper.getBytesFromShort(v);
			return this;
		}

		/**
		 * Sets the object's field at the given index to the given <code>int</code> number.
		 * @param idx index of the field to set.
		 * @param v value of the field.
		 * @return this object.
		 */
		public DBWObject setInt(int idx, int v)
		{
			m_data[idx]	= Helper.getBytesFromInt(v);
			return this;
		}

		/**
		 * Sets the object's field at the given index to the given <code>byte</code> value.
		 * @param idx index of the field to set.
		 * @param v value of the field.
		 * @return this object.
		 */
		public DBWObject setByte(int idx, byte v)
		{
			m_data[idx]	= new byte[] {v};
			return this;
		}

		/**
		 * Sets the object's field at the given index to the given <code>long</code>
		 * number.
		 * @param idx index of the field to set.
		 * @param v value of the field.
		 * @return this object.
		 */
		public DBWObject setLong(int idx, long v)
		{
			m_data[idx]	= Helper.getBytesFromLong(v);
			return this;
		}

		/**
		 * Sets the object's field at the given index to the given array of <code>
		 * byte</code> values. The data in the array will not be copied, so no changes
		 * should be made to the array until the object has been committed.
		 * @param idx index of the field to set.
		 * @param ba value of the field.
		 * @return this object.
		 */
		public DBWObject setBytes(int idx, byte[] ba)
		{
			// The array is stored by reference, so later changes to it alter the record until it
			// is written.
			m_data[idx]	= ba;
			return this;
		}

		/**
		 * Creates this DBObject at the end of the buffer.
		 */
		public DBWObject create()
		{
			// Appends the record after the current end of the buffer.
			return createAt( m_buf.size() );
		}

		/**
		 * A create() API that allows the caller to specify the ID of the new object
		 */
		public DBWObject createAt(int mid)
		{
			// Record layout: origRef (int), length (int), type (short), one offset short per
			// field, then the field bytes.
			Buffer	b	= Buffer.allocate().bigEndian().setAutoIncrEnabled(true);
			
			/* The following two are for "undelete" */
			b.putInt(m_origRef);
			// Written as 0 for now and overwritten at offset 4 once the size is known.
			b.putInt(0);			// placeholder for the length field

			/* number of 16-bit items to follow (i.e. + sizes of the data.. fields) */
			short[] itemSizes = new short[m_data.Length];
			// Offsets count from the type field. For example, with 5 fields the first data byte is
			// at 4 + 2*5 = 14; if field 0 holds 1 byte, field 1 starts at 15. Every m_data entry
			// must be non-null, or this throws.
			itemSizes[0] = (short) (4 + 2 * itemSizes.Length);	// offset to 1st data byte is after 4-byte integer and number of lengths
			for (int i=1; i<itemSizes.Length; ++i)
				itemSizes[i] = (short) (itemSizes[i-1] + m_data[i-1].Length);

			// The type must be written before the offset table, to match the base the offsets were
			// computed against.
			b.putShort((short)m_type);
			b.putShortArray( itemSizes );
			for (int i=0; i<m_data.Length; ++i)
				b.put(m_data[i]);

			/* Compute size up to now from buffer (after position's been bumped) */
			int sz = ((int) b.position()) - 8;	// subtract 4 for origRef and 4 for open-length
			
			/* Re-write the FIELD LENGTH in the buffer */
			b.putInt(4, sz);

			/* Go to insert point in the output buffer */
			m_buf.position(mid);

			/* Clear out the buffer! */
			b.flip().writeRemaining(m_buf);
			// Releases the temporary buffer after its bytes have been copied into m_buf.
			b.done();

			// Remembered so createdRef can report where the record was written.
			m_createdRef = mid;

			/* if we have an associated buffer, update it with forwarding reference */
			if (m_assoc != null)
				m_assoc.position( m_origRef + 1/*tag*/ + 4/*len*/ ).putInt( m_createdRef );

			return this;
		}

		/**
		 * Returns the reference of the newly created object. This method will not
		 * return a correct value if this object has not yet been committed using the
		 * <code>create</code> method.
		 * @return offset of the newly created object.
		 */
		public int createdRef()
		{
			// Returns 0 until create or createAt has run.
			return m_createdRef;
		}

		/**
		 * Returns the reference of the associated object.
		 * @return original reference of the object.
		 */
		public int assocRef()
		{
			return m_origRef;
		}
	}
}
