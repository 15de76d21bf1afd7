/*
 * Reads and writes a message of the type byte 0x0E plus protocol and userid strings, in that
 * order. Apart from the type byte, its encoding is the same as ACCTHANDLER's. A buffer written
 * here therefore differs from an ACCTHANDLER buffer holding the same strings only in its first
 * byte.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class STRICTSECURITYPOLICY : BasePDU {
        /// <summary>
        /// Static copy of the 0x0E byte; keep it equal to MSGTYPE.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("0E")[0];
        private byte[] MSGTYPE = Helper.fromHex("0E");

        private string protocol;

        private string userid;

        public string getProtocol() {
            return(this.protocol);
        }

        public STRICTSECURITYPOLICY setProtocol(string protocol) {
            this.protocol = protocol;
            return(this);
        }

        public string getUserid() {
            return(this.userid);
        }

        public STRICTSECURITYPOLICY setUserid(string userid) {
            this.userid = userid;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            // The type byte is consumed before the strings, so getString starts at protocol.
            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            protocol = buf.getString();
            userid = buf.getString();
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            // Writes 0x0E, then protocol, then userid, the order that read relies on.
            buf.put(MSGTYPE);
            buf.putString(protocol);
            buf.putString(userid);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("STRICTSECURITYPOLICY");
            b.Append(" protocol=[" + protocol + "]");
            b.Append(" userid=[" + userid + "]");

            return b.ToString();
        }
    }

}
