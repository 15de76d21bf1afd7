using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Add To Contact List PDU.
	/// </summary>
	public class AddToContactList : BasePDU, TransactionIDSupported
    {
        /// <summary>
        /// The list ID "FL" is written as the first argument, so the getters below start at index
        /// 1.
        /// </summary>
        private static string FORWARDLIST_ID = "FL";
        /// <summary>
        /// This string is written as the last argument, after the friendly name, on every PDU built
        /// from fields.
        /// </summary>
        private static string FORWARDLIST_ID_IND = "0";
        private string buddyID = null;
        private string buddyFriendlyName = null;
        private string args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty AddToContactList PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public AddToContactList()
            : base()
        {
            // The command is "ADD", shared with AddToAllowList and AddResponse. The list ID
            // argument is what separates contact list from allow list.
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
            // Index 1 follows the "FL" list ID at index 0.
            buddyID = impl.getArg(1);
            return buddyID;
        }

        /// <summary>
        /// A setter method for the buddyID
        /// </summary>
        /// <param name="buddyID">
        ///       The buddyID argument string. </param>
        /// <returns> The <code>AddToContactList</code> object. </returns>
        public AddToContactList setBuddyID(String buddyID)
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
            // Index 2 is read as it came from the buffer. Unlike InitialStatus, no URL decoding is
            // done here.
            buddyFriendlyName = impl.getArg(2);
            return buddyFriendlyName;
        }

        /// <summary>
        /// A setter method for the buddyFriendlyName
        /// </summary>
        /// <param name="buddyFriendlyName">
        ///       The buddyFriendlyName argument string. </param>
        /// <returns> The <code>AddToContactList</code> object. </returns>
        public AddToContactList setBuddyFriendlyName(String buddyFriendlyName)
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
        public AddToContactList setArgs(String args)
        {
            // A non-null args overrides the buddy fields and both constants when the PDU is
            // written.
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
            // Reading fills impl only. The buddy fields are updated only when their getters are
            // called.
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

            // The arguments are written as "FL", buddy ID, friendly name, "0". The getters depend
            // on this order.
            impl.addArg(FORWARDLIST_ID);
            impl.addArg(buddyID);
            // if the friendly name doesn't exist, use buddyID.
            if (buddyFriendlyName == null)
                buddyFriendlyName = buddyID;
            // If no friendly name was set, the buddy ID is used in its place. The field itself is
            // overwritten, so a later write sends the ID as the name too.
            impl.addArg(buddyFriendlyName);
            impl.addArg(FORWARDLIST_ID_IND);
            impl.write(buf);

            return this;
        }

        public override String ToString()
        {
            return impl.ToString();
        }
    }

}
