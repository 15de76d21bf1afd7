/*
 * Consists of the type byte 0x0D alone, written by write and checked by read. It has no fields,
 * and ToString gives just the class name.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class LICENSEOK : BasePDU {
        /// <summary>
        /// Static copy of the 0x0D byte that read compares against.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("0D")[0];
        private byte[] MSGTYPE = Helper.fromHex("0D");

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            // The message is one byte in total; nothing else is added to the buffer.
            buf.put(MSGTYPE);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("LICENSEOK");

            return b.ToString();
        }
    }

}
