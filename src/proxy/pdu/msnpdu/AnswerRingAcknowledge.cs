using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu {

	/// <summary>
	///       This class models the Answer Rining PDU.  An acknowleding PDU, that
	///       responds to virtually any client request with ok.
	/// </summary>
    public class AnswerRingAcknowledge : BasePDU , TransactionIDSupported
    {
        private static string OK = "OK";
        private string args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        public AnswerRingAcknowledge()
            : base()
        {
            // This uses the same "ANS" command as AnswerRing. The two are told apart only by their
            // arguments, not by the command.
            impl.setTransactionIDEnabled(true);
            impl.setPayloadEnabled(false);
            impl.setCommand("ANS");
        }

        /// <summary> 
        /// This method gets the Arguments as a string of arguments.
        /// </summary>
        public String getArgs()
        {
            // This returns impl's arguments, not the args field set below. After a read it
            // reflects what was parsed from the buffer.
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
        public AnswerRingAcknowledge setArgs(String args)
        {
            // A non-null value here replaces the default "OK" argument when the PDU is written.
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
            // Reading does not check that the incoming argument is "OK". Whatever follows the
            // command is kept in impl as it was read.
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

            // The default reply has a single argument, "OK", written after the transaction ID.
            impl.addArg(OK);
            impl.write(buf);

            return this;
        }
        public override String ToString()
        {
            return impl.ToString();
        }
    }

}
