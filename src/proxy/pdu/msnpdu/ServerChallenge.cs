using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Server Challenge PDU.
	/// </summary>
    public class ServerChallenge : BasePDU, TransactionIDSupported
    {
        private string challenge = null;
        private String args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty ServerChallenge PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public ServerChallenge()
            : base()
        {
            // "CHL" carries a transaction ID, and the challenge is the only typed argument.
            impl.setTransactionIDEnabled(true);
            impl.setPayloadEnabled(false);
            impl.setCommand("CHL");
        }

        /// <summary>
        /// A getter method for the challenge.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the challenge.
        /// </returns>
        public string getChallenge()
        {
            // Index 0 is the challenge, which comes right after the transaction ID.
            challenge = impl.getArg(0);
            return challenge;
        }

        /// <summary>
        /// A setter method for the challenge
        /// </summary>
        /// <param name="challenge">
        ///       The challenge argument string. </param>
        /// <returns> The <code>ServerChallenge</code> object. </returns>
        public ServerChallenge setChallenge(String challenge)
        {
            this.challenge = challenge;
            return this;
        }

        /// <summary> 
        /// This method gets the Arguments as a string of arguments.
        /// </summary>
        public String getArgs()
        {
            // This returns impl's arguments as they were read.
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
        public ServerChallenge setArgs(String args)
        {
            // A non-null args replaces the challenge when the PDU is written.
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
            // Reading fills impl. challenge is set only when its getter is called.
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
            // The challenge is written as the single argument.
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
