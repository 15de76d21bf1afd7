using System;

using dorsalin.net;
using dorsalin.util;
using dorsalin.framework;
using dorsalin.proxy.core;
using dorsalin.proxy.protocol;
using dorsalin.proxy.security;

using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pop3
{
	/// <summary>
	/// Watches a POP3 session line by line. It records sender and subject for each retrieved
	/// message, swallows the crypto header lines after requesting keys for local accounts, and
	/// decrypts body lines when a key was obtained.
	/// </summary>
	public class POP3PacketFactory : BasePacketFactory
	{
		private ListenerController m_controller;
		private Crypto m_transformer;

		// because we use POP3 QUIT command to download all messages but then never send the OK response
		// its like we don't know if downloading process is finished or not
		// but when the QUIT command is sent we are pretty sure processing is done but we just need to wait until 
		// we receive OK to close this connection
		// till then we will just forward the data back to the source
		private bool m_quitSent = false;
		private bool m_processingDone = false;

		// state variables coming from LinePDU
		private bool m_msgStarted = false;
		// state variables for temporary buffering
		private bool m_msgHdrDone = false;											
		private string m_subject = null;
		private string m_from = null;
		// state variable to check whether we need to send our prepended addresses for decoding
		private int m_rcptMsgIDCount;
		// to allow decrypt function to determine if there's even a need to do mail body decryption
		private byte[] m_encKey;


		public POP3PacketFactory(ListenerController controller, Crypto transformer)
		{
			m_controller = controller;
			m_transformer = transformer;
		}

		public override string getUserID()
		{
			return ComponentRegistry.getRegisteredEmail();
		}
		
		/// <summary>
		/// Public entry point; always takes the non-debug path.
		/// </summary>
		public override PDU createProtocolPacket(Buffer buf, bool client, Ref flowArg, BoolRef forwardPDU)
		{
			return createProtocolPacket(buf,client,flowArg,forwardPDU,false);
		}


		/// <summary>
		/// With debug set, this parses through the non-debug path and logs the result prefixed by
		/// direction.
		/// </summary>
		private PDU createProtocolPacket(Buffer buf, bool client, Ref flowArg, BoolRef forwardPDU, bool debug)
		{
			if (debug)
			{
				PDU result = createProtocolPacket(buf,client,flowArg,forwardPDU,false);
				this.log().info((client ? "C: " : "S: ")+result.ToString());
				return result;
			}

			// Reading the LinePDU advances the buffer past one line.
			int pos = buf.position();
			LinePDU pdu = new LinePDU();
			pdu.read(buf);
			string line = pdu.getLine();
		
			// Any line read after QUIT marks processing done, since that line is taken to be the
			// reply to QUIT.
			if (m_quitSent)
			{
				// once the OK is processed we will know for sure that all POP3 processing is done
				m_processingDone = true;
			}

			if (client)
			{
				// Each RETR resets all per-message state, so nothing from the previous message
				// carries over.
				if (line.StartsWith("RETR"))
				{
					m_msgStarted = true;
					m_msgHdrDone = false;
					m_subject = null;
					m_from = null;
					m_rcptMsgIDCount = 0;
					m_encKey = null;
				}

				if (line.StartsWith("QUIT"))
				{
					m_quitSent = true;
				}
			}
			else 
			{
				if (m_msgStarted)
				{
					// A lone dot ends the multi-line POP3 response, so the message is archived
					// here. It is flagged as encrypted only if some key was obtained.
					if (line.Equals("."))
					{
						m_msgStarted = false;

						// log the message, its completely decrypted at this point
						m_transformer.getArchive().recv(Constants.PROTO_MAIL,m_from,getUserID(),m_subject,(m_encKey!=null));
					}
					else if (m_msgHdrDone)
					{
						// These lines follow the blank line that ends the headers. Their number
						// comes from the header counted below, so they are consumed before any
						// body line is treated as mail.
						if (m_rcptMsgIDCount > 0)
						{
							// each crypto header line holds a recipient address and a message id
							// this way for this POP3 listener case all the keys will be requested one by one
							line = dorsalin.util.Helper.strFromHex(line);

							// The last colon splits the address from the message id, so colons
							// inside the address part are kept.
							int p = line.LastIndexOf(':');
							string who = line.Substring(0,p).Trim();
							string msgid = line.Substring(p+1).Trim();
							
							// request key only if it is meant for a local acct
							if (cKDClientStore().isLocalAcct(Constants.PROTO_MAIL,who))
							{
								byte[] key = m_transformer.getKey(Constants.PROTO_MAIL, m_from, who, msgid);
								
								// A null key leaves any earlier key in place, so one successful
								// lookup among several recipients is enough.
								if (key != null)
								{
									m_encKey = key;
								}
							}							
							
							// regardless of the outcome of this we need to just swallow this line because it was a crypto header message
							// and not an actual mail header...
							
							// anyway we need to decrement the key count because we've already processed one of them
							m_rcptMsgIDCount--;

							// return the noop to avoid having the data forwarded to the client
							return new NoopPDU();
						}
						
						
						// Without a key, body lines pass through unchanged.
						if (m_encKey != null)
						{
							// its the body of a usual message
							line = m_transformer.decrypt(line,m_encKey);
							pdu.setLine(line); 
						}
					}
					else
					{
						// scan for message header info such as Subject: and from and count so that we can report this message to the server
						// before it even was written to disk just for recording purposes
						
						string orinline = line;
						// Header names are matched case-insensitively on a lowered copy. The
						// subject is taken from the original line to keep its case.
						line = line.ToLower();
						
						// An empty line ends the headers and switches to body handling.
						if (line.Length == 0)
						{
							this.log().debug("from: "+m_from+", subject: "+m_subject);
							m_msgHdrDone = true;
						}
						else if (line.StartsWith("subject")) 
						{
							m_subject = orinline.Substring(orinline.IndexOf(':')+1).Trim();
						}
						else if (line.StartsWith("from")) 
						{
							// For a "Name <addr>" form the address between the last angle brackets
							// is used. Otherwise everything after the last colon is used. The
							// stored sender is lowercase.
							int p = line.LastIndexOf('<');
							if (p >= 0)
							{
								p++;
								int q = line.LastIndexOf('>');
								if (q < p) q = line.Length;
								m_from = line.Substring(p,q-p).Trim();
							}
							else 
							{
								p = line.LastIndexOf(':')+1;
								m_from = line.Substring(p).Trim();
							}
						}
						else if (line.StartsWith("x-mailaegis-sym"))
						{
							// The value gives how many crypto header lines follow the headers.
							int p = line.LastIndexOf(':')+1;
							m_rcptMsgIDCount = TypeConv.toInt(line.Substring(p).Trim());
						}
					}
				}
			}			
			
			return pdu;
		}

		/// <summary>
		/// Stays false until a line has been read after the client sent QUIT.
		/// </summary>
		public override bool isProcessingDone()
		{
			return m_processingDone;
		}

		public override void dispose()
		{
		}

		/// <summary>
		/// Each LinePDU read advances the read buffer automatically.
		/// </summary>
		public override bool isAutoIncrReadBuffer()
		{
			// this will increment buffer for each LinePDU successfully read
			return true;
		}

	}

}
