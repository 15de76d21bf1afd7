using System;
using dorsalin.framework;
using dorsalin.log;
using dorsalin.net;
using dorsalin.proxy.archive;
using dorsalin.proxy.core;
using dorsalin.proxy.pdu.yimpdu;
using dorsalin.proxy.security;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;
using Constants = dorsalin.proxy.core.Constants;

namespace dorsalin.proxy.yim
{
	/// <summary>
	/// Yahoo Messenger PacketFactory: learns the account from the server's logon reply, reports the
	/// buddies' presence, and passes chat messages through the policy chain and Crypto.
	/// </summary>
	public class YIMPacketFactory : BasePacketFactory
	{
		private ListenerController m_controller;
		private Crypto m_transformer;
		private MsgArchive m_archive;
		private string m_userid = null;
		private bool m_announcedAcct = false;

		public YIMPacketFactory(ListenerController controller, Crypto transformer)
		{
			m_controller = controller;
			m_transformer = transformer;
			m_archive = m_transformer.getArchive();
		}

		/// <summary>
		/// Null until the server's logon reply has named the account.
		/// </summary>
		public override string getUserID()
		{
			return m_userid;
		}

		/// <summary>
		/// Reads one whole packet. Only chat messages are rebuilt; status packets from the server
		/// are read for presence and, like every other packet, forwarded as they came.
		/// </summary>
		public override PDU createProtocolPacket(Buffer buf, bool client, Ref flowArg, BoolRef forwardPDU)
		{
			int pos = buf.position();
			buf.affirmRemaining(YIMConstants.HEADER_LEN);
			int len = YIMConstants.HEADER_LEN + buf.getUShort(pos + YIMConstants.DATALEN_OFFSET);
			buf.affirmRemaining(len);
			int service = buf.getUShort(pos + YIMConstants.SERVICE_OFFSET);

			if (service != YIMConstants.SERVICE_MESSAGE && (client || !isStatusService(service)))
			{
				buf.skip(len);
				return null;
			}

			// The packet reads its pairs until its buffer ends, so it gets a copy of its own bytes.
			Packet pkt = (Packet)new Packet().read(Buffer.wrap(buf.getBytes(len)));
			if (service != YIMConstants.SERVICE_MESSAGE)
			{
				handleStatus(service, pkt);
				return null;
			}

			handleMessage(pkt, client);
			pkt.setDataLength((short)dataLength(pkt));
			return pkt;
		}

		private static bool isStatusService(int service)
		{
			return service == YIMConstants.SERVICE_LOGON || service == YIMConstants.SERVICE_LOGOFF
				|| service == YIMConstants.SERVICE_ISAWAY || service == YIMConstants.SERVICE_ISBACK
				|| service == YIMConstants.SERVICE_STATUS_UPDATE;
		}

		/// <summary>
		/// The first logon packet naming our own id logs the account in; every buddy entry (key 7,
		/// followed by its status 10 and custom text 19) is reported to the archive.
		/// </summary>
		private void handleStatus(int service, Packet pkt)
		{
			string buddy = null;
			int status = 0;
			string desc = "";
			for (int i = 0; i < pkt.getKeyValueCount(); i++)
			{
				KeyValue kv = pkt.getKeyValue(i);
				string key = kv.getKey();
				if (m_userid == null && service == YIMConstants.SERVICE_LOGON
					&& (key.Equals(YIMConstants.KEY_ID) || key.Equals(YIMConstants.KEY_FROM_SELF)))
				{
					login(kv.getValue());
				}
				else if (key.Equals(YIMConstants.KEY_BUDDY))
				{
					buddyStatus(service, buddy, status, desc);
					buddy = kv.getValue();
					status = 0;
					desc = "";
				}
				else if (key.Equals(YIMConstants.KEY_STATUS))
				{
					status = TypeConv.toInt(kv.getValue());
				}
				else if (key.Equals(YIMConstants.KEY_STATUS_MSG))
				{
					desc = kv.getValue();
				}
			}
			buddyStatus(service, buddy, status, desc);
		}

		private void buddyStatus(int service, string buddy, int status, string desc)
		{
			if (buddy == null || buddy.Length == 0 || m_userid == null)
				return;

			if (service == YIMConstants.SERVICE_LOGOFF)
			{
				m_archive.status(protocol(), m_userid, buddy, YIMConstants.STATUS_OFFLINE, "", true);
				return;
			}
			// A custom status is its own text, not one of the standard ones.
			if (status == YIMConstants.STATUS_CUSTOM)
				m_archive.status(protocol(), m_userid, buddy, desc, desc, false);
			else
				m_archive.status(protocol(), m_userid, buddy, YIMConstants.getStatus(status), desc, true);
			m_archive.setCandidateFriendlyName(protocol(), buddy, buddy);
		}

