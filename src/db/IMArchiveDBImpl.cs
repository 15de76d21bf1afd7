/*
 * Turns the linked records of a store into typed wrapper objects, offering for most record types
 * an ID lister, a list loader, a single getter and a creator. IDs come from db.getLinks on a
 * parent id, which is the root for most types and a conversation, presence, user, group or
 * caller-given id for child types. Getters wrap an existing id with its read and write views and a
 * null callback. Creators reserve an id with createRef, pass a null read view and attach a
 * DBLinkOnCommit callback built from this instance and the parent id. List loaders skip and log
 * ids whose wrapper fails to build, and call remove on them only after setRemoveOnBadLink(true).
 */
using dorsalin.util;
using dorsalin.logger;
using System;
using System.Collections;

namespace dorsalin.db
{
	/// <summary>
	/// The db field used throughout is not declared here; it comes from AppDBImpl, whose
	/// constructor receives the DB given to this class.
	/// </summary>
	public class IMArchiveDBImpl : dorsalin.db.AppDBImpl,dorsalin.db.IMArchiveDB
	{
		/// <summary>
		/// Static, so the id found by the first getLicense call on any instance is reused by every
		/// instance in the process; -1 means not looked up yet, and nothing in this class sets it
		/// back.
		/// </summary>
		private static int licensePtr=-1; //cached license pointer
		/// <summary>
		/// When true, the list loaders call remove on each id whose wrapper fails to build; when
		/// false, the default, such ids are only logged and stay linked.
		/// </summary>
		private bool m_removeOnBadLink=false;

		/// <summary>
		/// Builds its own DBImpl with the given read-only flag and hands it to the base class.
		/// </summary>
		public IMArchiveDBImpl(bool ronly) : base(new DBImpl(ronly)){
		}
		/// <summary>
		/// Takes a DB built elsewhere instead of creating one.
		/// </summary>
		public IMArchiveDBImpl(DB db) : base(db){
		}


		/// <summary>
		/// Returns this, typed as IMArchiveDB, so the flag can be set in the same expression before
		/// any loader runs, e.g. new
		/// IMArchiveDBImpl(false).setRemoveOnBadLink(true).getConversations().
		/// </summary>
		public IMArchiveDB setRemoveOnBadLink(bool removeOnBadLink){
			m_removeOnBadLink=removeOnBadLink;
			return this;
		}
		public int[] getConversationIDs(){
			// Conversations are linked directly under the root with t_DBConversation; their
			// messages are linked under each conversation id (see getMessageIDs).
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBConversation);
		}

		public DBConversation[] getConversations(){
			return getConversations(getConversationIDs());
		}

