/*
 * Text PDU of the MSN protocol: one LF-terminated header line of space-separated tokens holding a
 * command, an optional transaction ID and the arguments. When a payload is carried, the line ends
 * with a byte count and that many raw bytes follow it. The two enable flags must be set before
 * read or write, since they decide which tokens are taken as the ID and as the length. Arguments
 * are kept as a list that setArgs, addArg and addArgs fill from Helper.split.
 */
using System;
using System.Text;

using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.msn {

	public
	class MSNIMPDU : BasePDU {
		/**
		 * A command is responsible for the functions that the PDU carries out. 
		 */
		String command;
    
		/**
		 * Encapsulates the message sequence of the PDU. Commands that are sent
		 * from the client back to the NS have a transaction ID chosen by the
		 * client. When the server replies, it will use the same transaction ID. 
		 */
		int transactionID;

		byte[] payload;

		/// <summary>
		/// One entry per argument token; getArgs joins them with single spaces.
		/// </summary>
		System.Collections.ArrayList argList = new System.Collections.ArrayList();
		bool payloadEnabled = false;
		bool transactionIDEnabled = false;

		public string getArgs() 
		{ 
			StringBuilder buf = new StringBuilder();
			for(int i = 0, size = argList.Count; i < size; i++) 
			{
				if(i != 0) buf.Append(" ");
				buf.Append(argList[i]);
			}
			return buf.ToString();
		}
		
		/// <summary>
		/// Replaces every argument with the tokens that Helper.split yields for args.
		/// </summary>
		public MSNIMPDU setArgs(String args) 
		{ 
			argList.Clear();
			addArg(args);
			return this; 
        }
        
        public MSNIMPDU addArgs(string[] args)
	    {
	    	for(int i = 0; i < args.Length; i++)
	    		argList.Add(args[i]);
	    	return this;
	    }
    
        public MSNIMPDU addArg(string s)
        {
		    return addArgs(Helper.split(s));
        }
      
        public String getArg(int idx)
        {
            return (string)argList[idx];
        }
      
        public MSNIMPDU setArgAt(int idx, String arg)
        {
            argList[idx] = arg;
            return this;
        }
    
		public int getArgCount() { return argList.Count; }
    
    
		public int getTransactionID() { return transactionID; }
		
		public MSNIMPDU setTransactionID(int transactionID) { this.transactionID = transactionID; return this; }
		
		public MSNIMPDU setTransactionIDEnabled(bool enabled) { transactionIDEnabled = enabled; return this; }
		public bool getTransactionIDEnabled() { return transactionIDEnabled; }
		
		public String getCommand() { return command; }
		
		public MSNIMPDU setCommand(String command) { this.command = command; return this; }
		
		public MSNIMPDU setPayloadEnabled(bool enabled) { payloadEnabled = enabled; return this; }
		public bool getPayloadEnabled() { return payloadEnabled; }
		
		public byte[] getPayload() { return payload; }
		
		public MSNIMPDU setPayload(byte[] payload) { this.payload = payload; return this; }

		
		public override PDU read(Buffer buf)
		{
			// Command and payload are reset first so that a failed read leaves no stale values
			// from an earlier PDU.
			command = null;
			payload = null;
			
			string line = BufHelper.readLineDelimLF(buf);
			string[] tok = Helper.split(line);

			affirm(tok.Length > 0, "failed to read command");
			command = tok[0];

			int i = 1;				// start of arg
			int len = tok.Length;	// arg size

			if(transactionIDEnabled)
			{
                affirm(tok.Length > 1, "failed to read transaction ID");
                transactionID = Helper.toInt(tok[1]);
                i = 2;
			}

			// With both flags on, the line "MSG 4 N 120" yields command MSG, transaction ID 4, one
			// argument N and 120 payload bytes read right after the line; the length token stays
			// out of the argument list.
			if(payloadEnabled)
			{
                affirm(tok.Length > i, "failed to read payload length");
                int payloadLen = Helper.toInt(tok[tok.Length - 1]);
                affirm(payloadLen >= 0, "invalid payload length");
                payload = buf.getBytes(payloadLen);
                len = tok.Length - 1;
            }
            
            // Arguments are cleared only after the payload is read, so a failing check above
            // leaves the previous argument list in place.
            argList.Clear();
			for(; i < len; i++)
			    argList.Add(tok[i]);

			return this;
		}

		public override PDU write(Buffer buf)
		{
			StringBuilder line = new StringBuilder();
			line.Append(command);
			
			if(transactionIDEnabled)
				line.Append(" ").Append(transactionID);
			
			line.Append(" ").Append(getArgs());
			
			if(payloadEnabled)
				line.Append(" ").Append(payload.Length);

			// The header line is trimmed at both ends before it is written, and when enabled the
			// payload bytes follow it directly.
			writeLine(buf, line.ToString().Trim()); // write message header line
			if(payloadEnabled) buf.put(payload);    // write message body

			return this;
		}

		public override string ToString()
		{
			StringBuilder buf = new StringBuilder();
			buf.Append(command);
			buf.Append(" ");

			// Follows the header layout for logging, but shows the payload only by its length.
			if(getTransactionIDEnabled())
				buf.Append(getTransactionID()).Append(" ");
			
			string args = getArgs();
			if(args.Length > 0)
				buf.Append(args).Append(" ");
			
			if(getPayloadEnabled())
				buf.Append(payload.Length);
			
			return buf.ToString();
		}
	}
}
