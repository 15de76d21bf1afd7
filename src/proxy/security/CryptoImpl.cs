using System;
using System.Collections;
using System.Text;

using dorsalin.util;
using dorsalin.proxy.archive;
using dorsalin.proxy.pdu.secpdu;
using dorsalin.security.crypto;

namespace dorsalin.proxy.security
{
	/// <summary>
	/// Archives and encrypts the text of messages. Each message gets a new key, which goes through
	/// the KD server to the proxy that announced the recipient; that proxy keeps it under a message
	/// id and the id comes back. The message then travels as
	/// ENCMSG_PREFIX*msgid*ciphertext, or for several recipients as
	/// MULTIDEST_ENCMSG_PREFIX*to1*msgid1*to2*msgid2*...*ciphertext, which the receiving proxy
	/// turns back into text with the key kept under its user's msgid. When no proxy serves a
	/// recipient, the text passes in clear. User ids are taken in lower case.
	/// </summary>
	public class CryptoImpl : LookupCapability, Crypto
	{
		public const int KEY_LEN = 21;

		public void announceAccountHandler(string protocol, string userid, string token)
		{
			// with the inline proxy off (passive inspection) this installation handles no account
			if (!cProxyConf().isEnabled())
				return;
			userid = id(userid);
			cKDClientStore().addLocalAcct(protocol, userid, token);
			cKDClient().send(new ACCTHANDLER().setProtocol(protocol).setUserid(userid));
		}

		public void endAccountHandler(string protocol, string userid, string token)
		{
			userid = id(userid);
			// only the handler that announced the account (same token) ends it
			if (cKDClientStore().removeLocalAcct(protocol, userid, token))
				cKDClient().send(new ENDACCTHANDLER().setProtocol(protocol).setUserid(userid));
		}

		public TransformResult decryptMsg(string protocol, string from, string userid, string msg)
		{
			return decryptMsg(protocol, from, userid, null, msg);
		}

		/// <summary>
		/// The key is looked up for userid, the account this proxy serves; the multi-recipient form
		/// names each recipient's msgid, so the others (additionalTo) need no lookup here.
		/// </summary>
		public TransformResult decryptMsg(string protocol, string from, string userid, string[] additionalTo, string msg)
		{
			string text = msg;
			bool secured = false;
			string msgid = null;
			string[] part = null;
			if (msg.StartsWith(CryptoConstants.ENCMSG_PREFIX + CryptoConstants.ENCMSG_TAG))
			{
				part = msg.Split(CryptoConstants.ENCMSG_TAG);
				if (part.Length == 3 && part[1].Length == CryptoConstants.MSGID_SIZE*2)
					msgid = part[1];
			}
			else if (msg.StartsWith(CryptoConstants.MULTIDEST_ENCMSG_PREFIX + CryptoConstants.ENCMSG_TAG))
			{
				part = msg.Split(CryptoConstants.ENCMSG_TAG);
				for (int i = 1; i+2 < part.Length; i += 2)
					if (part[i].Equals(id(userid)))
						msgid = part[i+1];
			}
			if (msgid != null)
			{
				byte[] key = getKey(protocol, from, userid, msgid);
				if (key != null)
				{
					text = decrypt(part[part.Length-1], key);
					secured = true;
				}
			}
			bool archived = getArchive().recv(protocol, id(from), id(userid), text, secured);
			return new TransformResult(text, secured, archived);
		}

		/// <summary>
		/// Encrypted only when every recipient's proxy took the key; otherwise the text passes in
		/// clear, since a recipient without a key could not read it.
		/// </summary>
		public TransformResult encryptMsg(string protocol, string userid, string[] to, string msg)
		{
			if (to.Length == 0)
				return new TransformResult(msg, false, false);
			if (to.Length == 1)
				return encryptMsg(protocol, userid, to[0], msg);

			string[] rcpts = new string[to.Length];
			for (int i = 0; i < to.Length; i++)
				rcpts[i] = id(to[i]);
			byte[] key = genKey();
			Hashtable msgids = cProxyConf().isEnabled() && sendKeyToRcpts(protocol, userid, rcpts, key)
								? getMsgID(protocol, userid, rcpts, key) : new Hashtable();
			bool secured = msgids.Count == rcpts.Length;

			bool archived = false;
			StringBuilder buf = new StringBuilder(CryptoConstants.MULTIDEST_ENCMSG_PREFIX);
			for (int i = 0; i < rcpts.Length; i++)
			{
				archived |= getArchive().send(protocol, id(userid), rcpts[i], msg, secured);
				buf.Append(CryptoConstants.ENCMSG_TAG).Append(rcpts[i])
				   .Append(CryptoConstants.ENCMSG_TAG).Append(msgids[rcpts[i]]);
			}
			if (!secured)
				return new TransformResult(msg, false, archived);
			buf.Append(CryptoConstants.ENCMSG_TAG).Append(encrypt(msg, key));
			return new TransformResult(buf.ToString(), true, archived);
		}