		/// <summary>
		/// Loads ids in order and drops any whose getConversation call throws, so the result can be
		/// shorter than id: ids [a,b,c] with b failing give two entries, for a and c. The id array
		/// is fixed before any remove, so removing b does not disturb the loop.
		/// </summary>
		public DBConversation[] getConversations(int[] id){
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getConversation(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad conversation link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			// ArrayList is untyped, so its contents are copied into a typed array of exactly
			// list.Count; an empty or all-bad input yields an empty array, not null.
			DBConversation[] arr=new DBConversation[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBConversation getConversation(int id){
			// Loaded wrappers get both views and a null callback, unlike newConversation, which
			// gets no read view and a link callback.
			return new DBConversation(db.getRObject(id),db.getWObject(id),id,null);
		}
		public DBConversation newConversation(){
			// createRef reserves a fresh id; there is no read view because nothing is stored under
			// it yet, and the callback is built with the root as parent id.
			int ptr=db.createRef();
			return new DBConversation(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		public int getEmailNotifID(){
			// Only the first root link of this type is used; if getLinks returns an empty array,
			// indexing [0] throws IndexOutOfRangeException.
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBEmailNotif)[0];
		}
		/// <summary>
		/// Wraps the id from getEmailNotifID with both views and no callback, so it fails the same
		/// way when no link exists.
		/// </summary>
		public DBEmailNotif getEmailNotif(){
			int ptr=getEmailNotifID();
			return new DBEmailNotif(db.getRObject(ptr),db.getWObject(ptr),ptr,null);
		}
		/// <summary>
		/// Does not look for an existing record first; getEmailNotif keeps reading whichever root
		/// link comes first.
		/// </summary>
		public DBEmailNotif newEmailNotif(){
			int ptr=db.createRef();
			return new DBEmailNotif(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		public int getPeriodicReportNotifID(){
			// Same first-link rule as getEmailNotifID: an empty link list throws from [0].
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBPeriodicReportNotif)[0];
		}
		public DBPeriodicReportNotif getPeriodicReportNotif(){
			int ptr=getPeriodicReportNotifID();
			return new DBPeriodicReportNotif(db.getRObject(ptr),db.getWObject(ptr),ptr,null);
		}
		public DBPeriodicReportNotif newPeriodicReportNotif(){
			int ptr=db.createRef();
			return new DBPeriodicReportNotif(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		/// <summary>
		/// Root-level report user ids, loaded through the skip-log-remove loop below.
		/// </summary>
		public int[] getPeriodicReportNotifUserIDs(){
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBPeriodicReportNotifUser);
		}
		public DBPeriodicReportNotifUser[] getPeriodicReportNotifUsers(){
			return getPeriodicReportNotifUsers(getPeriodicReportNotifUserIDs());
		}
		/// <summary>
		/// Same skip, log and optional remove pattern as getConversations, applied to report user
		/// ids.
		/// </summary>
		public DBPeriodicReportNotifUser[] getPeriodicReportNotifUsers(int[] id){
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getPeriodicReportNotifUser(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad periodic report user link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBPeriodicReportNotifUser[] arr=new DBPeriodicReportNotifUser[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBPeriodicReportNotifUser getPeriodicReportNotifUser(int id){
			return new DBPeriodicReportNotifUser(db.getRObject(id),db.getWObject(id),id,null);
		}
		public DBPeriodicReportNotifUser newPeriodicReportNotifUser(){
			int ptr=db.createRef();
			return new DBPeriodicReportNotifUser(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}

		/// <summary>
		/// A parentid of 0 stands for the root, so getFeatureMemberIDs(0,t) and
		/// getFeatureMemberIDs(db.getRoot(),t) return the same ids; any other value is used as the
		/// parent as given.
		/// </summary>
		public int[] getFeatureMemberIDs(int parentid, byte type){
			if(parentid==0)
				parentid=db.getRoot();
			return db.getLinks(parentid,type);
		}
		public int[] getFeatureMemberIDs(byte type){
			return getFeatureMemberIDs(0,type);
		}
		/// <summary>
		/// Both parentless overloads pass 0, which the int overloads turn into the root.
		/// </summary>
		public DBIFeatureMember[] getFeatureMembers(byte type){
			return getFeatureMembers(0,type);
		}
		/// <summary>
		/// type is both the link type used to find ids and the selector of the wrapper class, so a
		/// type getFeatureMember does not handle makes every id throw, get logged, and be passed to
		/// remove when the flag is set.
		/// </summary>
		public DBIFeatureMember[] getFeatureMembers(int parentid,byte type){
			int[] id=getFeatureMemberIDs(parentid,type);
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
				try{
					list.Add(getFeatureMember(type,id[i]));
				}
				catch(Exception e){
					this.log().info("bad feature member link : "+Helper.toHexString(id[i])
					+" ,"+e.Message);
					if(m_removeOnBadLink)
						remove(id[i]);
				}
			}
			DBIFeatureMember[] arr=new DBIFeatureMember[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		/// <summary>
		/// Both views are fetched before the type is checked, so a bad id throws here even for an
		/// unknown type; an unhandled type falls out of the switch to the throw below.
		/// </summary>
		public DBIFeatureMember getFeatureMember(byte type,int id){
			DBRObject ro=db.getRObject(id);
			DBWObject wo=db.getWObject(id);
			switch(type){
				case DBLinkConst.t_DBLogListMember: return new DBLogListMember(ro,wo,id,null);
				case DBLinkConst.t_DBGameMember: return new DBGameMember(ro,wo,id,null);
				case DBLinkConst.t_DBAudioMember: return new DBAudioMember(ro,wo,id,null);
				case DBLinkConst.t_DBCamMember: return new DBCamMember(ro,wo,id,null);
				case DBLinkConst.t_DBPermissionListMember: return new DBPermissionListMember(ro,wo,id,null);
				case DBLinkConst.t_DBAlwaysSecureListMember: return new DBAlwaysSecureListMember(ro,wo,id,null);
				case DBLinkConst.t_DBFileTransferMember: return new DBFileTransferMember(ro,wo,id,null);
				case DBLinkConst.t_DBLoginACLMember: return new DBLoginACLMember(ro,wo,id,null);
			}
			throw new Exception("getFeatureMember: invalid type"+type);
		}
		public DBIFeatureMember newFeatureMember(byte type){
			return newFeatureMember(0,type);
		}
		/// <summary>
		/// Resolves 0 to the root, then picks the wrapper class by type and gives it a callback
		/// built with that parent; createRef has already run when an unknown type throws.
		/// </summary>
		public DBIFeatureMember newFeatureMember(int parentid,byte type){
			if(parentid==0)
				parentid=db.getRoot();
			int ptr=db.createRef();
			DBWObject wo=db.getWObject(ptr);
			DBCommitCallback cb=new DBLinkOnCommit(this,parentid);
			switch(type){
				case DBLinkConst.t_DBLogListMember: return new DBLogListMember(null,wo,ptr,cb);
				case DBLinkConst.t_DBGameMember: return new DBGameMember(null,wo,ptr,cb);
				case DBLinkConst.t_DBAudioMember: return new DBAudioMember(null,wo,ptr,cb);
				case DBLinkConst.t_DBCamMember: return new DBCamMember(null,wo,ptr,cb);
				case DBLinkConst.t_DBPermissionListMember: return new DBPermissionListMember(null,wo,ptr,cb);
				case DBLinkConst.t_DBAlwaysSecureListMember: return new DBAlwaysSecureListMember(null,wo,ptr,cb);
				case DBLinkConst.t_DBFileTransferMember: return new DBFileTransferMember(null,wo,ptr,cb);
				case DBLinkConst.t_DBLoginACLMember: return new DBLoginACLMember(null,wo,ptr,cb);
			}
			throw new Exception("newFeatureMember: invalid type"+type);
		}
		/// <summary>
		/// Parentless overload: 0 is turned into the root by the int overload.
		/// </summary>
		public DBIFeatureEnabled newFeatureEnabled(byte type){
			return newFeatureEnabled(0,type);
		}
		/// <summary>
		/// Same construction as newFeatureMember over the enabled-flag types; getFeatureEnabled
		/// reads back only the first link of a type under a parent.
		/// </summary>
		public DBIFeatureEnabled newFeatureEnabled(int parentid,byte type){
			if(parentid==0)
				parentid=db.getRoot();
			int ptr=db.createRef();
			DBWObject wo=db.getWObject(ptr);
			DBCommitCallback cb=new DBLinkOnCommit(this,parentid);
			switch(type){
				case DBLinkConst.t_DBLogEnabled: return new DBLogEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBGameEnabled: return new DBGameEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBAudioEnabled: return new DBAudioEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBCamEnabled: return new DBCamEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBPermissionEnabled: return new DBPermissionEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBAlwaysSecureEnabled: return new DBAlwaysSecureEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBNotifSenderEnabled: return new DBNotifSenderEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBNotifRecipientEnabled: return new DBNotifRecipientEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBFileTransferAuditingEnabled: return new DBFileTransferAuditingEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBFileTransferEnabled: return new DBFileTransferEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBProxyEnabled: return new DBProxyEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBLoginACLEnabled: return new DBLoginACLEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBLoginAcctsEnabled: return new DBLoginAcctsEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBAlwaysCountMsgsEnabled: return new DBAlwaysCountMsgsEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBIndexerEnabled: return new DBIndexerEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBContentPolicyEnabled: return new DBContentPolicyEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBContentNotifEnabled: return new DBContentNotifEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBContentBlockEnabled: return new DBContentBlockEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBPeriodicReportEnabled: return new DBPeriodicReportEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBPresenceEnabled: return new DBPresenceEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBSocialNetworkEnabled: return new DBSocialNetworkEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBLocalIPLockEnabled: return new DBLocalIPLockEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBSniffEnabled: return new DBSniffEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBNameSuffixEnabled: return new DBNameSuffixEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBPeerNameSuffixEnabled: return new DBPeerNameSuffixEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBFTPServerEnabled: return new DBFTPServerEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBAIMEnabled: return new DBAIMEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBMSNEnabled: return new DBMSNEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBYIMEnabled: return new DBYIMEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBTxtReplaceEnabled: return new DBTxtReplaceEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBSocks4ProxydEnabled: return new DBSocks4ProxydEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBProxydPortsWhiteListEnabled: return new DBProxydPortsWhiteListEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBIPACLEnabled: return new DBIPACLEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBAliasHostnameEnabled: return new DBAliasHostnameEnabled(null,wo,ptr,cb);
			}
			throw new Exception("newFeatureMember: invalid type"+type);
		}
		public DBIFeatureEnabled getFeatureEnabled(byte type){
			return getFeatureEnabled(0,type);
		}
		/// <summary>
		/// Resolves 0 to the root, takes the first link of type under the parent and wraps it; no
		/// link makes [0] throw, and an unhandled type throws only after both views were read.
		/// </summary>
		public DBIFeatureEnabled getFeatureEnabled(int parentid,byte type){
			if(parentid==0)
				parentid=db.getRoot();
			int ptr=db.getLinks(parentid,type)[0];
			DBRObject ro=db.getRObject(ptr);
			DBWObject wo=db.getWObject(ptr);
			switch(type){
				case DBLinkConst.t_DBLogEnabled: return new DBLogEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBGameEnabled: return new DBGameEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBAudioEnabled: return new DBAudioEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBCamEnabled: return new DBCamEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBPermissionEnabled: return new DBPermissionEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBAlwaysSecureEnabled: return new DBAlwaysSecureEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBNotifSenderEnabled: return new DBNotifSenderEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBNotifRecipientEnabled: return new DBNotifRecipientEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBFileTransferAuditingEnabled: return new DBFileTransferAuditingEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBFileTransferEnabled: return new DBFileTransferEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBProxyEnabled: return new DBProxyEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBLoginACLEnabled: return new DBLoginACLEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBLoginAcctsEnabled: return new DBLoginAcctsEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBAlwaysCountMsgsEnabled: return new DBAlwaysCountMsgsEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBIndexerEnabled: return new DBIndexerEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBContentPolicyEnabled: return new DBContentPolicyEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBContentNotifEnabled: return new DBContentNotifEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBContentBlockEnabled: return new DBContentBlockEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBPeriodicReportEnabled: return new DBPeriodicReportEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBPresenceEnabled: return new DBPresenceEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBSocialNetworkEnabled: return new DBSocialNetworkEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBLocalIPLockEnabled: return new DBLocalIPLockEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBSniffEnabled: return new DBSniffEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBNameSuffixEnabled: return new DBNameSuffixEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBPeerNameSuffixEnabled: return new DBPeerNameSuffixEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBFTPServerEnabled: return new DBFTPServerEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBAIMEnabled: return new DBAIMEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBMSNEnabled: return new DBMSNEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBYIMEnabled: return new DBYIMEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBTxtReplaceEnabled: return new DBTxtReplaceEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBSocks4ProxydEnabled: return new DBSocks4ProxydEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBProxydPortsWhiteListEnabled: return new DBProxydPortsWhiteListEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBIPACLEnabled: return new DBIPACLEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBAliasHostnameEnabled: return new DBAliasHostnameEnabled(ro,wo,ptr,null);
			}
			throw new Exception("getFeatureEnabled: invalid type"+type);
		}
		/// <summary>
		/// Conversation-level flags: convID is used as the parent exactly as given, with no
		/// 0-to-root mapping, and only the four t_DBCP types are accepted.
		/// </summary>
		public DBIFeatureEnabled newCPFeatureEnabled(int convID,byte type){
			int ptr=db.createRef();
			DBWObject wo=db.getWObject(ptr);
			DBCommitCallback cb=new DBLinkOnCommit(this,convID);
			switch(type){
				case DBLinkConst.t_DBCPArchiveEnabled: return new DBCPArchiveEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBCPArchiveDisabled: return new DBCPArchiveDisabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBCPStrictSecEnabled: return new DBCPStrictSecEnabled(null,wo,ptr,cb);
				case DBLinkConst.t_DBCPStrictSecDisabled: return new DBCPStrictSecDisabled(null,wo,ptr,cb);
			}
			throw new Exception("newCPFeatureEnabled: invalid type"+type);
		}
		public DBIFeatureEnabled getCPFeatureEnabled(int convID,byte type){
			// Reads the first link of type under the conversation; an empty link list throws from
			// [0], before the type is checked.
			int ptr=db.getLinks(convID,type)[0];
			DBRObject ro=db.getRObject(ptr);
			DBWObject wo=db.getWObject(ptr);
			switch(type){
				case DBLinkConst.t_DBCPArchiveEnabled: return new DBCPArchiveEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBCPArchiveDisabled: return new DBCPArchiveDisabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBCPStrictSecEnabled: return new DBCPStrictSecEnabled(ro,wo,ptr,null);
				case DBLinkConst.t_DBCPStrictSecDisabled: return new DBCPStrictSecDisabled(ro,wo,ptr,null);
			}
			throw new Exception("getCPFeatureEnabled: invalid type"+type);
		}
		/// <summary>
		/// Creates a root-linked license record; getLicense keeps returning the cached id if one
		/// was already resolved.
		/// </summary>
		public DBLicense newLicense(){
			int ptr=db.createRef();
			return new DBLicense(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		/// <summary>
		/// Looks up the root license link once and stores it in the static licensePtr; later calls
		/// on any instance skip getLinks and reuse that id.
		/// </summary>
		public DBLicense getLicense(){
			if(licensePtr==-1)
				licensePtr=db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBLicense)[0];
			// A new wrapper is built on every call around the cached id; only the id lookup is
			// cached.
			return new DBLicense(db.getRObject(licensePtr),db.getWObject(licensePtr),licensePtr,null);
		}


		/// <summary>
		/// id is a conversation id: messages are linked under it rather than under the root.
		/// </summary>
		public int[] getMessageIDs(int id){
			return db.getLinks(id,(byte)DBLinkConst.t_DBMessage);
		}
		/// <summary>
		/// Returns the conversation's loadable messages in link order, skipping and logging ones
		/// that fail, with the optional remove.
		/// </summary>
		public DBMessage[] getMessages(int converstionID){
			int[] id=getMessageIDs(converstionID);
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getMessage(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad message link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBMessage[] arr=new DBMessage[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBMessage getMessage(int id){
			return new DBMessage(db.getRObject(id),db.getWObject(id),id,null);
		}
		/// <summary>
		/// Unlike the root-level creators, the callback is built with converstionID as its parent
		/// id.
		/// </summary>
		public DBMessage newMessage(int converstionID){
			int ptr=db.createRef();
			return new DBMessage(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,converstionID));
		}

		/// <summary>
		/// Every id given to this generic lookup is wrapped as a DBConversation, whatever its link
		/// type.
		/// </summary>
		public override AppDBObject getDBObject(int id)
		{
			return getConversation(id);
		}

		/// <summary>
		/// Collects the id of each message via getID and links them all under the conversation in
		/// one createLinks call, in array order; an empty msg array passes an empty id array.
		/// </summary>
		public void addMessages(DBConversation conv, DBMessage[] msg)
		{
			int[] msgid=new int[msg.Length];
			for(int i=0; i<msgid.Length; i++)
				msgid[i]=msg[i].getID();
			
			db.createLinks(conv.getID(),(byte)DBLinkConst.t_DBMessage,msgid);
		}
		/// <summary>
		/// Mail messages are linked under the root, not under a conversation.
		/// </summary>
		public int[] getMailMessageIDs(){
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBMailMessage);
		}
		/// <summary>
		/// Same skip, log and optional remove loop as the other root loaders.
		/// </summary>
		public DBMailMessage[] getMailMessages(){
			int[] id=getMailMessageIDs();
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getMailMessage(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad mail message link : 0x"+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBMailMessage[] arr=new DBMailMessage[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBMailMessage getMailMessage(int id){
			return new DBMailMessage(db.getRObject(id),db.getWObject(id),id,null);
		}
		public DBMailMessage newMailMessage(){
			int ptr=db.createRef();
			return new DBMailMessage(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		public int[] getFileTransferIDs(){
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBFileTransfer);
		}
		public DBFileTransfer[] getFileTransfers(){
			int[] id=getFileTransferIDs();
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getFileTransfer(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad file transfer link : 0x"+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBFileTransfer[] arr=new DBFileTransfer[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBFileTransfer getFileTransfer(int id){
			return new DBFileTransfer(db.getRObject(id),db.getWObject(id),id,null);
		}
		/// <summary>
		/// Root-linked like the other top-level records.
		/// </summary>
		public DBFileTransfer newFileTransfer(){
			int ptr=db.createRef();
			return new DBFileTransfer(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		/// <summary>
		/// Presences are root-linked; their statuses hang off each presence id.
		/// </summary>
		public int[] getPresenceIDs(){
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBPresence);
		}
		public DBPresence[] getPresences(){
			int[] id=getPresenceIDs();
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getPresence(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad presence link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBPresence[] arr=new DBPresence[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBPresence getPresence(int id){
			return new DBPresence(db.getRObject(id),db.getWObject(id),id,null);
		}
		public DBPresence newPresence(){
			int ptr=db.createRef();
			return new DBPresence(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		/// <summary>
		/// Statuses are linked under a presence id; newPresenceStatus uses that same id as parent.
		/// </summary>
		public int[] getPresenceStatusIDs(int presenceID){
			return db.getLinks(presenceID,(byte)DBLinkConst.t_DBPresenceStatus);
		}
		/// <summary>
		/// Skips and logs statuses that fail to build, with the optional remove.
		/// </summary>
		public DBPresenceStatus[] getPresenceStatuss(int presenceID){
			int[] id=getPresenceStatusIDs(presenceID);
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getPresenceStatus(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad presence status link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBPresenceStatus[] arr=new DBPresenceStatus[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBPresenceStatus getPresenceStatus(int id){
			return new DBPresenceStatus(db.getRObject(id),db.getWObject(id),id,null);
		}
		public DBPresenceStatus newPresenceStatus(int presenceID){
			int ptr=db.createRef();
			return new DBPresenceStatus(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,presenceID));
		}
		/// <summary>
		/// Root-level user ids; group members use the same t_DBUser link type under a group id.
		/// </summary>
		public int[] getUserIDs(){
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBUser);
		}
		/// <summary>
		/// Shared by getUsers, getContacts, getContactsOf and getGroupMembers, so a bad id reached
		/// through any of these lists is logged and, with the flag set, removed by the same rule.
		/// </summary>
		private DBUser[] getUsersFromIDs(int[] id){
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getUser(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad user link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBUser[] arr=new DBUser[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBUser[] getUsers(){
			return getUsersFromIDs(getUserIDs());
		}
		public DBUser getUser(int id){
			return new DBUser(db.getRObject(id),db.getWObject(id),id,null);
		}
		public DBUser newUser(){
			int ptr=db.createRef();
			return new DBUser(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}

		/// <summary>
		/// Directional: links buddyid under userid as t_DBContact, so getContactIDs(userid) lists
		/// it; the reverse view needs a separate addContactOfLink call.
		/// </summary>
		public void addContactLink(int userid, int buddyid)
		{
			db.createLink(userid,(byte)DBLinkConst.t_DBContact,buddyid);
		}

		/// <summary>
		/// Stores the reverse edge on the buddy: buddyid gets a t_DBContactOf link to userid. E.g.
		/// addContactLink(5,9) plus addContactOfLink(5,9) make 9 appear in getContacts(5) and 5
		/// appear in getContactsOf(9).
		/// </summary>
		public void addContactOfLink(int userid, int buddyid)
		{
			db.createLink(buddyid, (byte) DBLinkConst.t_DBContactOf, userid);
		}

		public int[] getContactIDs(int userid)
		{
			return db.getLinks(userid,(byte)DBLinkConst.t_DBContact);
		}

		public int[] getContactOfIDs(int userid)
		{
			return db.getLinks(userid, (byte) DBLinkConst.t_DBContactOf);
		}

		/// <summary>
		/// Both contact loaders resolve the linked ids as DBUser through getUsersFromIDs.
		/// </summary>
		public DBUser[] getContacts(int userid)
		{
			return getUsersFromIDs(getContactIDs(userid));
		}

		public DBUser[] getContactsOf(int userid)
		{
			return getUsersFromIDs(getContactOfIDs(userid));
		}

		/// <summary>
		/// Root-linked friendly names, loaded by the int[] overload below.
		/// </summary>
		public int[] getFriendlyNameIDs(){
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBFriendlyName);
		}
		public DBFriendlyName[] getFriendlyNames(){
			return getFriendlyNames(getFriendlyNameIDs());
		}
		public DBFriendlyName[] getFriendlyNames(int[] id){
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getFriendlyName(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad friendly name link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBFriendlyName[] arr=new DBFriendlyName[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBFriendlyName getFriendlyName(int id){
			return new DBFriendlyName(db.getRObject(id),db.getWObject(id),id,null);
		}
		public DBFriendlyName newFriendlyName(){
			int ptr=db.createRef();
			return new DBFriendlyName(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}

		/// <summary>
		/// Root-linked login accounts, loaded by the int[] overload below.
		/// </summary>
		public int[] getLoginAcctIDs(){
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBLoginAcct);
		}
		public DBLoginAcct[] getLoginAccts(){
			return getLoginAccts(getLoginAcctIDs());
		}
		public DBLoginAcct[] getLoginAccts(int[] id){
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getLoginAcct(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad login account name link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBLoginAcct[] arr=new DBLoginAcct[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBLoginAcct getLoginAcct(int id){
			return new DBLoginAcct(db.getRObject(id),db.getWObject(id),id,null);
		}
		public DBLoginAcct newLoginAcct(){
			int ptr=db.createRef();
			return new DBLoginAcct(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}

		/// <summary>
		/// Name-value records default to the root, but the int overloads let any object id serve as
		/// their parent.
		/// </summary>
		public int[] getNameValueIDs(){
			return getNameValueIDs(db.getRoot());
		}
		public int[] getNameValueIDs(int root){
			return db.getLinks(root,(byte)DBLinkConst.t_DBNameValue);
		}
		public DBNameValue[] getNameValues(){
			return getNameValues(getNameValueIDs());
		}
		public DBNameValue[] getNameValues(int root){
			return getNameValues(getNameValueIDs(root));
		}
		public DBNameValue[] getNameValues(int[] id){
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getNameValue(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad name value link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBNameValue[] arr=new DBNameValue[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBNameValue getNameValue(int id){
			return new DBNameValue(db.getRObject(id),db.getWObject(id),id,null);
		}
		public DBNameValue newNameValue(){
			return newNameValue(db.getRoot());
		}
		/// <summary>
		/// The callback's parent is the given root, matching getNameValueIDs(root) for reading
		/// back.
		/// </summary>
		public DBNameValue newNameValue(int root){
			int ptr=db.createRef();
			return new DBNameValue(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,root));
		}
		/// <summary>
		/// Root-linked content rules; old-format rules use a separate link type.
		/// </summary>
		public int[] getContentRuleIDs(){
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBContentRule);
		}
		public DBContentRule[] getContentRules(){
			return getContentRules(getContentRuleIDs());
		}
		/// <summary>
		/// Old-format rules have their own link type and are built directly as DBContentRuleOld;
		/// this class has no single-id getter or creator for them.
		/// </summary>
		public DBContentRuleOld[] getOldContentRules(){
			int[] id=db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBContentRuleOld);
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    DBContentRuleOld rule=new DBContentRuleOld(db.getRObject(id[i]),db.getWObject(id[i]),id[i],null);
			    list.Add(rule);
			  }
			  catch(Exception e){
			    this.log().info("bad old content rule link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBContentRuleOld[] arr=new DBContentRuleOld[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBContentRule[] getContentRules(int[] id){
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getContentRule(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad content rule link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBContentRule[] arr=new DBContentRule[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBContentRule getContentRule(int id){
			return new DBContentRule(db.getRObject(id),db.getWObject(id),id,null);
		}
		public DBContentRule newContentRule(){
			int ptr=db.createRef();
			return new DBContentRule(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		/// <summary>
		/// Returns the first root link of type that builds. A failure is logged with its loop index
		/// and the next id is tried; nothing is removed here. A type other than the three proxy
		/// kinds never returns and ends in the final throw, as does an empty link list.
		/// </summary>
		public DBIProxyServer getProxyServer(byte type){
			int[] id=db.getLinks(db.getRoot(),type);
			for(int i=0;i<id.Length;i++){
				int id2=id[i];
				try{
					DBRObject ro=db.getRObject(id2);
					DBWObject wo=db.getWObject(id2);
					switch(type){
						case DBLinkConst.t_DBFTPProxyServer: return new DBFTPProxyServer(ro,wo,id2,null);
						case DBLinkConst.t_DBPOP3ProxyServer: return new DBPOP3ProxyServer(ro,wo,id2,null);
						case DBLinkConst.t_DBSMTPProxyServer: return new DBSMTPProxyServer(ro,wo,id2,null);
					}
				}
				catch(Exception e){
					this.log().info(i+". failed to get proxy server",e);
				}
			}
			throw new Exception("getProxyServer: no valid value found"+type);
		}
		/// <summary>
		/// The parent is always the root; an unhandled type throws after createRef has run.
		/// </summary>
		public DBIProxyServer newProxyServer(byte type){
			int ptr=db.createRef();
			DBWObject wo=db.getWObject(ptr);
			DBCommitCallback cb=new DBLinkOnCommit(this,db.getRoot());
			switch(type){
				case DBLinkConst.t_DBFTPProxyServer: return new DBFTPProxyServer(null,wo,ptr,cb);
				case DBLinkConst.t_DBPOP3ProxyServer: return new DBPOP3ProxyServer(null,wo,ptr,cb);
				case DBLinkConst.t_DBSMTPProxyServer: return new DBSMTPProxyServer(null,wo,ptr,cb);
			}
			throw new Exception("newProxyServer: invalid type"+type);
		}
		/// <summary>
		/// Passes every root link of the given type to remove, whatever the type.
		/// </summary>
		public void removeProxyServers(byte type){
			int[] id=db.getLinks(db.getRoot(),type);
			for(int i=0;i<id.Length;i++)
				remove(id[i]);
			return;
		}
		/// <summary>
		/// The ret==null test ends the loop at the first id that builds; with no link or only
		/// failures the result is null rather than an exception.
		/// </summary>
		public DBSocks4Proxy getSocks4Proxy(){
			int[] id=db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBSocks4Proxy);
			DBSocks4Proxy ret=null;
			for(int i=0;ret==null && i<id.Length;i++){
			  try{
			    ret=new DBSocks4Proxy(db.getRObject(id[i]),db.getWObject(id[i]),id[i],null);
			  }
			  catch(Exception e){
			    this.log().info("bad proxy link : "+Helper.toHexString(id[i])
			       +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			return ret;
		}
		public DBSocks4Proxy newSocks4Proxy(){
			int ptr=db.createRef();
			return new DBSocks4Proxy(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		/// <summary>
		/// Same first-success scan as getSocks4Proxy.
		/// </summary>
		public DBSocks5Proxy getSocks5Proxy(){
			int[] id=db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBSocks5Proxy);
			DBSocks5Proxy ret=null;
			for(int i=0;ret==null && i<id.Length;i++){
			  try{
			    ret=new DBSocks5Proxy(db.getRObject(id[i]),db.getWObject(id[i]),id[i],null);
			  }
			  catch(Exception e){
			    this.log().info("bad proxy link : "+Helper.toHexString(id[i])
			       +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			return ret;
		}
		public DBSocks5Proxy newSocks5Proxy(){
			int ptr=db.createRef();
			return new DBSocks5Proxy(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		/// <summary>
		/// Same first-success scan as getSocks4Proxy.
		/// </summary>
		public DBHttpProxy getHttpProxy(){
			int[] id=db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBHttpProxy);
			DBHttpProxy ret=null;
			for(int i=0;ret==null && i<id.Length;i++){
				try{
					ret=new DBHttpProxy(db.getRObject(id[i]),db.getWObject(id[i]),id[i],null);
				}
				catch(Exception e){
					this.log().info("bad proxy link : "+Helper.toHexString(id[i])
						+" ,"+e.Message);
					if(m_removeOnBadLink)
						remove(id[i]);
				}
			}
			return ret;
		}
		public DBHttpProxy newHttpProxy(){
			int ptr=db.createRef();
			return new DBHttpProxy(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		/// <summary>
		/// Root-linked group; it can also be linked under another parent via addGroupLink.
		/// </summary>
		public DBGroup newGroup(){
			int ptr=db.createRef();
			return new DBGroup(null,db.getWObject(ptr),ptr
				,new DBLinkOnCommit(this,db.getRoot()));
		}
		public int[] getGroupIDs(){
			return db.getLinks(db.getRoot(),(byte)DBLinkConst.t_DBGroup);
		}
		/// <summary>
		/// Sorts in place with the comparator when one is given; with null the groups stay in link
		/// order.
		/// </summary>
		public DBGroup[] getGroups(ChainedComparator comp){
			DBGroup[] groups=getGroups(getGroupIDs());
			if(comp!=null)
				Array.Sort(groups,comp);
			return groups;
		}
		public DBGroup[] getGroups(int[] id){
			ArrayList list=new ArrayList();
			for(int i=0;i<id.Length;i++){
			  try{
			    list.Add(getGroup(id[i]));
			  }
			  catch(Exception e){
			    this.log().info("bad group link : "+Helper.toHexString(id[i])
			    +" ,"+e.Message);
			    if(m_removeOnBadLink)
			      remove(id[i]);
			  }
			}
			DBGroup[] arr=new DBGroup[list.Count];list.CopyTo(arr,0);
			return arr;
		}
		public DBGroup getGroup(int id){
			return new DBGroup(db.getRObject(id),db.getWObject(id),id,null);
		}
		/// <summary>
		/// Membership reuses the t_DBUser link type with the group id as parent, the same type the
		/// root uses to list all users; sorting follows the same null rule as getGroups.
		/// </summary>
		public DBUser[] getGroupMembers(int groupid, ChainedComparator comp){
			DBUser[] users=getUsersFromIDs(getGroupMemberIDs(groupid));
			if(comp!=null)
				Array.Sort(users,comp);
			return users;
		}
		public int[] getGroupMemberIDs(int groupid){
			return db.getLinks(groupid,(byte)DBLinkConst.t_DBUser);
		}
		/// <summary>
		/// Touches only the group's links; the member's own record and root link are not changed
		/// here.
		/// </summary>
		public void addMember(int groupid, int memberid){
			db.createLink(groupid,(byte)DBLinkConst.t_DBUser, memberid);
		}
		/// <summary>
		/// Drops only the group-to-user link; the user id is not passed to remove.
		/// </summary>
		public void removeMember(int groupid, int memberid){
			db.removeLink(groupid,(byte)DBLinkConst.t_DBUser, memberid);
		}
		/// <summary>
		/// Reads groups linked under any parent id, with the same skip rule and sort rule as
		/// getGroups.
		/// </summary>
		public DBGroup[] getGroupLinks(int parentid, ChainedComparator comp){
			int[] groupIDs=db.getLinks(parentid,(byte)DBLinkConst.t_DBGroup);
			DBGroup[] groups=getGroups(groupIDs);
			if(comp!=null)
				Array.Sort(groups,comp);
			return groups;
		}
		/// <summary>
		/// Links an existing group under parentid; removeGroupLink drops that same link and leaves
		/// the group record.
		/// </summary>
		public void addGroupLink(int parentid, int groupid){
			db.createLink(parentid,(byte)DBLinkConst.t_DBGroup, groupid);
		}
		public void removeGroupLink(int parentid, int groupid){
			db.removeLink(parentid,(byte)DBLinkConst.t_DBGroup, groupid);
		}
	}
}
