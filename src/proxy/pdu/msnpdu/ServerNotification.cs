/*
 * Follows the same wrapper pattern as ServerMsgToMobileDevice, but impl is set to the NOT command,
 * with the payload enabled and no transaction ID. Payload calls go straight to impl, while
 * arguments wait in the local args field until write.
 */
namespace dorsalin.proxy.pdu.msnpdu {
    using System;
    using dorsalin.features;
    using dorsalin.features.spi;
    using dorsalin.proxy.msn;
    using dorsalin.util;
    using Buffer = dorsalin.util.Buffer;

        public class ServerNotification : BasePDU {
            private string args;

            public MSNIMPDU impl = new MSNIMPDU();

            public ServerNotification() {
                impl.setTransactionIDEnabled(false);
                impl.setPayloadEnabled(true);
                impl.setCommand("NOT");
            }

            public string getArgs() {
                return impl.getArgs();
            }

            public ServerNotification setArgs(string args) {
                this.args = args;
                return this;
            }

            public byte[] getPayload() {
                return impl.getPayload();
            }

            public ServerNotification setPayload(byte[] payload) {
                impl.setPayload(payload);
                return this;
            }

            /// <summary>
            /// Parsing fills impl only and leaves args untouched. A value passed to setArgs earlier
            /// therefore still replaces the parsed arguments on the next write.
            /// </summary>
            public override PDU read(Buffer buf) {
                impl.read(buf);
                return this;
            }

            public override PDU write(Buffer buf) {
                // With no pending args, impl is written with whatever arguments it already holds,
                // for example those filled in by read.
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
