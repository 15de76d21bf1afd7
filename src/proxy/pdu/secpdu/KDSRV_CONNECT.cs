/*
 * Handles a message holding one string, uniqueID, after the type byte 0x04. write puts the type
 * byte and then the string; read passes the type-byte comparison to affirm and then takes the
 * string.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class KDSRV_CONNECT : BasePDU {
        /// <summary>
        /// Static copy of the 0x04 byte. It has to equal MSGTYPE[0] so that checks made without an
        /// instance agree with read.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("04")[0];
        private byte[] MSGTYPE = Helper.fromHex("04");

        private string uniqueID;

        public string getUniqueID() {
            return(this.uniqueID);
        }

        public KDSRV_CONNECT setUniqueID(string uniqueID) {
            this.uniqueID = uniqueID;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            // After the type byte, the rest of the message is this one string.
            uniqueID = buf.getString();
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            buf.putString(uniqueID);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("KDSRV_CONNECT");
            b.Append(" uniqueID=[" + uniqueID + "]");

            return b.ToString();
        }
    }

}
