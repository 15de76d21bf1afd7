/*
 * Sends one int, days, after the type byte 0x06; read checks the byte and takes the int with
 * getInt. For example, setDays(30) followed by write puts 0x06 and then 30 through putInt.
 */
namespace dorsalin.proxy.pdu.secpdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class LICENSEEXPIRE : BasePDU {
        public static byte ID_MSGTYPE = Helper.fromHex("06")[0];
        private byte[] MSGTYPE = Helper.fromHex("06");

        private int days;

        public int getDays() {
            return(this.days);
        }

        public LICENSEEXPIRE setDays(int days) {
            this.days = days;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
            // The whole body is one int, read right after the type-byte check, just as write puts
            // it right after MSGTYPE.
            days = buf.getInt();
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(MSGTYPE);
            buf.putInt(days);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("LICENSEEXPIRE");
            // Printed in decimal, for example days=[30].
            b.Append(" days=[" + days + "]");

            return b.ToString();
        }
    }

}
