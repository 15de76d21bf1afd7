using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the SwitchBoard Response PDU.  The response to this PDU is obvious,
	///       however before the challenge is the type of authentication, to date the type is always
	///       CKI.
	/// </summary>
    public class SwitchBoardResponse : BasePDU, TransactionIDSupported
    {
        private static string SWITCHBOARD_REQ = "SB";
        private static string AUTHTYPE = "CKI";
        private string socketAddress = null;
        private string challenge = null;
        private string args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty SwitchBoardResponse PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public SwitchBoardResponse()
            : base()
        {
            // The command is "XFR", the same as SwitchBoardRequest and NotificationServerRedirect.
            // Those classes differ only in how many arguments they carry and in what order.
            impl.setTransactionIDEnabled(true);
            impl.setPayloadEnabled(false);
            impl.setCommand("XFR");
        }

        /// <summary>
        /// A getter method for the socket address.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the socket address.
        /// </returns>
        public string getSocketAddress()
        {
            // Index 1 is the address because index 0 holds the "SB" literal that write puts first.
            socketAddress = impl.getArg(1);
            return socketAddress;
        }

        /// <summary>
        /// A setter method for the socket address
        /// </summary>
        /// <param name="socketAddress">
        ///       The socket address argument string. </param>
        /// <returns> The <code>SwitchBoardResponse</code> object. </returns>
        public SwitchBoardResponse setSocketAddress(String socketAddress)
        {
            this.socketAddress = socketAddress;
            return this;
        }


        /// <summary>
        /// A getter method for the challenge.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the challenge string.
        /// </returns>
        public string getChallenge()
        {
            // Index 3 is the challenge because index 2 holds the auth type "CKI", which write
            // places between the address and the challenge.
            challenge = impl.getArg(3);
            return challenge;
        }

        /// <summary>
        /// A setter method for the challenge.
        /// </summary>
        /// <param name="challenge">
        ///       The challenge string. </param>
        /// <returns> The <code>SwitchBoardResponse</code> object. </returns>
        public SwitchBoardResponse setChallenge(String challenge)
        {
            this.challenge = challenge;
            return this;
        }

        /// <summary> 
        /// This method gets the Arguments as a string of arguments.
        /// </summary>
        public String getArgs()
        {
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
        public SwitchBoardResponse setArgs(String args)
        {
            // A non-null args overrides the address and challenge setters, and also the "SB" and
            // "CKI" constants, when the PDU is written.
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
        /// The read method is passed a buffer so that it can
        /// read its PDU from it.
        /// </summary>
        /// <param name="buf">
        ///       The buffer that will be used.
        /// </param>
        public override PDU read(Buffer buf)
        {
            // Reading only fills impl. Call getSocketAddress or getChallenge afterwards to pull
            // the values out.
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
            // The order "SB", address, "CKI", challenge is the layout that the getters' indexes 1
            // and 3 depend on.
            impl.addArg(SWITCHBOARD_REQ);
            impl.addArg(socketAddress);
            impl.addArg(AUTHTYPE);
            impl.addArg(challenge);
            impl.write(buf);

            return this;
        }

        public override String ToString()
        {
            return impl.ToString();
        }
    }

}
