using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Server Challenge Response PDU.  We need to string
	///       equal the fixed ID to a string here.
	/// </summary>
    public class ServerChallengeResponse : BasePDU, TransactionIDSupported
    {
        /// <summary>
        /// The write path always sends this string as the first argument.
        /// </summary>
        private static string FIXED_ID = "msmsgs@msnmsgr.com";
        private String args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty ServerChallengeResponse PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public ServerChallengeResponse()
            : base()
        {
            impl.setTransactionIDEnabled(true);
            // The payload is enabled, so the "QRY" command carries a body, set through setPayload,
            // after its arguments.
            impl.setPayloadEnabled(true);
            impl.setCommand("QRY");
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
        public ServerChallengeResponse setArgs(String args)
        {
            // A non-null args replaces FIXED_ID. The payload set on impl is still handled by
            // impl.write.
            this.args = args;
            return this;
        }

        /// <summary> 
        /// This method gets the transaction ID string
        /// </summary>
        public int getTransactionID()
        {
            return impl.getTransactionID();
        }

        /// <summary> 
        /// This method sets the transaction ID string
        /// </summary>
        public void setTransactionID(int transactionID)
        {
            impl.setTransactionID(transactionID);
        }

        /// <summary> 
        /// This method gets the payload.
        /// </summary>
        public byte[] getPayload()
        {
            // This returns the body held by impl, either as it was read or as set through
            // setPayload.
            return impl.getPayload();
        }

        /// <summary> 
        /// This method sets the payload.
        /// </summary>
        /// <param name="payload">
        ///       A <code>byte[]</code> object of the payload.
        /// </param>
        public ServerChallengeResponse setPayload(byte[] payload)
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
            // Reading fills the arguments and the payload in impl.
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
            // The fixed ID is the only argument. The challenge answer goes in the payload, not in
            // the arguments.
            impl.addArg(FIXED_ID);
            impl.write(buf);
            return this;
        }

        public override String ToString()
        {
            return impl.ToString();
        }
    }

}