		private void login(string userid)
		{
			m_userid = userid;
			LookupCapability.cArchive().setRemoteAddr(protocol(), m_userid, m_remoteAddr);

			m_transformer.announceAccountHandler(protocol(), m_userid, m_uniqueID);
			m_announcedAcct = true;

			m_archive.status(protocol(), m_userid, m_userid, YIMConstants.STATUS_ONLINE, "", true);
			m_archive.setCandidateFriendlyName(protocol(), m_userid, m_userid);
			log().debug("userid=" + m_userid);
		}

		/// <summary>
		/// A packet may carry several messages (offline messages come batched), so each text (key
		/// 14) is transformed with the sender and recipient seen last before it.
		/// </summary>
		private void handleMessage(Packet pkt, bool client)
		{
			string from = null;
			string to = null;
			for (int i = 0; i < pkt.getKeyValueCount(); i++)
			{
				KeyValue kv = pkt.getKeyValue(i);
				string key = kv.getKey();
				if (key.Equals(YIMConstants.KEY_FROM_SELF) || key.Equals(YIMConstants.KEY_FROM))
					from = kv.getValue();
				else if (key.Equals(YIMConstants.KEY_TO))
					to = kv.getValue();
				else if (key.Equals(YIMConstants.KEY_MSG))
					kv.setValue(client ? transformClientMsg(to, kv.getValue()) : transformServerMsg(from, kv.getValue()));
			}
		}

		/// <summary>
		/// Transform a message from our client to the peer. Until the userid is known, messages
		/// pass through unchanged.
		/// </summary>
		private string transformClientMsg(string to, string msg)
		{
			if (m_userid == null || to == null)
				return msg;

			if (!isMessageAllowed(cYIMAllowConf(), protocol(), m_userid, to))
				return notAllowedIMMsg();

			if (isMessageBlockEnabled(protocol()) && m_archive.isYIMMessageBlocked(m_userid, msg))
				return blockedMsgContent();

			string newmsg = getContentPolicyChange(protocol(), m_userid, to, msg);
			if (newmsg != null)
				msg = newmsg;
			else
				msg = LookupCapability.cArchive().replace(msg);

			TransformResult tres = m_transformer.encryptMsg(protocol(), m_userid, to, msg);
			if (tres.isSecured())
				return tres.getMsg();
			if (newmsg == null && isSendSecureIMLink(protocol(), m_userid, to))
				return secureIMLink(protocol(), m_userid, to);
			if (isNotifExternalOnStateChange(protocol(), m_userid, to, tres))
				return externalNotifMsg(tres.isArchived()) + "  \r\n\r\n" + tres.getMsg();
			return tres.getMsg();
		}

		/// <summary>
		/// Transform a message from the peer to our client. Decryption runs before the block
		/// check, so the block rules see the plain text.
		/// </summary>
		private string transformServerMsg(string from, string msg)
		{
			if (m_userid == null || from == null)
				return msg;

			if (!isMessageAllowed(cYIMAllowConf(), protocol(), from, m_userid))
				return notAllowedIMMsg();

			TransformResult tres = m_transformer.decryptMsg(protocol(), from, m_userid, msg);
			if (isMessageBlockEnabled(protocol()) && m_archive.isYIMMessageBlocked(m_userid, tres.getMsg()))
				return blockedMsgContent();
			if (isNotifInternalOnStateChange(protocol(), from, m_userid, tres))
				return "  " + internalNotifMsg(tres) + "\r\n\r\n" + tres.getMsg();
			return tres.getMsg();
		}

		/// <summary>
		/// Each pair is its key and value in UTF-8, each followed by the two delimiter bytes.
		/// </summary>
		private static int dataLength(Packet pkt)
		{
			int n = 0;
			for (int i = 0; i < pkt.getKeyValueCount(); i++)
			{
				KeyValue kv = pkt.getKeyValue(i);
				n += Helper.getBytes(kv.getKey()).Length + Helper.getBytes(kv.getValue()).Length + 4;
			}
			return n;
		}

		public override bool isProcessingDone()
		{
			return false;
		}

		public override void dispose()
		{
			try
			{
				if (m_announcedAcct && m_userid != null)
					m_transformer.endAccountHandler(protocol(), m_userid, m_uniqueID);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Packets are checked whole with affirmRemaining, as in the AIM factory.
		/// </summary>
		public override bool isAutoIncrReadBuffer()
		{
			return false;
		}

		private string protocol()
		{
			return Constants.PROTO_YIM;
		}
	}
}
