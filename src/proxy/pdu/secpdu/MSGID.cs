/*
 * Extends the KEY layout with a second byte array: type byte 0x02, int request ID, protocol, from
 * and to strings, key, then msgID. read checks the type byte and parses the fields in exactly the
 * order write puts them. ToString prints both arrays through Helper.toHex.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class MSGID : BasePDU {
        public static byte ID_MSGTYPE = Helper.fromHex("02")[0];
        private byte[] MSGTYPE = Helper.fromHex("02");

        /// <summary>
        /// Written as an int with putInt; it is the first field after the type byte.
        /// </summary>
        private int requestID;

        private string protocol;

        private string from;

        private string to;

        private byte[] key;

        private byte[] msgID;

        public int getRequestID() {
            return(this.requestID);
        }

        public MSGID setRequestID(int requestID) {
            this.requestID = requestID;
            return(this);
        }

        public string getProtocol() {
            return(this.protocol);
        }

        public MSGID setProtocol(string protocol) {
            this.protocol = protocol;
            return(this);
        }

        public string getFrom() {
            return(this.from);
        }

        public MSGID setFrom(string from) {
            this.from = from;
            return(this);
        }

        public string getTo() {
            return(this.to);
        }

        public MSGID setTo(string to) {
            this.to = to;
            return(this);
        }

        public byte[] getKey() {
            return(this.key);
        }

        public MSGID setKey(byte[] key) {
            this.key = key;
            return(this);
        }

        public byte[] getMsgID() {
            return(this.msgID);
        }

        public MSGID setMsgID(byte[] msgID) {
            this.msgID = msgID;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            // Consumes the type byte first, so getInt lands on requestID.
            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            requestID = buf.getInt();
            protocol = buf.getString();
            from = buf.getString();
            to = buf.getString();
            // key and msgID are read back to back with the same argument 1 that write uses.
            // Because msgID follows key directly, any disagreement about how key is read would
            // also shift msgID.
            key = buf.getByteArray(1);
            msgID = buf.getByteArray(1);
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            buf.putInt(requestID);
            buf.putString(protocol);
            buf.putString(from);
            buf.putString(to);
            // The order key then msgID matches read, and both use argument 1.
            buf.putByteArray(key, 1);
            buf.putByteArray(msgID, 1);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("MSGID");
            b.Append(" requestID=[" + requestID + "]");
            b.Append(" protocol=[" + protocol + "]");
            b.Append(" from=[" + from + "]");
            b.Append(" to=[" + to + "]");
            // Both arrays go through Helper.toHex, because appending a byte[] to a string would
            // only give its type name.
            b.Append(" key=[" + Helper.toHex(key, true) + "]");
            b.Append(" msgID=[" + Helper.toHex(msgID, true) + "]");

            return b.ToString();
        }
    }

}
