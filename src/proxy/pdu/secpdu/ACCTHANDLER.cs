/*
 * Encodes and decodes a message made of one type byte, 0x03, followed by a protocol string and a
 * user id string. read checks the type byte before parsing, and write emits the same fields in the
 * same order, so the two methods must change together.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class ACCTHANDLER : BasePDU {
        /// <summary>
        /// Static copy of the type byte, usable without an instance. It has to stay equal to
        /// MSGTYPE, which read checks and write emits.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("03")[0];
        private byte[] MSGTYPE = Helper.fromHex("03");

        private string protocol;

        private string userid;

        public string getProtocol() {
            return(this.protocol);
        }

        public ACCTHANDLER setProtocol(string protocol) {
            this.protocol = protocol;
            return(this);
        }

        public string getUserid() {
            return(this.userid);
        }

        public ACCTHANDLER setUserid(string userid) {
            this.userid = userid;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            // The type byte is consumed and compared before any string is read, which leaves the
            // buffer positioned on the protocol field.
            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            protocol = buf.getString();
            userid = buf.getString();
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            buf.putString(protocol);
            buf.putString(userid);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("ACCTHANDLER");
            b.Append(" protocol=[" + protocol + "]");
            b.Append(" userid=[" + userid + "]");

            return b.ToString();
        }
    }

}
