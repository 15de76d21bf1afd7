using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Add Response PDU.
	/// </summary>
    public class AddResponse : BasePDU, TransactionIDSupported
    {
        private String args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty AddResponse PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public AddResponse()
            : base()
        {
            // This is the server's "ADD" reply. It has no typed fields, so its arguments can only
            // be reached through getArgs.
            impl.setTransactionIDEnabled(true);
            impl.setPayloadEnabled(false);
            impl.setCommand("ADD");
        }

        /// <summary> 
        /// This method gets the Arguments as a string of arguments.
        /// </summary>
        public String getArgs()
        {
            // This returns impl's arguments, which are filled by read.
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
        public AddResponse setArgs(String args)
        {
            // Only a non-null value set here adds arguments when the PDU is written.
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
            // The reply is read as a whole into impl, with no per-argument parsing.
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
            // With no args set, this writes only the command and transaction ID, plus anything
            // impl already held from an earlier read.
            impl.write(buf);

            return this;
        }

        public override String ToString()
        {
            return impl.ToString();
        }
    }

}
