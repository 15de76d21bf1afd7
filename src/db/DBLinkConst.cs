namespace dorsalin.db
{
/// <summary>
/// Link types under which records hang from their parent: each is the TYPE of the record class it
/// names (DBLinkOnCommit links a new record under its getType()).
/// </summary>
public class DBLinkConst
{
    public const byte t_DBContact = DBConstants.USER_CONTACT_LINKTYPE;
    public const byte t_DBContactOf = DBConstants.USER_CONTACTOF_LINKTYPE;
    public const byte t_DBAIMEnabled = DBAIMEnabled.TYPE;
    public const byte t_DBAliasHostnameEnabled = DBAliasHostnameEnabled.TYPE;
    public const byte t_DBAlwaysCountMsgsEnabled = DBAlwaysCountMsgsEnabled.TYPE;
    public const byte t_DBAlwaysSecureEnabled = DBAlwaysSecureEnabled.TYPE;
    public const byte t_DBAlwaysSecureListMember = DBAlwaysSecureListMember.TYPE;
    public const byte t_DBAudioEnabled = DBAudioEnabled.TYPE;
    public const byte t_DBAudioMember = DBAudioMember.TYPE;
    public const byte t_DBCPArchiveDisabled = DBCPArchiveDisabled.TYPE;
    public const byte t_DBCPArchiveEnabled = DBCPArchiveEnabled.TYPE;
    public const byte t_DBCPStrictSecDisabled = DBCPStrictSecDisabled.TYPE;
    public const byte t_DBCPStrictSecEnabled = DBCPStrictSecEnabled.TYPE;
    public const byte t_DBCamEnabled = DBCamEnabled.TYPE;
    public const byte t_DBCamMember = DBCamMember.TYPE;
    public const byte t_DBContentBlockEnabled = DBContentBlockEnabled.TYPE;
    public const byte t_DBContentNotifEnabled = DBContentNotifEnabled.TYPE;
    public const byte t_DBContentPolicyEnabled = DBContentPolicyEnabled.TYPE;
    public const byte t_DBContentRule = DBContentRule.TYPE;
    public const byte t_DBContentRuleOld = DBContentRuleOld.TYPE;
    public const byte t_DBConversation = DBConversation.TYPE;
    public const byte t_DBEmailNotif = DBEmailNotif.TYPE;
    public const byte t_DBFTPProxyServer = DBFTPProxyServer.TYPE;
    public const byte t_DBFTPServerEnabled = DBFTPServerEnabled.TYPE;
    public const byte t_DBFileTransfer = DBFileTransfer.TYPE;
    public const byte t_DBFileTransferAuditingEnabled = DBFileTransferAuditingEnabled.TYPE;
    public const byte t_DBFileTransferEnabled = DBFileTransferEnabled.TYPE;
    public const byte t_DBFileTransferMember = DBFileTransferMember.TYPE;
    public const byte t_DBFriendlyName = DBFriendlyName.TYPE;
    public const byte t_DBGameEnabled = DBGameEnabled.TYPE;
    public const byte t_DBGameMember = DBGameMember.TYPE;
    public const byte t_DBGroup = DBGroup.TYPE;
    public const byte t_DBHttpProxy = DBHttpProxy.TYPE;
    public const byte t_DBIPACLEnabled = DBIPACLEnabled.TYPE;
    public const byte t_DBIndexerEnabled = DBIndexerEnabled.TYPE;
    public const byte t_DBLicense = DBLicense.TYPE;
    public const byte t_DBLocalIPLockEnabled = DBLocalIPLockEnabled.TYPE;
    public const byte t_DBLogEnabled = DBLogEnabled.TYPE;
    public const byte t_DBLogListMember = DBLogListMember.TYPE;
    public const byte t_DBLoginACLEnabled = DBLoginACLEnabled.TYPE;
    public const byte t_DBLoginACLMember = DBLoginACLMember.TYPE;
    public const byte t_DBLoginAcct = DBLoginAcct.TYPE;
    public const byte t_DBLoginAcctsEnabled = DBLoginAcctsEnabled.TYPE;
    public const byte t_DBMSNEnabled = DBMSNEnabled.TYPE;
    public const byte t_DBMailMessage = DBMailMessage.TYPE;
    public const byte t_DBMessage = DBMessage.TYPE;
    public const byte t_DBNameSuffixEnabled = DBNameSuffixEnabled.TYPE;
    public const byte t_DBNameValue = DBNameValue.TYPE;
    public const byte t_DBNotifRecipientEnabled = DBNotifRecipientEnabled.TYPE;
    public const byte t_DBNotifSenderEnabled = DBNotifSenderEnabled.TYPE;
    public const byte t_DBPOP3ProxyServer = DBPOP3ProxyServer.TYPE;
    public const byte t_DBPeerNameSuffixEnabled = DBPeerNameSuffixEnabled.TYPE;
    public const byte t_DBPeriodicReportEnabled = DBPeriodicReportEnabled.TYPE;
    public const byte t_DBPeriodicReportNotif = DBPeriodicReportNotif.TYPE;
    public const byte t_DBPeriodicReportNotifUser = DBPeriodicReportNotifUser.TYPE;
    public const byte t_DBPermissionEnabled = DBPermissionEnabled.TYPE;
    public const byte t_DBPermissionListMember = DBPermissionListMember.TYPE;
    public const byte t_DBPresence = DBPresence.TYPE;
    public const byte t_DBPresenceEnabled = DBPresenceEnabled.TYPE;
    public const byte t_DBPresenceStatus = DBPresenceStatus.TYPE;
    public const byte t_DBProxyEnabled = DBProxyEnabled.TYPE;
    public const byte t_DBProxydPortsWhiteListEnabled = DBProxydPortsWhiteListEnabled.TYPE;
    public const byte t_DBSMTPProxyServer = DBSMTPProxyServer.TYPE;
    public const byte t_DBSocialNetworkEnabled = DBSocialNetworkEnabled.TYPE;
    public const byte t_DBSocks4Proxy = DBSocks4Proxy.TYPE;
    public const byte t_DBSocks4ProxydEnabled = DBSocks4ProxydEnabled.TYPE;
    public const byte t_DBSocks5Proxy = DBSocks5Proxy.TYPE;
    public const byte t_DBTxtReplaceEnabled = DBTxtReplaceEnabled.TYPE;
    public const byte t_DBUser = DBUser.TYPE;
    public const byte t_DBYIMEnabled = DBYIMEnabled.TYPE;
    public const byte t_DBSniffEnabled = DBSniffEnabled.TYPE;
}
}
