/*
 * Carries a bool, mandatory, and a string, message, after the type byte 0x0B. write emits the type
 * byte, the bool and the string; read checks the type byte and takes the bool before the string.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class UPGRADE : BasePDU {
        /// <summary>
        /// Static copy of 0x0B that must stay equal to MSGTYPE.
        /// </summary>
        public static byte ID_MSGTYPE = Helper.fromHex("0B")[0];
        private byte[] MSGTYPE = Helper.fromHex("0B");

        private bool mandatory;

        private string message;

        public bool getMandatory() {
            return(this.mandatory);
        }

        public UPGRADE setMandatory(bool mandatory) {
            this.mandatory = mandatory;
            return(this);
        }

        public string getMessage() {
            return(this.message);
        }

        public UPGRADE setMessage(string message) {
            this.message = message;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            // getBoolean must run before getString, because write puts the bool first.
            mandatory = buf.getBoolean();
            message = buf.getString();
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            buf.putBoolean(mandatory);
            buf.putString(message);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("UPGRADE");
            // Concatenating a bool gives True or False, so a mandatory upgrade prints as
            // mandatory=[True].
            b.Append(" mandatory=[" + mandatory + "]");
            b.Append(" message=[" + message + "]");

            return b.ToString();
        }
    }

}
