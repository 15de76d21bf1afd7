using System;
using dorsalin.proxy.msn;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.msnpdu
{
	/// <summary>
	///       This class models the Answer Ring PDU.  Returned from a server with
	///       a ring request, the client must email back the user on this PDU.  It is a
	///       snippit of the newer RINGING_USER pdu, so if we ever need to get the full
	///       PDU update the transaction code.
	/// </summary>
    public class AnswerRing : BasePDU , TransactionIDSupported
    {
        private string userID = null;
        private string challenge = null;
        private string sessionID = null;
        private string args = null;

        /// <summary>
        /// This object is the implementing class for the specialized class.
        /// </summary>
        public MSNIMPDU impl = new MSNIMPDU();

        /// <summary>
        /// Constructs an empty AnswerRing PDU.  Use this object
        ///     to write to the socket.
        /// </summary>
        public AnswerRing()
            : base()
        {
            // Transaction IDs are on and payload is off, so the command is written as "ANS", then
            // the transaction ID, then the arguments, with no body.
            impl.setTransactionIDEnabled(true);
            impl.setPayloadEnabled(false);
            impl.setCommand("ANS");
        }

        /// <summary>
        /// A getter method for the user ID.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the user ID.
        /// </returns>
        public string getUserID()
        {
            // The getter reads from impl rather than from the field. A value passed to setUserID
            // is not returned here until it has been written or read back through impl.
            userID = impl.getArg(0);
            return userID;
        }

        /// <summary>
        /// A setter method for the user ID.
        /// </summary>
        /// <param name="userID">
        ///       The argument string. </param>
        /// <returns> The <code>AnswerRing</code> object. </returns>
        public AnswerRing setUserID(String userID)
        {
            this.userID = userID;
            return this;
        }

        /// <summary>
        /// A getter method for the challenge.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the Challenge.
        /// </returns>
        public string getChallenge()
        {
            // The challenge is the second argument on the wire, after the user ID. Moving it means
            // changing both this index and the order in write.
            challenge = impl.getArg(1);
            return challenge;
        }

        /// <summary>
        /// A setter method for the challenge.
        /// </summary>
        /// <param name="challenge">
        ///       The argument string. </param>
        /// <returns> The <code>AnswerRing</code> object. </returns>
        public AnswerRing setChallenge(String challenge)
        {
            this.challenge = challenge;
            return this;
        }

        /// <summary>
        /// A getter method for the session ID.  
        /// </summary>
        /// <returns> A <code>String</code> object representing the session id.
        /// </returns>
        public string getSessionID()
        {
            // The session ID is the third argument, which matches the third addArg in write.
            sessionID = impl.getArg(2);
            return sessionID;
        }

        /// <summary>
        /// A setter method for the session ID.
        /// </summary>
        /// <param name="sessionID">
        ///       The argument string. </param>
        /// <returns> The <code>AnswerRing</code> object. </returns>
        public AnswerRing setSessionID(String sessionID)
        {
            this.sessionID = sessionID;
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
        public AnswerRing setArgs(String args)
        {
            // A non-null args overrides the separate setters. When write sees it, it ignores
            // userID, challenge and sessionID entirely.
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
            // Reading fills only impl. The private fields stay unchanged until a getter copies the
            // matching argument out of impl.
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
                // Only the collapsed argument string is written here. Fields set through the
                // setters are not used on this path.
                impl.setArgs(args).write(buf);
                return this;
            }
            // The arguments are appended to whatever impl already holds, so calling write twice on
            // the same object adds them a second time. A field left null is still passed to addArg
            // in its slot.
            impl.addArg(userID);
            impl.addArg(challenge);
            impl.addArg(sessionID);
            impl.write(buf);

            return this;
        }
        public override String ToString()
        {
            return impl.ToString();
        }
    }
}
