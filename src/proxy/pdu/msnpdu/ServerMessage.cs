using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Server Message PDU.
	/// </summary>
	public class ServerMessage : BasePDU {
        private String from = null;
        private String args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty ServerMessage PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public ServerMessage()
            : base()
        {
            // "MSG" has no transaction ID but does carry a payload, and the sender is argument 0.
            impl.setTransactionIDEnabled(false);
            impl.setPayloadEnabled(true);
            impl.setCommand("MSG");
        }

        /// <summary> 
        /// A getter method for the sender.
        /// </summary>
        public String getFrom()
        {
            // Index 0 is the sender, because there is no transaction ID ahead of it.
            from = impl.getArg(0);
            return from;
        }

        /// <summary> 
        /// A setter method for the sender.
        /// </summary>
        /// <param name="from">
        ///       The sender argument string.
        /// </param>
        /// <returns>
        ///       A self reference to maintain the stack object model.
        /// </returns>
        public ServerMessage setFrom(String from)
        {
            this.from = from;
            return this;
        }

        /// <summary> 
        /// This method gets the Arguments as a string of arguments.
        /// </summary>
        public String getArgs()
        {
            // This returns impl's arguments, not the payload.
            return impl.getArgs();
        }

        /// <summary> 
        /// This method sets the Arguments to a string of arguments.
        /// </summary>
        /// <param name="args">
        ///       The arguments set to the header.  This is so that this
        ///       object can parse with collapsed arguments strings.
        /// </param>
        /// <returns>
        ///       A self reference to maintain the stack object model.
        /// </returns>
        public ServerMessage setArgs(String args)
        {
            // A non-null args replaces the sender argument. The payload stays in impl and is
            // written either way.
            this.args = args;
            return this;
        }

        /// <summary> 
        /// This method gets the payload.
        /// </summary>
        public byte[] getPayload()
        {
            // This returns the body held by impl, either as it was read or as set.
            return impl.getPayload();
        }

        /// <summary> 
        /// This method sets the payload.
        /// </summary>
        /// <param name="payload">
        ///       A <code>byte[]</code> object of the payload.
        /// </param>
        public ServerMessage setPayload(byte[] payload)
        {
            // The payload is stored in impl directly, so it applies on both write paths.
            impl.setPayload(payload);
            return this;
        }

        /// <summary> 
        /// The read method is passed a buffer so that it can
        /// read its PDU from it.
        /// </summary>
        /// <param name="buf">
        ///       The buffer that will be used.
        /// </param>
        public override PDU read(Buffer buf)
        {
            // Reading fills both the arguments and the payload in impl.
            impl.read(buf);
            return this;
        }


        /// <summary> 
        /// The write method is passed a buffer so that it can
        /// write the constructed PDU or the set arguments into it.
        /// </summary>
        /// <param name="buf">
        ///       The buffer that will be used.
        /// </param>
        public override PDU write(Buffer buf)
        {
            // if args is null use the set methods, otherwise use args
            if (args != null)
            {
                impl.setArgs(args).write(buf);
                return this;
            }
            // The sender is the only argument written, and the payload follows it through
            // impl.write.
            impl.addArg(from);
            impl.write(buf);
            return this;
        }

        public override String ToString()
        {
            return impl.ToString();
        }
    }

}
