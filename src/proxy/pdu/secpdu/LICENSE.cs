/*
 * Holds two strings, license and version, behind the type byte 0x0A, written and read in that
 * order. read checks the type byte first, and ToString shows both values in brackets.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class LICENSE : BasePDU {
        /// <summary>
        /// Static copy of MSGTYPE's single byte, 0x0A; the two have to stay equal.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("0A")[0];
        private byte[] MSGTYPE = Helper.fromHex("0A");

        private string license;

        private string version;

        public string getLicense() {
            return(this.license);
        }

        public LICENSE setLicense(string license) {
            this.license = license;
            return(this);
        }

        public string getVersion() {
            return(this.version);
        }

        public LICENSE setVersion(string version) {
            this.version = version;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            // license comes before version in the buffer. Swapping these reads without swapping
            // the writes would exchange the two values.
            license = buf.getString();
            version = buf.getString();
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            // The type byte goes first, so a reader can check the message kind before touching the
            // strings.
            buf.put(MSGTYPE);
            buf.putString(license);
            buf.putString(version);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("LICENSE");
            b.Append(" license=[" + license + "]");
            b.Append(" version=[" + version + "]");

            return b.ToString();
        }
    }

}
