/*
 * Carries a raw byte array as a PDU body. read fills the array given by setBytes or setSize and
 * write copies it out, both with no length prefix, so the reader must size the array before
 * reading.
 */
using System;

namespace dorsalin.util  {
    public class ByteArrayPDU : BasePDU {
        private byte[] m_ba = null;

        public ByteArrayPDU setBytes(byte[] ba) { m_ba = ba; return this; }
        public ByteArrayPDU setSize(int size) { m_ba = new byte[size]; return this; }
        public byte[] getBytes() { return m_ba; }

        public override PDU read(Buffer buf) {
            buf.get(m_ba);
            return this;
        }

        public override PDU write(Buffer buf) {
            buf.put(m_ba);
            return this;
        }

        public override String ToString() {
            return Helper.toString(m_ba);
        }
    } // ByteArrayPDU  
} // namespace
