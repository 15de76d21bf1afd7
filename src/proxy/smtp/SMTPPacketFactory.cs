using System;
using System.Collections;

using dorsalin.net;
using dorsalin.util;
using dorsalin.framework;
using dorsalin.proxy.core;
using dorsalin.proxy.security;

using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.smtp
{
	/// <summary>
	/// Watches an SMTP session line by line: the sending half of what POP3PacketFactory reads. It
	/// follows MAIL FROM, RCPT TO and DATA; when a proxy serves every recipient, it sends them a key
	/// through Crypto, writes the X-MailAegis-Sym header with one hex "recipient:msgid" line per
	/// recipient after the headers, and encrypts the body lines. Each message is archived as sent.
	/// </summary>
	public class SMTPPacketFactory : BasePacketFactory
	{
		private const string SYM_HEADER = "X-MailAegis-Sym";

		private ListenerController m_controller;
		private Crypto m_transformer;

		private bool m_quitSent = false;
		private bool m_processingDone = false;

		// per message state: envelope, then the message text after the server's 354
		private string m_from = null;
		private ArrayList m_rcpts = new ArrayList();
		private bool m_dataSent = false;
		private bool m_msgStarted = false;
		private bool m_msgHdrDone = false;
		private string m_subject = null;
		private byte[] m_encKey;

		public SMTPPacketFactory(ListenerController controller, Crypto transformer)
		{
			m_controller = controller;
			m_transformer = transformer;
		}

		public override string getUserID()
		{
			return ComponentRegistry.getRegisteredEmail();
		}

		public override PDU createProtocolPacket(Buffer buf, bool client, Ref flowArg, BoolRef forwardPDU)
		{
			LinePDU pdu = new LinePDU();
			pdu.read(buf);
			string line = pdu.getLine();

			if (!client)
			{
				// The reply to QUIT is the last line of the session.
				if (m_quitSent && line.StartsWith("221"))
				{
					m_processingDone = true;
				}
				// The message text follows only once the server has accepted DATA.
				if (m_dataSent && line.StartsWith("354"))
				{
					m_dataSent = false;
					m_msgStarted = true;
					m_msgHdrDone = false;
					m_subject = null;
					m_encKey = null;
				}
				return pdu;
			}

			if (m_msgStarted)
			{
				return messageLine(pdu, line);
			}

			string cmd = line.ToUpper();
			if (cmd.StartsWith("MAIL FROM:"))
			{
				m_from = address(line);
				m_rcpts.Clear();
				m_dataSent = false;
			}
			else if (cmd.StartsWith("RCPT TO:"))
			{
				m_rcpts.Add(address(line));
			}
			else if (cmd.Equals("DATA"))
			{
				m_dataSent = true;
			}
			else if (cmd.StartsWith("QUIT"))
			{
				m_quitSent = true;
			}
			return pdu;
		}

		/// <summary>
		/// One line of the message text. Sender and subject are taken from the headers the same way
		/// POP3PacketFactory takes them, so the key it asks for matches the one sent here.
		/// </summary>
		private PDU messageLine(LinePDU pdu, string line)
		{
			// A lone dot ends the message text (a dot-stuffed body line never equals it).
			if (line.Equals("."))
			{
				m_msgStarted = false;
				string to = Helper.join(Helper.toStringArray(m_rcpts), ",");
				m_transformer.getArchive().send(Constants.PROTO_MAIL,m_from,to,m_subject,(m_encKey!=null));
				return pdu;
			}

			if (m_msgHdrDone)
			{
				if (m_encKey != null)
				{
					pdu.setLine(m_transformer.encrypt(line,m_encKey));
				}
				return pdu;
			}

			string lower = line.ToLower();
			if (line.Length == 0)
			{
				m_msgHdrDone = true;
				return secureHeader(pdu);
			}
			else if (lower.StartsWith("subject"))
			{
				m_subject = line.Substring(line.IndexOf(':')+1).Trim();
			}
			else if (lower.StartsWith("from"))
			{
				int p = lower.LastIndexOf('<');
				if (p >= 0)
				{
					p++;
					int q = lower.LastIndexOf('>');
					if (q < p) q = lower.Length;
					m_from = lower.Substring(p,q-p).Trim();
				}
				else
				{
					p = lower.LastIndexOf(':')+1;
					m_from = lower.Substring(p).Trim();
				}
			}
			return pdu;
		}

		/// <summary>
		/// At the blank line that ends the headers: one key for the message is sent to every
		/// recipient, and when each of them got a message id the header and the id lines are
		/// written before the blank line's body. Mail to anyone no proxy serves passes in clear.
		/// </summary>
		private PDU secureHeader(LinePDU blank)
		{
			string[] rcpts = Helper.toStringArray(m_rcpts);
			if (rcpts.Length == 0)
			{
				return blank;
			}

			byte[] key = m_transformer.genKey();
			if (!m_transformer.sendKeyToRcpts(Constants.PROTO_MAIL,m_from,rcpts,key))
			{
				return blank;
			}
			Hashtable msgids = m_transformer.getMsgID(Constants.PROTO_MAIL,m_from,rcpts,key);
			if (msgids.Count < rcpts.Length)
			{
				return blank;
			}

			m_encKey = key;
			CatPDU cat = new CatPDU();
			cat.add(new LinePDU().setLine(SYM_HEADER+": "+rcpts.Length));
			cat.add(blank);
			for (int i=0; i<rcpts.Length; i++)
			{
				cat.add(new LinePDU().setLine(Helper.toHex(rcpts[i]+":"+msgids[rcpts[i]])));
			}
			return cat;
		}

		/// <summary>
		/// The address of a MAIL FROM or RCPT TO command: between the angle brackets when there are
		/// some, else the first word after the colon; lowercase.
		/// </summary>
		private static string address(string line)
		{
			string arg = line.Substring(line.IndexOf(':')+1).Trim();
			int p = arg.IndexOf('<');
			if (p >= 0)
			{
				int q = arg.IndexOf('>',p);
				arg = q > p ? arg.Substring(p+1,q-p-1) : arg.Substring(p+1);
			}
			else
			{
				arg = Helper.split(arg)[0];
			}
			return arg.Trim().ToLower();
		}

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
			return true;
		}
	}
}
