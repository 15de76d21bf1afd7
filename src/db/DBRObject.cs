/*
 * Reads one stored record out of a shared IOBuffer. The constructor checks a leading reference,
 * then takes the record size, the type code and a table of field offsets relative to the position
 * just after the size. Each getter moves the buffer to that start plus the field's offset before
 * reading, so results do not depend on earlier reads.
 */
using System;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db {
	public class DBRObject {
		
		private IOBuffer m_buf;
		private int m_start;
		private int m_size;
		private int[] m_offset;
		private short m_type;
		private bool m_localEnc;
		
		public DBRObject( IOBuffer mbuf, int origRef, bool localEnc) {
			this.m_buf = mbuf;
			this.m_localEnc = localEnc;
			int ref1 = m_buf.getInt();
			if (ref1 != origRef) {
				throw new Exception("DBEX: Bad Reference from metadata to id. got=0x" +  Helper.toHexString(ref1) + ", expected=0x"+ Helper.toHexString(origRef));
			}
			m_size = mbuf.getInt();
			m_start = mbuf.position();
			m_type = m_buf.getShort();
			m_offset = mbuf.getUShortArray();
		}
		
		public int getID() {
			// Steps back over the reference and size ints; a reference at position 100 gives
			// m_start 108 and an ID of 100.
			return m_start - 4 - 4;
		}
		
		public int getTypeCode(){
			return m_type;
		}
		
		public int getFieldCount() {
			return m_offset.Length;
		}
		
		public String getString(int idx) {
			String str = m_localEnc ? Helper.toLocalString(getBytes(idx)) : Helper.toString(getBytes(idx));
			return str;
		}
  
		public bool getBoolean(int idx) {
			return getByte(idx)!=0;
		}
		
		public int getInt(int idx) {
			return m_buf.position(m_start + m_offset[idx]).getInt();
		}
		
		public byte getByte(int idx) {
			return m_buf.position(m_start + m_offset[idx]).get();
		}
		
		public long getLong(int idx) {
			return m_buf.position(m_start + m_offset[idx]).getLong();
		}
		
		public short getShort(int idx) {
			return m_buf.position(m_start + m_offset[idx]).getShort();
		}
		
		public byte[] getBytes(int idx) {
			// A field ends where the next one begins, and the last ends at m_size; offsets {6, 9}
			// with size 14 give lengths 3 and 5.
			int sizeIdx = idx==(m_offset.Length-1) ? m_size : m_offset[idx+1];
			return m_buf.position(m_start + m_offset[idx]).getBytes(sizeIdx - m_offset[idx] );
		}
	}

}
