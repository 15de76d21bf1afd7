/*
 * A message with no body: write emits only the type byte 0x07, and read only consumes and checks
 * it.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class LICENSEINVALID : BasePDU {
        public static byte ID_MSGTYPE = Helper.fromHex("07")[0];
        private byte[] MSGTYPE = Helper.fromHex("07");

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            // Exactly MSGTYPE.Length bytes, one here, are taken from the buffer; any bytes after
            // it remain unread.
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
            b.Append("LICENSEINVALID");

            return b.ToString();
        }
    }

}
