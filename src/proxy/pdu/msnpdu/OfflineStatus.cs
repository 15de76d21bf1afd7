using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Offline Status PDU.
	/// </summary>
	public class OfflineStatus : BasePDU {
        private String buddyID = null;
        private String args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty OfflineStatus PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public OfflineStatus()
            : base()
        {
            // "FLN" has no transaction ID, so the buddy ID is the first argument.
            impl.setTransactionIDEnabled(false);
            impl.setPayloadEnabled(false);
            impl.setCommand("FLN");
        }

        /// <summary> 
        /// A getter method for the buddyID.
        /// </summary>
        public string getBuddyID()
        {
            // Index 0 is the buddy ID because there is no transaction ID ahead of it.
            buddyID = impl.getArg(0);
            return buddyID;
        }

        /// <summary> 
        /// A setter method for the buddyID.
        /// </summary>
        /// <param name="buddyID">
        ///       The buddyID argument string.
        /// </param>
        /// <returns>
        ///       A self reference to maintain the stack object model.
        /// </returns>
        public OfflineStatus setBuddyID(String buddyID)
        {
            this.buddyID = buddyID;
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
        public OfflineStatus setArgs(String args)
        {
            // A non-null args replaces the buddy ID when the PDU is written.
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
            // Reading fills impl. buddyID is set only when its getter is called.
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
            // The only argument written is the buddy ID.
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
