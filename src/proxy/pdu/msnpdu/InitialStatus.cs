using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Initial Status PDU.
	/// </summary>
	public class InitialStatus : BasePDU , TransactionIDSupported {
        private string status = null;
        private string buddyID = null;
        private string buddyFriendlyName = null;
        private string args = null;

        public MSNIMPDU impl = new MSNIMPDU();
        public InitialStatus()
            : base()
        {
            // "ILN" carries a transaction ID, which is the only difference from StatusChange
            // ("NLN").
            impl.setTransactionIDEnabled(true);
            impl.setPayloadEnabled(false);
            impl.setCommand("ILN");
        }

        /// <summary>
        /// A getter method for the status.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the status.
        /// </returns>
        public string getStatus()
        {
            // The status is argument 0, ahead of the buddy ID and name.
            status = impl.getArg(0);
            return status;
        }

        /// <summary>
        /// A setter method for the status
        /// </summary>
        /// <param name="status">
        ///       The status argument string. </param>
        /// <returns> The <code>InitialStatus</code> object. </returns>
        public InitialStatus setStatus(String status)
        {
            this.status = status;
            return this;
        }

        /// <summary>
        /// A getter method for the buddyID.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the buddyID.
        /// </returns>
        public string getBuddyID()
        {
            // Index 1 is the buddy ID, matching the second addArg in write.
            buddyID = impl.getArg(1);
            return buddyID;
        }

        /// <summary>
        /// A setter method for the buddyID
        /// </summary>
        /// <param name="buddyID">
        ///       The buddyID argument string. </param>
        /// <returns> The <code>InitialStatus</code> object. </returns>
        public InitialStatus setBuddyID(String buddyID)
        {
            this.buddyID = buddyID;
            return this;
        }

        /// <summary>
        /// A getter method for the buddyFriendlyName.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the buddyFriendlyName.
        /// </returns>
        public string getBuddyFriendlyName()
        {
            // decode value from URL encoding
            buddyFriendlyName = Helper.urlDecode(impl.getArg(2));
            // The getter returns the decoded name, while write encodes it. The fields therefore
            // hold plain text, and the wire holds the encoded form.
            return buddyFriendlyName;
        }

        /// <summary>
        /// A setter method for the buddyFriendlyName
        /// </summary>
        /// <param name="buddyFriendlyName">
        ///       The buddyFriendlyName argument string. </param>
        /// <returns> The <code>InitialStatus</code> object. </returns>
        public InitialStatus setBuddyFriendlyName(String buddyFriendlyName)
        {
            // Pass the plain name here. write URL-encodes it, so passing an already-encoded name
            // encodes it twice.
            this.buddyFriendlyName = buddyFriendlyName;
            return this;
        }

        /// <summary>
        /// This returns impl's raw arguments, with the friendly name still URL-encoded.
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
        public InitialStatus setArgs(String args)
        {
            // A non-null args is written as given, without URL encoding the name.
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
            // Reading fills impl. Decoding happens only when getBuddyFriendlyName is called.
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

            // URL encode the friendly name before writing.
            impl.addArg(status);
            // The arguments are written as status, buddy ID, encoded name, and the getters'
            // indexes 0 to 2 depend on this order.
            impl.addArg(buddyID);
            // A null name is still passed to urlEncode. What that returns depends on Helper.
            impl.addArg(Helper.urlEncode(buddyFriendlyName));
            impl.write(buf);

            return this;
        }

        public override String ToString()
        {
            return impl.ToString();
        }
    }

}
