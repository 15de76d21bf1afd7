/*
 * The smallest message in the family: the type byte 0x00 alone, with no fields. write adds that
 * byte and read checks it.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class PING : BasePDU {
        /// <summary>
        /// Static copy of the 0x00 byte.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("00")[0];
        private byte[] MSGTYPE = Helper.fromHex("00");

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            // One byte is read and compared; the rest of the buffer is left as it is.
            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("PING");

            return b.ToString();
        }
    }

}
