/*
 * Serializes the type byte 0x0F, the protocol and userid strings, then an int syncTime, and parses
 * them back in that order after checking the type byte. It shares its first three parts with the
 * plain protocol/userid messages and only adds the trailing int.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class SYNCACCTHANDLER : BasePDU {
        public static byte ID_MSGTYPE = Helper.fromHex("0F")[0];
        private byte[] MSGTYPE = Helper.fromHex("0F");

        private string protocol;

        private string userid;

        /// <summary>
        /// Stored and sent as a plain int through putInt and getInt; no unit or range is applied
        /// here.
        /// </summary>
        private int syncTime;

        public string getProtocol() {
            return(this.protocol);
        }

        public SYNCACCTHANDLER setProtocol(string protocol) {
            this.protocol = protocol;
            return(this);
        }

        public string getUserid() {
            return(this.userid);
        }

        public SYNCACCTHANDLER setUserid(string userid) {
            this.userid = userid;
            return(this);
        }

        public int getSyncTime() {
            return(this.syncTime);
        }

        public SYNCACCTHANDLER setSyncTime(int syncTime) {
            this.syncTime = syncTime;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            protocol = buf.getString();
            userid = buf.getString();
            // The int comes last, so it is read only after both strings have been consumed. Moving
            // it requires the same move in write.
            syncTime = buf.getInt();
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            buf.putString(protocol);
            buf.putString(userid);
            buf.putInt(syncTime);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("SYNCACCTHANDLER");
            b.Append(" protocol=[" + protocol + "]");
            b.Append(" userid=[" + userid + "]");
            // Printed in decimal, for example syncTime=[60] after setSyncTime(60).
            b.Append(" syncTime=[" + syncTime + "]");

            return b.ToString();
        }
    }

}
