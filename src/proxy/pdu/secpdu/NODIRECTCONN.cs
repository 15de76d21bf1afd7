/*
 * Encodes the type byte 0x11 followed by a protocol string and a user id string, and decodes the
 * same sequence after checking the type byte. The layout is identical to ACCTHANDLER, SNIFFACCT
 * and the other protocol/userid messages; the type byte is the only difference.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class NODIRECTCONN : BasePDU {
        /// <summary>
        /// Static counterpart of MSGTYPE; both must hold 0x11.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("11")[0];
        private byte[] MSGTYPE = Helper.fromHex("11");

        private string protocol;

        private string userid;

        public string getProtocol() {
            return(this.protocol);
        }

        public NODIRECTCONN setProtocol(string protocol) {
            this.protocol = protocol;
            return(this);
        }

        public string getUserid() {
            return(this.userid);
        }

        public NODIRECTCONN setUserid(string userid) {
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

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            // Writing protocol before userid is required, because read assigns the first string to
            // protocol.
            buf.put(MSGTYPE);
            buf.putString(protocol);
            buf.putString(userid);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("NODIRECTCONN");
            b.Append(" protocol=[" + protocol + "]");
            // A null userid is concatenated as an empty string, giving userid=[].
            b.Append(" userid=[" + userid + "]");

            return b.ToString();
        }
    }

}
