namespace dorsalin.proxy.archive {
	using System.Collections;
	using System.Text;
	using dorsalin.db;
	using dorsalin.util;

	public interface MsgArchive {
		/// <summary>
		/// Returns a bool; enc marks whether the message was encrypted.
		/// </summary>
		bool send(string protocol,
				  string from,
				  string to,
				  string msg,
				  bool enc);

		/// <summary>
		/// Inbound counterpart of send, with the same arguments.
		/// </summary>
		bool recv(string protocol,
				  string from,
				  string to,
				  string msg,
				  bool enc);

		// Parameters:
		//		status = online, away, standard
		//		desc = "I'm away auto-reply message"
		//		standard = indicates whether status is a standard IM buddy status
		void status(string protocol,
					string identifiedBy,
					string buddyID,
					string status,
					string desc,
					bool standard);

		/// <summary>
		/// Short form with no description or standard flag.
		/// </summary>
		void status(string protocol,
					string identifiedBy,
					string buddyID,
					string status);

		void removeConversation(int id);

		/// <summary>
		/// Batch form of removeConversation.
		/// </summary>
		void removeConversations(int[] id);

		void removePresence(int id);

		/// <summary>
		/// Contacts listed by that user; getContactOf gives the reverse direction.
		/// </summary>
		string[] getContacts(string protocol, string userid);

		string[] getContactOf(string protocol, string userid);

		/// <summary>
		/// ID of the presence record for that account.
		/// </summary>
		int getPresenceID(string protocol, string userid);

		void removeEmail(int id);

		void removeEmails(int[] id);

		void removeFileTransfers(int[] id);

		int[] getConversationIDs(string protocol,
								 string userid);
		
		// cp = conv-protect
		void cpStrictSecEnabled(string protocol,
								string from,
								string to,
								bool status);
		
		/// <summary>
		/// The four cp methods cover strict security and archiving, each with an enable and a
		/// disable form.
		/// </summary>
		void cpStrictSecDisabled(string protocol,
								 string from,
								 string to,
								 bool status);
		
		void cpArchiveEnabled(string protocol,
							  string from,
							  string to,
							  bool status);
		
		void cpArchiveDisabled(string protocol,
							   string from,
							   string to,
							   bool status);
		
		/**
		 * Returns a ConvInfo object that details certain features that are enabled 
		 * or disabled for a particular conversation.
		 * @param protocol The protocol of the conversation.
		 * @param from The "from" user of the conversation.
		 * @param to The "to" user of the conversation.
		 * @return The ConvInfo object that details the features.
		 */
		ConvInfo getConvInfo(string protocol,
							 string from,
							 string to);
		
		/// <summary>
		/// Stored friendly names; setCandidateFriendlyName keeps a separate candidate map.
		/// </summary>
		void addFriendlyName(string protocol,
							 string userid,
							 string name);
		
		void removeFriendlyName(string protocol,
								string userid);
		
		string getFriendlyName(string protocol,
							   string userid);
		
		/**
		 * See whether the new user id is different than the last, and if so then 
		 * notify email sub-agent. Update last senf or buddy id.
		 * @param protocol The protocol used in this communication.
		 * @param userid The user id.
		 * @return The modified ID.
		 */
		string getIDAndFriendlyName(string protocol,
									string userid,
									bool both,
									bool hostname);

		/// <summary>
		/// Returns one string for the account: either its ID or its friendly name.
		/// </summary>
		string getIDOrFriendlyName(AccountID id);

		
		Hashtable getFriendlyNameMap();
		
		// remote address of an im account
		void setRemoteAddr(string protocol,
						   string userid,
						   string host);
		
		// remote address of an im account
		string getHost(string protocol,
					   string userid);
		
		void setCandidateFriendlyName(string protocol,
									  string userid,
									  string name);
		
		Hashtable getCandidateFriendlyNameMap();
		
		void setProperty(string name, string value);
		
		/// <summary>
		/// This overload takes the database explicitly; the other form does not.
		/// </summary>
		void setProperty(IMArchiveDB db,
						 string name,
						 string value);
		
		string getProperty(string name);
		
		/// <summary>
		/// allowed records whether the transfer was let through.
		/// </summary>
		void imFileTransfer(string protocol,
							bool client,
							string userid,
							string buddy,
							string filename,
							bool allowed
		);

		int getUserID(string protocol, string userid);

		/// <summary>
		/// Returns the user's ID, creating the record when needed; getUserID takes no database.
		/// </summary>
		int ensureUserExists(IMArchiveDB db,
							 string protocol,
							 string userID);

		/// <summary>
		/// Passwords are passed as MD5 hex strings, the same form used to set and add them.
		/// </summary>
		bool authenticateLoginAcct(string userid, string md5HexPwd);

		bool setLoginAcctPassword(string userid, string md5HexPwd);

		bool removeLoginAcct(string userid);

		bool addLoginAcct(string userid, string md5HexPwd);
		
		// pass the userid argument and returns a FeatureConfig object to further
		// restrict on which IM protocols the userid is allowed to use or which
		// userids the userid is allowed to use.
		dorsalin.db.DBFeatureConfig getLoginAcctACL(string userid);
		
		string[] getLoginAccts();
		
		/// <summary>
		/// One block check per protocol named in the method.
		/// </summary>
		bool isMSNMessageBlocked(string userid, string msg);

		bool isYIMMessageBlocked(string userid, string msg);

		bool isAIMMessageBlocked(string userid, string msg);
		
		/// <summary>
		/// Call after changing content rules so the block checks use them.
		/// </summary>
		void reloadContentBlockRules(IMArchiveDB db);

		void removeGroup(string group);

		void addGroup(string group);
		
		void addMemberToGroup(string group, string protocol, string member);

		void removeMemberFromGroup(string group, string protocol, string member);

		/// <summary>
		/// Group names are plain strings; membership is per protocol and member ID.
		/// </summary>
		bool isGroup(string group);
		
		bool isMemberOfGroup(string group,
							 string protocol,
							 string member);
		
		bool isMemberOfGroup(string group,
							 AccountID id);

		string[] getGroups();
		AccountID[] getMembersOfGroup(string group) ;
		
		string[] getGroups(string protocol, string userid);
		
		/// <summary>
		/// Applies the text replacements to msg and returns the result.
		/// </summary>
		string replace(string msg);
		void removeTxtReplace(IMArchiveDB db, int id);

		/**
		 * Adds a text replacement value to the database.  This should be the way
		 * the client programs access the TxtReplace database.
		 * @param db
		 * @param nv
		 */
		void addTxtReplace(IMArchiveDB db, RegexPatternValue nv);

		RegexPatternValue[] getTxtReplace();



		// return the data, not the name
		void ipgroupInfo(StringBuilder buf);
		
		/// <summary>
		/// Checked against IP groups; call reloadIPGroups after those change.
		/// </summary>
		bool isRemoteConnectAllowed(string addr);
		
		void reloadIPGroups();
	}
}
