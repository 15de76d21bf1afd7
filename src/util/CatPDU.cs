/*
 * Composes several PDUs into one. read and write walk the added PDUs in insertion order, each
 * consuming or producing its own bytes, so both sides must add the same kinds of PDUs in the same
 * order.
 */
using System;
using System.Collections;

namespace dorsalin.util  {
    public class CatPDU : BasePDU {
        private ArrayList m_list = new ArrayList();

        public CatPDU add(PDU pdu) { m_list.Add(pdu); return this; }
        public CatPDU clear() { m_list.Clear(); return this; }

        /// <summary>
        /// Reads into the instances already added, so they must be prepared, e.g. sized,
        /// beforehand.
        /// </summary>
        public override PDU read(Buffer buf) {
            int len = m_list.Count;
            for (int i=0; i<len; ++i) {
                PDU pdu = (PDU)m_list[i];
                pdu.read(buf);
            }
            return this;
        }

        public override PDU write(Buffer buf) {
            int len = m_list.Count;
            for (int i=0; i<len; ++i) {
                PDU pdu = (PDU)m_list[i];
                pdu.write(buf);
            }
            return this;
        }

        public override String ToString() {
            return "size=" + m_list.Count;
        }
    } // CatPDU  
} // namespace
