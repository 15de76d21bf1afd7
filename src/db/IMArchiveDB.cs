/*
 * Declares an archive database holding conversations, messages, users, presence, licensing,
 * notification, proxy, content-rule and group records, with typed accessors added on top of AppDB.
 * Most record kinds follow one pattern: a method returning an array of ids, a bulk getter, a
 * getter by id and a new* factory. Child kinds such as messages, presence statuses and feature
 * members take the parent's id. Users are tied together through contact and contact-of links, and
 * groups through member and group links. Group lookups take a ChainedComparator that decides the
 * order of the returned arrays.
 */
namespace dorsalin.db {
	using dorsalin.util;

	/// <summary>
	/// Extends AppDB, so implementations also supply getName, close, compress, remove by id, getDB
	/// and getDBObject alongside the typed record methods below.
	/// </summary>
	public interface IMArchiveDB : AppDB {

		//--------------------------------------------------------------------
		// DBConversation
		//--------------------------------------------------------------------
		int[] getConversationIDs();
		/// <summary>
		/// Returns all conversations. The overload below fetches only those whose ids are passed
		/// in, for example ids taken from getConversationIDs.
		/// </summary>
		DBConversation[] getConversations();
		DBConversation[] getConversations(int[] id);
		DBConversation getConversation(int id);
		DBConversation newConversation();

		// this is the recommended way to add dbmessage and incorporate it in a conversation
		void addMessages(DBConversation conv, DBMessage[] msg);
		
		//--------------------------------------------------------------------
		// DBMessage
		//--------------------------------------------------------------------
		int[] getMessageIDs(int conversationID);
		/// <summary>
		/// Messages are children of a conversation. The bulk getter and newMessage therefore take
		/// the parent conversation's id, while getMessage takes the message's own id.
		/// </summary>
		DBMessage[] getMessages(int conversationID);
		DBMessage getMessage(int id);
		DBMessage newMessage(int conversationID);
		
		//--------------------------------------------------------------------
		// DBLicense
		//--------------------------------------------------------------------

		// could use by LicenseManager to inspect the license
		DBLicense newLicense();
		/// <summary>
		/// Pairs with newLicense. This getter takes no id, unlike most getters here, and returns
		/// one license record.
		/// </summary>
		DBLicense getLicense();
		
		//--------------------------------------------------------------------
		// DBMailMessage
		//--------------------------------------------------------------------
		int[] getMailMessageIDs();
		DBMailMessage[] getMailMessages();
		DBMailMessage getMailMessage(int id);
		DBMailMessage newMailMessage();
		
		//--------------------------------------------------------------------
		// DBPresence
		//--------------------------------------------------------------------
		int[] getPresenceIDs();
		/// <summary>
		/// Presence records are top-level. The presence status entries below are children keyed by
		/// the owning presence id.
		/// </summary>
		DBPresence[] getPresences();
		DBPresence getPresence(int id);
		DBPresence newPresence();
		
		int[] getPresenceStatusIDs(int presenceID);
		DBPresenceStatus[] getPresenceStatuss(int presenceID);
		DBPresenceStatus getPresenceStatus(int id);
		DBPresenceStatus newPresenceStatus(int presenceID);
		
		//--------------------------------------------------------------------
		// DBUser
		//--------------------------------------------------------------------
		int[] getUserIDs();
		DBUser[] getUsers();
		DBUser getUser(int id);
		DBUser newUser();
		
		/// <summary>
		/// Contact and contact-of links are written by separate methods, each taking a user id and
		/// a buddy id. Each has its own pair of readers below: one returns ids and the other
		/// returns DBUser objects.
		/// </summary>
		void addContactLink(int userid, int buddyid);
		
		void addContactOfLink(int userid, int buddyid);
		
		int[] getContactIDs(int userid);
		
		int[] getContactOfIDs(int userid);
		
		DBUser[] getContacts(int userid);
		
		DBUser[] getContactsOf(int userid);
		

		//--------------------------------------------------------------------
		// DBIFeatureMember
		//--------------------------------------------------------------------
		int[] getFeatureMemberIDs(int parentid, byte type);
		/// <summary>
		/// Feature members can be read and created under a parent id together with a byte type. The
		/// later overloads without a parent id take the type alone.
		/// </summary>
		DBIFeatureMember[] getFeatureMembers(int parentid, byte type);
		DBIFeatureMember newFeatureMember(int parentid, byte type);

		// DBIFeatureEnabled will I guess include the type of protocol and if opt-out or opt-in.
		// It will only be *one* per parentid/type, unlike DBIFeatureMember which can have multiple.
		DBIFeatureEnabled newFeatureEnabled(int parentid, byte type);
		/// <summary>
		/// Reads the enabled record that newFeatureEnabled creates for the same parentid and type.
		/// </summary>
		DBIFeatureEnabled getFeatureEnabled(int parentid, byte type);
		
		/// <summary>
		/// Type-only variants of the feature-member methods. Fetching a single member still needs
		/// both the type and the member id.
		/// </summary>
		int[] getFeatureMemberIDs(byte type);
		DBIFeatureMember[] getFeatureMembers(byte type);
		DBIFeatureMember getFeatureMember(byte type, int id);
		DBIFeatureMember newFeatureMember(byte type);
		
		// DBIFeatureEnabled will I guess include the type of protocol and if opt-out or opt-in.
		// It will only be *one* per parentid/type, unlike DBIFeatureMember which can have multiple.
		DBIFeatureEnabled newFeatureEnabled(byte type);
		DBIFeatureEnabled getFeatureEnabled(byte type);
		
