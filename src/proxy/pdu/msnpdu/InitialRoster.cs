using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Initial Roster PDU.
	/// </summary>
	public class InitialRoster : BasePDU , TransactionIDSupported {
        private string participantNumber = null;
        private string maxParticipants = null;
        private string buddyID = null;
        private string buddyFriendlyName = null;
        private string args = null;

        public MSNIMPDU impl = new MSNIMPDU();
        public InitialRoster()
            : base()
        {
            // "IRO" carries a transaction ID, and the roster fields start at index 0 after it.
            impl.setTransactionIDEnabled(true);
            impl.setPayloadEnabled(false);
            impl.setCommand("IRO");
        }

        /// <summary>
        /// A getter method for the participantNumber.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the participantNumber.
        /// </returns>
        public string getParticipantNumber()
        {
            // Index 0 is the participant number. It is kept as a string, not parsed to a number.
            participantNumber = impl.getArg(0);
            return participantNumber;
        }

        /// <summary>
        /// A setter method for the participantNumber
        /// </summary>
        /// <param name="participantNumber">
        ///       The participantNumber argument string. </param>
        /// <returns> The <code>InitialRoster</code> object. </returns>
        public InitialRoster setParticipantNumber(String participantNumber)
        {
            this.participantNumber = participantNumber;
            return this;
        }

        /// <summary>
        /// A getter method for the maxParticipants.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the maxParticipants.
        /// </returns>
        public string getMaxParticipants()
        {
            // Index 1 is the maximum number of participants, also kept as a string.
            maxParticipants = impl.getArg(1);
            return maxParticipants;
        }

        /// <summary>
        /// A setter method for the maxParticipants
        /// </summary>
        /// <param name="maxParticipants">
        ///       The maxParticipants argument string. </param>
        /// <returns> The <code>InitialRoster</code> object. </returns>
        public InitialRoster setMaxParticipants(String maxParticipants)
        {
            this.maxParticipants = maxParticipants;
            return this;
        }

        /// <summary>
        /// A getter method for the buddyID.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the buddyID.
        /// </returns>
        public string getBuddyID()
        {
            // Index 2 is the buddy ID, matching the third addArg in write.
            buddyID = impl.getArg(2);
            return buddyID;
        }

        /// <summary>
        /// A setter method for the buddyID
        /// </summary>
        /// <param name="buddyID">
        ///       The buddyID argument string. </param>
        /// <returns> The <code>InitialRoster</code> object. </returns>
        public InitialRoster setBuddyID(String buddyID)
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
            buddyFriendlyName = Helper.urlDecode(impl.getArg(3));
            // The name is read from index 3 and decoded. write encodes it, so the field holds
            // plain text.
            return buddyFriendlyName;
        }

        /// <summary>
        /// A setter method for the buddyFriendlyName
        /// </summary>
        /// <param name="buddyFriendlyName">
        ///       The buddyFriendlyName argument string. </param>
        /// <returns> The <code>InitialRoster</code> object. </returns>
        public InitialRoster setBuddyFriendlyName(String buddyFriendlyName)
        {
            // Pass the plain name here. write applies URL encoding.
            this.buddyFriendlyName = buddyFriendlyName;
            return this;
        }

        /// <summary>
        /// This returns impl's raw arguments, with the name still encoded.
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
        public InitialRoster setArgs(String args)
        {
            // A non-null args is written as given, without encoding the name.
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
            // Reading fills impl. Each field is set only when its getter is called.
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
            impl.addArg(participantNumber);
            // The arguments are written as participant number, max participants, buddy ID, encoded
            // name, matching getter indexes 0 to 3.
            impl.addArg(maxParticipants);
            impl.addArg(buddyID);
            // urlEncode receives the field even when it is null.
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
