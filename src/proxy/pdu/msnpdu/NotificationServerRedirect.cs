using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Notification Server Redirect PDU.  This stops
	///       the client from logging into the incorrect server at start up.
	/// </summary>
    public class NotificationServerRedirect : BasePDU , TransactionIDSupported
    {
        private static string NOTIF_REQ = "NS";
        private string socketAddress = null;
        private string args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty NotificationServerRedirect PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public NotificationServerRedirect()
            : base()
        {
            // The command is "XFR", the same as the switchboard classes. The "NS" first argument
            // is what marks this one as a redirect.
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
            // Index 1 is the address because index 0 is the "NS" literal that write adds first.
            socketAddress = impl.getArg(1);
            return socketAddress;
        }

        /// <summary>
        /// A setter method for the socket address
        /// </summary>
        /// <param name="socketAddress">
        ///       The socket address argument string. </param>
        /// <returns> The <code>NotificationServerRedirect</code> object. </returns>
        public NotificationServerRedirect setSocketAddress(String socketAddress)
        {
            this.socketAddress = socketAddress;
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
        public NotificationServerRedirect setArgs(String args)
        {
            // A non-null args replaces the "NS" plus address pair when the PDU is written.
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
            // Reading does not check that the first argument is "NS". It only fills impl.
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
            // The argument order is "NS" then the address, which matches getSocketAddress reading
            // index 1.
            impl.addArg(NOTIF_REQ);
            impl.addArg(socketAddress);
            impl.write(buf);

            return this;
        }

        public override String ToString()
        {
            return impl.ToString();
        }
    }

}
