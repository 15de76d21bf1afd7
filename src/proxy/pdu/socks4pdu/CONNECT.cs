/*
 * Builds and parses a SOCKS4 request: version byte 4, command byte 1 for CONNECT, a port, four
 * IPv4 address bytes, then one zero byte that ends an empty user id. read checks the version, the
 * command and the trailing zero, and keeps the port and address. write emits the same parts in the
 * same order.
 */
namespace dorsalin.proxy.pdu.socks4pdu {
    using System;
    using System.Text;

    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class CONNECT : BasePDU {
        private byte[] delimBytes = null;

        private byte[] VERSION = Helper.fromHex("04");

        private byte[] CMDID = Helper.fromHex("01");

        /// <summary>
        /// Held as a signed short, so ports above 32767 must be passed as their 16-bit pattern;
        /// port 40000, for example, is set as -25536. Its byte order in the buffer is whatever
        /// putShort and getShort use.
        /// </summary>
        private short port;

        private byte IP0;

        private byte IP1;

        private byte IP2;

        private byte IP3;

        private byte[] NULL = Helper.fromHex("00");

        public short getPort() {
            return(this.port);
        }

        public CONNECT setPort(short port) {
            this.port = port;
            return(this);
        }

        public byte getIP0() {
            return(this.IP0);
        }

        public CONNECT setIP0(byte IP0) {
            this.IP0 = IP0;
            return(this);
        }

        public byte getIP1() {
            return(this.IP1);
        }

        public CONNECT setIP1(byte IP1) {
            this.IP1 = IP1;
            return(this);
        }

        public byte getIP2() {
            return(this.IP2);
        }

        public CONNECT setIP2(byte IP2) {
            this.IP2 = IP2;
            return(this);
        }

        public byte getIP3() {
            return(this.IP3);
        }

        public CONNECT setIP3(byte IP3) {
            this.IP3 = IP3;
            return(this);
        }

        public override PDU read(Buffer buf) {
            new UTF8Encoding();

            affirm(Helper.compare(buf.getBytes(VERSION.Length), VERSION), "failed to read VERSION");
            affirm(Helper.compare(buf.getBytes(CMDID.Length), CMDID), "failed to read CMDID");
            port = buf.getShort();
            IP0 = buf.getByte();
            IP1 = buf.getByte();
            IP2 = buf.getByte();
            IP3 = buf.getByte();
            // The zero byte is checked last. A request carrying a non-empty user id would have
            // other bytes at this point.
            affirm(Helper.compare(buf.getBytes(NULL.Length), NULL), "failed to read NULL");
            return this;
        }

        public override PDU write(Buffer buf) {
            new UTF8Encoding();

            buf.put(VERSION);
            buf.put(CMDID);
            buf.putShort(port);
            buf.putByte(IP0);
            buf.putByte(IP1);
            buf.putByte(IP2);
            buf.putByte(IP3);
            buf.put(NULL);
            return this;
        }

        public override String ToString() {
            StringBuilder b = new StringBuilder();
            // Unlike the secpdu messages, the output has no class name and starts with a space.
            // The byte fields print as decimal numbers.
            b.Append(" port=[" + port + "]");
            b.Append(" IP0=[" + IP0 + "]");
            b.Append(" IP1=[" + IP1 + "]");
            b.Append(" IP2=[" + IP2 + "]");
            b.Append(" IP3=[" + IP3 + "]");

            return b.ToString();
        }
    }

}
