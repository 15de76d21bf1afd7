/*
 * Carries a record that starts with the type byte 0x01, then an int request ID, three strings for
 * protocol, from and to, and finally a byte array key. read and write walk these fields in one
 * fixed order, and MSGID repeats this layout with one more byte array at the end.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class KEY : BasePDU {
        public static byte ID_MSGTYPE = Helper.fromHex("01")[0];
        private byte[] MSGTYPE = Helper.fromHex("01");

        /// <summary>
        /// A plain int copied through putInt and getInt. ToString prints it in decimal.
        /// </summary>
        private int requestID;

        private string protocol;

        private string from;

        private string to;

        private byte[] key;

        public int getRequestID() {
            return(this.requestID);
        }

        public KEY setRequestID(int requestID) {
            this.requestID = requestID;
            return(this);
        }

        public string getProtocol() {
            return(this.protocol);
        }

        public KEY setProtocol(string protocol) {
            this.protocol = protocol;
            return(this);
        }

        public string getFrom() {
            return(this.from);
        }

        public KEY setFrom(string from) {
            this.from = from;
            return(this);
        }

        public string getTo() {
            return(this.to);
        }

        public KEY setTo(string to) {
            this.to = to;
            return(this);
        }

        public byte[] getKey() {
            return(this.key);
        }

        public KEY setKey(byte[] key) {
            this.key = key;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            // The type byte is checked before the int, so the buffer sits on requestID when getInt
            // runs.
            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            requestID = buf.getInt();
            protocol = buf.getString();
            from = buf.getString();
            to = buf.getString();
            // The argument 1 is the same here as in write's putByteArray call. Changing it on one
            // side only would make read and write disagree about this array.
            key = buf.getByteArray(1);
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            buf.putInt(requestID);
            buf.putString(protocol);
            buf.putString(from);
            buf.putString(to);
            buf.putByteArray(key, 1);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("KEY");
            b.Append(" requestID=[" + requestID + "]");
            b.Append(" protocol=[" + protocol + "]");
            b.Append(" from=[" + from + "]");
            b.Append(" to=[" + to + "]");
            // The key is rendered through Helper.toHex, because appending a byte[] to a string
            // directly would only print its type name.
            b.Append(" key=[" + Helper.toHex(key, true) + "]");

            return b.ToString();
        }
    }

}
