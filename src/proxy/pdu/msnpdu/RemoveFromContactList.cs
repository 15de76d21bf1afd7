using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Remove From Contact List PDU.
	/// </summary>
    public class RemoveFromContactList : BasePDU, TransactionIDSupported
    {
        /// <summary>
        /// The PDU removes from the contact list "FL" only. There is no trailing "0", unlike
        /// AddToContactList.
        /// </summary>
        private static string FORWARDLIST_ID = "FL";
        private string buddyID = null;
        private string args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty RemoveFromContactList PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public RemoveFromContactList()
            : base()
        {
            // The command is "REM", shared with RemoveResponse.
            impl.setTransactionIDEnabled(true);
            impl.setPayloadEnabled(false);
            impl.setCommand("REM");
        }

        /// <summary>
        /// A getter method for the buddyID.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the buddyID.
        /// </returns>
        public string getBuddyID()
        {
            // Index 1 follows the "FL" list ID at index 0.
            buddyID = impl.getArg(1);
            return buddyID;
        }

        /// <summary>
        /// A setter method for the buddyID
        /// </summary>
        /// <param name="buddyID">
        ///       The buddyID argument string. </param>
        /// <returns> The <code>RemoveFromContactList</code> object. </returns>
        public RemoveFromContactList setBuddyID(String buddyID)
        {
            this.buddyID = buddyID;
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
        public RemoveFromContactList setArgs(String args)
        {
            // A non-null args replaces "FL" and the buddy ID when the PDU is written.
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
            // Reading fills impl. The buddyID field changes only when getBuddyID is called.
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

            // The arguments are written as "FL" then the buddy ID, which getBuddyID's index 1
            // relies on.
            impl.addArg(FORWARDLIST_ID);
            impl.addArg(buddyID);
            impl.write(buf);

            return this;
        }

        public override String ToString()
        {
            return impl.ToString();
        }
    }

}