		// conv-protect
		DBIFeatureEnabled newCPFeatureEnabled(int convID, byte type);
		/// <summary>
		/// Conversation-protect flags are keyed by a conversation id and a byte type rather than by
		/// a generic parent id.
		/// </summary>
		DBIFeatureEnabled getCPFeatureEnabled(int convID, byte type);
		
		//--------------------------------------------------------------------
		// DBEmailNotif
		//--------------------------------------------------------------------
		int getEmailNotifID();
		/// <summary>
		/// Unlike most kinds, the id getter for email notification returns one int rather than an
		/// array, and this getter takes no id. The periodic report notification below follows the
		/// same shape.
		/// </summary>
		DBEmailNotif getEmailNotif();
		DBEmailNotif newEmailNotif();
		
		//--------------------------------------------------------------------
		// DBPeriodicReportNotif
		//--------------------------------------------------------------------
		int getPeriodicReportNotifID();
		DBPeriodicReportNotif getPeriodicReportNotif();
		DBPeriodicReportNotif newPeriodicReportNotif();
		
		//--------------------------------------------------------------------
		// DBPeriodicReportNotifUser
		//--------------------------------------------------------------------
		int[] getPeriodicReportNotifUserIDs();
		/// <summary>
		/// Periodic report users follow the full pattern, including an overload that fetches only
		/// the listed ids.
		/// </summary>
		DBPeriodicReportNotifUser[] getPeriodicReportNotifUsers();
		DBPeriodicReportNotifUser[] getPeriodicReportNotifUsers(int[] id);
		DBPeriodicReportNotifUser getPeriodicReportNotifUser(int id);
		DBPeriodicReportNotifUser newPeriodicReportNotifUser();
		
		//--------------------------------------------------------------------
		// DBFriendlyName
		//--------------------------------------------------------------------
		int[] getFriendlyNameIDs();
		DBFriendlyName[] getFriendlyNames();
		DBFriendlyName[] getFriendlyNames(int[] id);
		DBFriendlyName getFriendlyName(int id);
		DBFriendlyName newFriendlyName();
		
		//--------------------------------------------------------------------
		// ProxyServer
		//--------------------------------------------------------------------
		DBIProxyServer getProxyServer(byte type);
		/// <summary>
		/// Proxy servers are addressed by a byte type, and removeProxyServers drops those stored
		/// under the given type.
		/// </summary>
		DBIProxyServer newProxyServer(byte type);
		void removeProxyServers(byte type);

		//--------------------------------------------------------------------
		// FileTransfer
		//--------------------------------------------------------------------
		int[] getFileTransferIDs();
		DBFileTransfer[] getFileTransfers();
		DBFileTransfer getFileTransfer(int id);
		DBFileTransfer newFileTransfer();
				
		//--------------------------------------------------------------------
		// NameValue
		//--------------------------------------------------------------------
		int[] getNameValueIDs();
		/// <summary>
		/// Name-value methods come in pairs, one with and one without a root id argument.
		/// </summary>
		int[] getNameValueIDs(int root);
		DBNameValue[] getNameValues();
		DBNameValue[] getNameValues(int root);
		DBNameValue getNameValue(int id);
		DBNameValue newNameValue();
		DBNameValue newNameValue(int root);

		//--------------------------------------------------------------------
		// LoginAcct
		//--------------------------------------------------------------------
		int[] getLoginAcctIDs();
		DBLoginAcct[] getLoginAccts();
		DBLoginAcct getLoginAcct(int id);
		DBLoginAcct newLoginAcct();
		
		//--------------------------------------------------------------------
		// ContentRule
		//--------------------------------------------------------------------
		int[] getContentRuleIDs();
		/// <summary>
		/// Content rules can be read in two forms: getOldContentRules returns DBContentRuleOld
		/// objects and getContentRules returns DBContentRule objects.
		/// </summary>
		DBContentRuleOld[] getOldContentRules();
		DBContentRule[] getContentRules();
		DBContentRule getContentRule(int id);
		DBContentRule newContentRule();
		
		//--------------------------------------------------------------------
		// Socks4 Proxy
		//--------------------------------------------------------------------
		DBSocks4Proxy getSocks4Proxy();
		/// <summary>
		/// Socks4, Socks5 and HTTP proxy settings each have only a no-argument getter and a
		/// factory, with no id-based lookup.
		/// </summary>
		DBSocks4Proxy newSocks4Proxy();

		//--------------------------------------------------------------------
		// Socks5 Proxy
		//--------------------------------------------------------------------
		DBSocks5Proxy getSocks5Proxy();
		DBSocks5Proxy newSocks5Proxy();

		//--------------------------------------------------------------------
		// Http Proxy
		//--------------------------------------------------------------------
		DBHttpProxy getHttpProxy();
		DBHttpProxy newHttpProxy();

		//--------------------------------------------------------------------
		// Groups
		//--------------------------------------------------------------------
		DBGroup getGroup(int id) ;
		DBGroup newGroup() ;
		DBGroup[] getGroups(ChainedComparator comp) ;
		DBUser[] getGroupMembers(int groupid, ChainedComparator comp);
		/// <summary>
		/// Membership is changed by group id and member id. These two methods are the write side of
		/// getGroupMembers.
		/// </summary>
		void addMember(int groupid, int memberid);
		void removeMember(int groupid, int memberid);
		DBGroup[] getGroupLinks(int parentid, ChainedComparator comp);
		/// <summary>
		/// Group links place a group under a parent id and are read back through getGroupLinks.
		/// </summary>
		void addGroupLink(int parentid, int groupid);
		void removeGroupLink(int parentid, int groupid);

	}
}
