/*
 * Serializes the type byte 0x0C, then protocol and userid as buffer strings, and parses them back
 * in the same sequence after checking the type byte. ToString lists both fields in brackets after
 * the class name.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class ENDACCTHANDLER : BasePDU {
        /// <summary>
        /// Taken from the first byte of the same hex string as MSGTYPE, so both hold 0x0C.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("0C")[0];
        private byte[] MSGTYPE = Helper.fromHex("0C");

        private string protocol;

        private string userid;

        public string getProtocol() {
            return(this.protocol);
        }

        public ENDACCTHANDLER setProtocol(string protocol) {
            this.protocol = protocol;
            return(this);
        }

        public string getUserid() {
            return(this.userid);
        }

        public ENDACCTHANDLER setUserid(string userid) {
            this.userid = userid;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            protocol = buf.getString();
            userid = buf.getString();
            return this;
        }

        /// <summary>
        /// The order type byte, protocol, userid is what read expects. A new field has to be added
        /// at the same position in both methods.
        /// </summary>
        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            buf.putString(protocol);
            buf.putString(userid);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("ENDACCTHANDLER");
            b.Append(" protocol=[" + protocol + "]");
            b.Append(" userid=[" + userid + "]");

            return b.ToString();
        }
    }

}
