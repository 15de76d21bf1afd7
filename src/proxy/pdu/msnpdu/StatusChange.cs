using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Status Change PDU.
	///  
    ///    This is just like initialStatus, however there isn't
    ///    a Transaction ID, so there's no reason to model a difference.
	/// </summary>
	public class StatusChange : BasePDU {
        private string status = null;
        private string buddyID = null;
        private string buddyFriendlyName = null;
        private string args = null;

        public MSNIMPDU impl = new MSNIMPDU();

        public StatusChange()
            : base()
        {
            // "NLN" has no transaction ID, so the argument indexes match InitialStatus with no
            // shift.
            impl.setTransactionIDEnabled(false);
            impl.setPayloadEnabled(false);
            impl.setCommand("NLN");
        }

        /// <summary>
        /// A getter method for the status.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the status.
        /// </returns>
        public string getStatus()
        {
            // The status is argument 0.
            status = impl.getArg(0);
            return status;
        }

        /// <summary>
        /// A setter method for the status
        /// </summary>
        /// <param name="status">
        ///       The status argument string. </param>
        /// <returns> The <code>StatusChange</code> object. </returns>
        public StatusChange setStatus(String status)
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
            // Index 1 is the buddy ID.
            buddyID = impl.getArg(1);
            return buddyID;
        }

        /// <summary>
        /// A setter method for the buddyID
        /// </summary>
        /// <param name="buddyID">
        ///       The buddyID argument string. </param>
        /// <returns> The <code>StatusChange</code> object. </returns>
        public StatusChange setBuddyID(String buddyID)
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
            // The returned name is decoded, and write encodes it again, so callers work with plain
            // text.
            return buddyFriendlyName;
        }

        /// <summary>
        /// A setter method for the buddyFriendlyName
        /// </summary>
        /// <param name="buddyFriendlyName">
        ///       The buddyFriendlyName argument string. </param>
        /// <returns> The <code>StatusChange</code> object. </returns>
        public StatusChange setBuddyFriendlyName(String buddyFriendlyName)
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
        public StatusChange setArgs(String args)
        {
            // A non-null args is written as given, and the name is not URL encoded.
            this.args = args;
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
            // Reading fills impl only. The name is decoded when its getter runs.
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
            // The arguments are written as status, buddy ID, encoded name, matching getter indexes
            // 0 to 2.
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
