using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Peer Left Switchboard PDU.
	/// </summary>
    public class PeerLeftSwitchboard : BasePDU
    {
        private String buddyID = null;
        private String args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty PeerLeftSwitchboard PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public PeerLeftSwitchboard()
            : base()
        {
            // "BYE" has no transaction ID, so the buddy ID is argument 0.
            impl.setTransactionIDEnabled(false);
            impl.setPayloadEnabled(false);
            impl.setCommand("BYE");
        }

        /// <summary> 
        /// A getter method for the buddyID.
        /// </summary>
        public string getBuddyID()
        {
            // Index 0 is the buddy ID, with no transaction ID ahead of it.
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
        public PeerLeftSwitchboard setBuddyID(String buddyID)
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
        public PeerLeftSwitchboard setArgs(String args)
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
            // Reading fills impl. buddyID is set only through its getter.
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
            // The buddy ID is the only argument written.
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
