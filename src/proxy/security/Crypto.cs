/*
 * Message-encryption service interface. Account handlers are announced and ended by protocol,
 * userid and token. Messages are encrypted for one or more recipients, or decrypted, and the
 * outcome comes back as a TransformResult. Keys are byte arrays marked as 21 bytes: genKey
 * produces them, and sendKey or sendKeyToRcpts pass them to recipients. getMsgID ties a key to a
 * message id.
 */
namespace dorsalin.proxy.security {
	using System.Collections;

	public interface Crypto {
		void announceAccountHandler(string protocol,
									string userid,
									string token);
		
		void endAccountHandler(string protocol,
							   string userid,
							   string token);
		
		TransformResult decryptMsg(string protocol,
								   string from,
								   string userid,
								   string msg);

		TransformResult decryptMsg(string protocol,
								   string from,
								   string userid,
								   string[] additionalTo,
								   string msg);

		
		TransformResult encryptMsg(string protocol,
								   string userid,
								   string[] to,
								   string msg);
		
		TransformResult encryptMsg(string protocol,
								   string userid,
								   string to,
								   string msg);
		
		byte[] getKey(string protocol,
					  string from,
					  string userid,
					  string msgid);
		
		byte[] genKey();
		
		string decrypt(string msg, byte[/* 21 */] key);
		
		string encrypt(string msg, byte[/* 21 */] key);
		

		// Encrypt the key using out symmetric key and send to 'to'
		//
		// returns true if msg was sent, false otherwise
		bool sendKey(string protocol,
					 string from,
					 string to,
					 byte[/* 21 */] key);
			
		bool sendKeyToRcpts(string protocol,
							string from,
							string[] to,
							byte[/* 21 */] key);
		// Every message is saved with a message id
		string getMsgID(string protocol,
						string from,
						string to, 
						byte[/* 21 */] key);

		dorsalin.proxy.archive.MsgArchive getArchive();
		/// <summary>
		/// The multi-recipient form of getMsgID returns a Hashtable instead of a single id string.
		/// </summary>
		Hashtable getMsgID(string protocol, string from, string[] to, byte[] key);
		
	}
}
