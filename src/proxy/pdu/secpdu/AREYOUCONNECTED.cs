/*
 * Carries a protocol and a user id behind the type byte 0x10. ACCTHANDLER and several other secpdu
 * messages use the same layout, so only this byte tells them apart. write lays out the type byte,
 * protocol and userid, and read expects exactly that order.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class AREYOUCONNECTED : BasePDU {
        /// <summary>
        /// Static form of the 0x10 type byte for callers that have no instance. Keep it in step
        /// with MSGTYPE.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("10")[0];
        private byte[] MSGTYPE = Helper.fromHex("10");

        private string protocol;

        private string userid;

        public string getProtocol() {
            return(this.protocol);
        }

        public AREYOUCONNECTED setProtocol(string protocol) {
            this.protocol = protocol;
            return(this);
        }

        public string getUserid() {
            return(this.userid);
        }

        public AREYOUCONNECTED setUserid(string userid) {
            this.userid = userid;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            // Because the field layout matches other messages, this comparison is the only step in
            // read that differs between them.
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
            b.Append("AREYOUCONNECTED");
            b.Append(" protocol=[" + protocol + "]");
            b.Append(" userid=[" + userid + "]");

            return b.ToString();
        }
    }

}
