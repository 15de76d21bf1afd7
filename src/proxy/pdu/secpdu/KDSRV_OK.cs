/*
 * Uses the same one-string layout as KDSRV_CONNECT, a uniqueID after a type byte, but with the
 * type byte 0x05. The check in read is what separates the two kinds.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class KDSRV_OK : BasePDU {
        /// <summary>
        /// Public static byte matching MSGTYPE; the two must change together.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("05")[0];
        private byte[] MSGTYPE = Helper.fromHex("05");

        private string uniqueID;

        public string getUniqueID() {
            return(this.uniqueID);
        }

        public KDSRV_OK setUniqueID(string uniqueID) {
            this.uniqueID = uniqueID;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            uniqueID = buf.getString();
            return this;
        }

        /// <summary>
        /// Emits 0x05 and then uniqueID through putString. A matching read sees the same two parts
        /// in that order.
        /// </summary>
        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            buf.putString(uniqueID);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("KDSRV_OK");
            b.Append(" uniqueID=[" + uniqueID + "]");

            return b.ToString();
        }
    }

}