		public TransformResult encryptMsg(string protocol, string userid, string to, string msg)
		{
			byte[] key = genKey();
			string msgid = cProxyConf().isEnabled() && sendKey(protocol, userid, to, key) ? getMsgID(protocol, userid, to, key) : null;
			bool secured = msgid != null;
			bool archived = getArchive().send(protocol, id(userid), id(to), msg, secured);
			if (!secured)
				return new TransformResult(msg, false, archived);
			string encmsg = CryptoConstants.ENCMSG_PREFIX + CryptoConstants.ENCMSG_TAG + msgid
							+ CryptoConstants.ENCMSG_TAG + encrypt(msg, key);
			return new TransformResult(encmsg, true, archived);
		}

		/// <summary>
		/// The key is kept for one lookup only.
		/// </summary>
		public byte[] getKey(string protocol, string from, string userid, string msgid)
		{
			return cKDClientStore().getKey(protocol, id(from), id(userid), msgid);
		}

		public byte[] genKey()
		{
			return CryptoFactory.RNG().nextBytes(KEY_LEN);
		}

		/// <summary>
		/// msg is the base64 text encrypt made.
		/// </summary>
		public string decrypt(string msg, byte[] key)
		{
			return Helper.toString(process(false, Helper.fromBase64(msg.Trim()), key));
		}

		public string encrypt(string msg, byte[] key)
		{
			return Convert.ToBase64String(process(true, Helper.getBytes(msg), key));
		}

		private byte[] process(bool forEncryption, byte[] data, byte[] key)
		{
			StreamCipher cipher = new RC4Cipher();
			cipher.init(forEncryption, key);
			byte[] output = new byte[data.Length];
			cipher.processBytes(data, 0, data.Length, output, 0);
			return output;
		}

		/// <summary>
		/// The KD link carries the key; the KD server hands it to the proxy that announced 'to',
		/// or answers at once with an empty message id when there is none.
		/// </summary>
		public bool sendKey(string protocol, string from, string to, byte[] key)
		{
			return cKDClient().send(new KEY().setProtocol(protocol).setFrom(id(from)).setTo(id(to)).setKey(key));
		}

		/// <summary>
		/// True when every key was sent. These keys carry request id 1, which the KD server gives
		/// only to proxies of version 1.5 or later, the ones that read the multi-recipient form.
		/// </summary>
		public bool sendKeyToRcpts(string protocol, string from, string[] to, byte[] key)
		{
			bool sent = true;
			for (int i = 0; i < to.Length; i++)
				sent &= cKDClient().send(new KEY().setRequestID(1).setProtocol(protocol)
										.setFrom(id(from)).setTo(id(to[i])).setKey(key));
			return sent;
		}

		/// <summary>
		/// Waits for the id the recipient's proxy gave the key; null when none came.
		/// </summary>
		public string getMsgID(string protocol, string from, string to, byte[] key)
		{
			return cKDClientStore().getMsgID(protocol, id(from), id(to), key);
		}

		public MsgArchive getArchive()
		{
			return cArchive();
		}

		/// <summary>
		/// The table maps each recipient, named as in 'to', that got a message id to that id.
		/// </summary>
		public Hashtable getMsgID(string protocol, string from, string[] to, byte[] key)
		{
			string[] rcpts = new string[to.Length];
			for (int i = 0; i < to.Length; i++)
				rcpts[i] = id(to[i]);
			Hashtable msgids = cKDClientStore().getMsgID(protocol, id(from), rcpts, key);
			Hashtable tbl = new Hashtable();
			for (int i = 0; i < to.Length; i++)
				if (msgids[rcpts[i]] != null)
					tbl[to[i]] = msgids[rcpts[i]];
			return tbl;
		}

		private static string id(string userid)
		{
			return userid.ToLower().Trim();
		}
	}
}
