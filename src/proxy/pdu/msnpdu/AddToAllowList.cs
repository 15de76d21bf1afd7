using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Add To Allow List PDU.
	/// </summary>
    public class AddToAllowList : BasePDU, TransactionIDSupported
    {
        /// <summary>
        /// The list ID "AL" is the first argument, so the buddy ID and name are at indexes 1 and 2.
        /// </summary>
        private static string ALLOWLIST_ID = "AL";
        private string buddyID = null;
        private string buddyFriendlyName = null;
        private string args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty AddToAllowList PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public AddToAllowList()
            : base()
        {
            // The command is "ADD", the same as AddToContactList. Only the list ID differs, and no
            // trailing "0" is written.
            impl.setTransactionIDEnabled(true);
            impl.setPayloadEnabled(false);
            impl.setCommand("ADD");
        }

        /// <summary>
        /// A getter method for the buddyID.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the buddyID.
        /// </returns>
        public string getBuddyID()
        {
            // Index 1 follows the "AL" list ID.
            buddyID = impl.getArg(1);
            return buddyID;
        }

        /// <summary>
        /// A setter method for the buddyID
        /// </summary>
        /// <param name="buddyID">
        ///       The buddyID argument string. </param>
        /// <returns> The <code>AddToAllowList</code> object. </returns>
        public AddToAllowList setBuddyID(String buddyID)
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
            // The raw index 2 value is returned with no URL decoding.
            buddyFriendlyName = impl.getArg(2);
            return buddyFriendlyName;
        }

        /// <summary>
        /// A setter method for the buddyFriendlyName
        /// </summary>
        /// <param name="buddyFriendlyName">
        ///       The buddyFriendlyName argument string. </param>
        /// <returns> The <code>AddToAllowList</code> object. </returns>
        public AddToAllowList setBuddyFriendlyName(String buddyFriendlyName)
        {
            this.buddyFriendlyName = buddyFriendlyName;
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
        public AddToAllowList setArgs(String args)
        {
            // A non-null args replaces "AL" and the buddy fields when the PDU is written.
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
            // Reading only fills impl and does not check that the list is "AL".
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

            // The arguments are written as "AL", buddy ID, friendly name. Unlike the contact list
            // form, nothing follows the name.
            impl.addArg(ALLOWLIST_ID);
            impl.addArg(buddyID);
            // if the friendly name doesn't exist, use buddyID.
            if (buddyFriendlyName == null)
                buddyFriendlyName = buddyID;
            // A null friendly name falls back to the buddy ID, and that value is stored back into
            // the field.
            impl.addArg(buddyFriendlyName);
            impl.write(buf);

            return this;
        }

        public override String ToString()
        {
            return impl.ToString();
        }
    }

}
