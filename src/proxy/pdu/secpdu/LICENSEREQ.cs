/*
 * A message with an empty body, identified by the type byte 0x09. write emits that byte, and read
 * consumes one byte and checks it against MSGTYPE.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class LICENSEREQ : BasePDU {
        /// <summary>
        /// Public static byte, equal to MSGTYPE's only element.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("09")[0];
        private byte[] MSGTYPE = Helper.fromHex("09");

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            return this;
        }

        /// <summary>
        /// There are no fields to list, so the text is just the class name.
        /// </summary>
        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("LICENSEREQ");

            return b.ToString();
        }
    }

}
