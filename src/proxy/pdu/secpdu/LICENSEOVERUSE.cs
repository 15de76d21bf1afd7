/*
 * Type byte 0x08 and nothing more: write puts that byte, and read takes one byte and passes its
 * comparison with MSGTYPE to affirm.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class LICENSEOVERUSE : BasePDU {
        /// <summary>
        /// Must match MSGTYPE; both are 0x08.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("08")[0];
        private byte[] MSGTYPE = Helper.fromHex("08");

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            // Since there are no fields, this comparison is the whole of the parsing.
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
            b.Append("LICENSEOVERUSE");

            return b.ToString();
        }
    }

}
