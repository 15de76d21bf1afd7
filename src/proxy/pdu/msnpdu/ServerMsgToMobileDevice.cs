/*
 * Wraps an MSNIMPDU that the constructor sets up for the PAG command, with a payload and no
 * transaction ID, and hands reading, writing, payload access and ToString to it. Arguments given
 * to setArgs are kept in a local field and copied into impl only when write runs.
 */
namespace dorsalin.proxy.pdu.msnpdu {
    using System;
    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.proxy.msn;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

    public class ServerMsgToMobileDevice : BasePDU {
        private string args;

        public MSNIMPDU impl = new MSNIMPDU();

        public ServerMsgToMobileDevice() {
            impl.setTransactionIDEnabled(false);
            impl.setPayloadEnabled(true);
            impl.setCommand("PAG");
        }

        public string getArgs() {
            return impl.getArgs();
        }

        /// <summary>
        /// Only stores the value. Until write copies it into impl, getArgs still returns impl's own
        /// arguments.
        /// </summary>
        public ServerMsgToMobileDevice setArgs(string args) {
            this.args = args;
            return this;
        }

        public byte[] getPayload() {
            return impl.getPayload();
        }

        public ServerMsgToMobileDevice setPayload(byte[] payload) {
            impl.setPayload(payload);
            return this;
        }

        public override PDU read(Buffer buf) {
            impl.read(buf);
            return this;
        }

        public override PDU write(Buffer buf) {
            if(args != null) {
                impl.setArgs(args).write(buf);

                return this;
            }

            impl.write(buf);
            return this;
        }

        public override String ToString() {
            return impl.ToString();
        }
    }
}
