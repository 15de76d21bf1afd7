/*
 * Abstract base for per-connection packet factories; subclasses supply protocol parsing through
 * createProtocolPacket and the other abstract members. It keeps identifying strings, a stack of
 * pending packets that the caller drains, and policy helpers. Those helpers consult feature
 * configs fetched lazily from ComponentRegistry and cached in static fields shared by every
 * instance. They cover message permission, the secure-IM link decision, content-policy commands
 * typed as chat text, and notification rules. A notification fires once per instance, or when a
 * conversation's state changes, the latter tracked in static synchronized maps. Nearly every check
 * first returns a default when cProxyConf() is disabled: true for permission, false elsewhere.
 */
namespace dorsalin.util {
	using dorsalin.proxy;
	using System.Collections;
	using dorsalin.framework;
	using dorsalin.net;
	using dorsalin.log;
	using dorsalin.db;
	using dorsalin.proxy.archive;
	using System;
    using dorsalin.proxy.security;

	public abstract class BasePacketFactory : LookupCapability, PacketFactory, Disposable
	{
        protected string m_uniqueID;
        //For CP logging purposes.
        protected string m_remoteAddr;
        /// <summary>
        /// Shared counter. Each constructor increments it and keeps the new value as a decimal
        /// string, so the first instance gets "1" and the second "2".
        /// </summary>
        public static int s_uniqueID = 0;

		public BasePacketFactory(){
			m_uniqueID = (++s_uniqueID)+"";
		}

		protected string m_proxydClientIP = null;
		protected string m_connInfo= "";

        /// <summary>
        /// Accepts every buffer without looking at it.
        /// </summary>
        public bool isProtocolSupported( Buffer buf ){ return true; }
        public abstract bool isAutoIncrReadBuffer();
        public abstract string getUserID();
        public abstract PDU createProtocolPacket( Buffer buf, bool client, Ref flowarg, BoolRef forwardPDU );

		public void setProxydClientIP(string ip)
		{
			m_proxydClientIP = ip;
		}
		public string getProxydClientIP()
		{
			return m_proxydClientIP;
		}
        public void setRemoteAddr(string remoteAddr)
        {   m_remoteAddr = remoteAddr;
        }
		public void setConnInfo(string connInfo)
		{
			m_connInfo = connInfo;
		}	
		private Stack m_pendingPktsStack = null;
		/// <summary>
		/// Pops the most recently added packet (last in, first out) and copies the forward flag
		/// stored as that packet's BoolRef context into the caller's flag. Call only after
		/// hasPendingPackets returned true.
		/// </summary>
		public PDU getPendingPacket(BoolRef forwardPDU)
		{
			PDU ret = (PDU)m_pendingPktsStack.Pop();
			BoolRef pktfw = (BoolRef)ret.getContext();
			forwardPDU.set(pktfw.get());
			return ret;
		}
		/// <summary>
		/// Creates the stack on first use. The PDU must carry a BoolRef context, which
		/// getPendingPacket reads.
		/// </summary>
		protected void addToPendingPackets(PDU pdu)
		{
			if(m_pendingPktsStack == null)
			{
				m_pendingPktsStack = new Stack();
			}
			m_pendingPktsStack.Push(pdu);
		}
		/// <summary>
		/// Drops an emptied stack, so the next add starts a new one.
		/// </summary>
		public bool hasPendingPackets()
		{
			if(m_pendingPktsStack==null)
				return false;
			if(m_pendingPktsStack.Count == 0)
			{
				m_pendingPktsStack = null;
				return false;
			}
			return true;
		}
        protected string notAllowedIMMsg()
        {
        	return LookupCapability.cArchive().getProperty( dorsalin.proxy.core.Constants.NOTIFMSG_BLOCKED_NAME );
        }
        protected string blockedMsgContent()
        {
        	return LookupCapability.cArchive().getProperty( dorsalin.proxy.core.Constants.NOTIFMSG_BLOCKED_CONTENT_NAME );
        }
        /// <summary>
        /// Chooses one of four archive property names from the result's archived and secured flags.
        /// </summary>
        protected string internalNotifMsg( TransformResult res )
        {
        	if( res.isArchived() ){
        		if( res.isSecured() )
        			return LookupCapability.cArchive().getProperty( dorsalin.proxy.core.Constants.INT_NOTIFMSG_ARCHIVE_SECURE_NAME );
        		else
        			return LookupCapability.cArchive().getProperty( dorsalin.proxy.core.Constants.INT_NOTIFMSG_ARCHIVE_NOSECURE_NAME );
        	}
        	else{
        		if( res.isSecured() )
        			return LookupCapability.cArchive().getProperty( dorsalin.proxy.core.Constants.INT_NOTIFMSG_NOARCHIVE_SECURE_NAME );
        		else
        			return LookupCapability.cArchive().getProperty( dorsalin.proxy.core.Constants.INT_NOTIFMSG_NOARCHIVE_NOSECURE_NAME );
        	}
        }
        /// <summary>
        /// Chooses between two property names using only the archived flag; security does not enter
        /// into it.
        /// </summary>
        protected string externalNotifMsg( bool archived )
        {
        	if( archived == false )
        		return LookupCapability.cArchive().getProperty( dorsalin.proxy.core.Constants.EXT_NOTIFMSG_NOARCHIVE_NOSEC_NAME );
        	else
        		return LookupCapability.cArchive().getProperty( dorsalin.proxy.core.Constants.EXT_NOTIFMSG_ARCHIVE_NOSEC_NAME );
        }
		/// <summary>
		/// When the configured link ends with "=", the hex form of "protocol,to,from" is appended.
		/// Note that the recipient comes before the sender: protocol "aim", to "bob", from "al"
		/// encodes "aim,bob,al".
		/// </summary>
		protected string secureIMLink(string protocol, string from, string to)
		{
			string t = LookupCapability.cArchive().getProperty( dorsalin.proxy.core.Constants.EXT_SECUREIMLINK_NAME );
			if(t.EndsWith("=")){
				string v = Helper.toHex(protocol+","+to+","+from);
				t += v;
			}
			return t;
		}
		/// <summary>
		/// Decides only for exactly one recipient; an empty or multi-recipient array gives false.
		/// </summary>
		public bool isSendSecureIMLink(string protocol, string from, string[] to)
		{
			if(!cProxyConf().isEnabled())
				return false;
			return (to.Length==1) && isSendSecureIMLink(protocol, from, to[0]);
		}
		/// <summary>
		/// True when the security config allows the recipient, or, with content policy enabled, the
		/// conversation has strict security on. The intra-group check can also make it true.
		/// </summary>
		public bool isSendSecureIMLink(string protocol, string from, string to)
		{
			if(!cProxyConf().isEnabled())
				return false;
			if(s_secConf==null)
				s_secConf=(DBFeatureConfig)ComponentRegistry.get("security-config");
			bool ret = s_secConf.isAllowed( protocol, to );
			if( !ret && cpConfig().isEnabled() ){
				ConvInfo convinfo = LookupCapability.cArchive().getConvInfo( protocol, from, to);
				ret = convinfo.cpStrictSecEnabled;
			}
			ret = ret || s_secConf.isInIntraGroup(protocol, from, to);
			return ret;
		}
		/// <summary>
		/// Fetched once and kept in a static field shared by all factories.
		/// </summary>
		public DBFeatureConfig ftConfig(){
			if(s_ftConf==null)
				s_ftConf=(DBFeatureConfig)ComponentRegistry.get("filetransfer-config");
			return s_ftConf;
		}
		private DBFeatureConfig cpConfig(){
			if(s_cpConf==null)
				s_cpConf=(DBFeatureConfig)ComponentRegistry.get("contentpolicy-config");
			return s_cpConf;
		}
		/// <summary>
		/// Handles only a single recipient; any other count returns null.
		/// </summary>
		public string getContentPolicyChange(string protocol, string from, string[] to, string msg)
		{
			if(to.Length==1)
				return getContentPolicyChange( protocol, from, to[0], msg);
			return null;
		}
		/// <summary>
		/// Strips HTML, then compares the text case-insensitively with each policy command. A match
		/// sets the matching enabled/disabled pair to opposite values, while reset clears all four,
		/// and the confirmation text is returned. Any other text, or content policy being disabled,
		/// gives null.
		/// </summary>
		public string getContentPolicyChange(string protocol, string from, string to, string msg)
		{
			MsgArchive ar = LookupCapability.cArchive();
			if( cpConfig().isEnabled() ){
				ConvInfo convinfo = ar.getConvInfo( protocol, from, to);
				msg = Helper.stripHTML(msg);
				if( String.Compare( msg, dorsalin.proxy.core.Constants.CP_STRICTSEC, true ) == 0 ){
					ar.cpStrictSecEnabled( protocol, from, to, true);
					ar.cpStrictSecDisabled( protocol, from, to, false);
					return dorsalin.proxy.core.Constants.CP_STRICTSEC_MSG;
				}
				else if( String.Compare( msg, dorsalin.proxy.core.Constants.CP_BESTEFFORTSEC, true ) == 0 ){
					ar.cpStrictSecEnabled( protocol, from, to, false);
					ar.cpStrictSecDisabled( protocol, from, to, true);
					return dorsalin.proxy.core.Constants.CP_BESTEFFORTSEC_MSG;
				}
				else if( String.Compare( msg, dorsalin.proxy.core.Constants.CP_ARCHIVE, true ) == 0 ){
					ar.cpArchiveEnabled( protocol, from, to, true);
					ar.cpArchiveDisabled( protocol, from, to, false);
					return dorsalin.proxy.core.Constants.CP_ARCHIVE_MSG;
				}
				else if( String.Compare( msg, dorsalin.proxy.core.Constants.CP_NOARCHIVE, true ) == 0 ){
					ar.cpArchiveEnabled( protocol, from, to, false);
					ar.cpArchiveDisabled( protocol, from, to, true);
					return dorsalin.proxy.core.Constants.CP_NOARCHIVE_MSG;
				}
				else if( String.Compare( msg, dorsalin.proxy.core.Constants.CP_RESET, true ) == 0 ){
					ar.cpArchiveEnabled( protocol, from, to, false);
					ar.cpArchiveDisabled( protocol, from, to, false);
					ar.cpStrictSecEnabled( protocol, from, to, false);
					ar.cpStrictSecDisabled( protocol, from, to, false);
					return dorsalin.proxy.core.Constants.CP_RESET_MSG;
				}
			}
			return null;
		}

		/// <summary>
		/// Allowed when the permission rules pass, or when sender and recipient are in the same
		/// intra group.
		/// </summary>
		public bool isMessageAllowed(DBFeatureConfig allowConf, string protocol, string from, string to) 
		{
			bool ret = isMessageAllowedInternal( allowConf, protocol, from, to );
			ret = ret || cIMPermissionConf().isInIntraGroup(protocol, from, to);
			return ret;
		}
		/// <summary>
		/// With allowConf enabled, messages are allowed unless either party is on the never list.
		/// With it disabled, they are refused unless either party is on the always list.
		/// </summary>
		public bool isMessageAllowedInternal(DBFeatureConfig allowConf, string protocol, string from, string to) 
		{
			if(!cProxyConf().isEnabled())
				return true; // message by default is allowed
			if(allowConf.isEnabled()){
				if(cIMPermissionConf().isInNeverList(protocol,from)){
					return false;
				}
				if(cIMPermissionConf().isInNeverList(protocol,to)){
					return false;
				}
				return true;
			}
			else{
				if(cIMPermissionConf().isInAlwaysList(protocol,from)){
					return true;
				}
				if(cIMPermissionConf().isInAlwaysList(protocol,to)){
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// One permitted recipient is enough, and the loop stops at it. An empty array relies on
		/// the intra-group check alone.
		/// </summary>
		public bool isMessageAllowed(DBFeatureConfig allowConf, string protocol, string from, string[] to) 
		{
			if(!cProxyConf().isEnabled())
				return true; // message by default is allowed

			bool ret=false;
			for(int i=0; !ret && (i<to.Length); i++){
				ret = isMessageAllowedInternal(allowConf,protocol,from,to[i]);
			}
			ret = ret || cIMPermissionConf().isInIntraGroup(protocol, from, to);
			return ret;
		}
		/// <summary>
		/// Static caches filled on first use and shared by every instance.
		/// </summary>
		private static DBFeatureConfig s_notifInternalCapabilityConf = null;
		private static DBFeatureConfig s_notifExternalCapabilityConf = null;
		private static DBFeatureConfig s_secConf = null;
		private static DBFeatureConfig s_permissionConf = null;
		private static DBFeatureConfig s_cpConf = null;
		private static DBFeatureConfig s_ftConf = null;

		/// <summary>
		/// Per-instance one-shot flags. isNotifInternalConf and isNotifExternalConf also clear
		/// them, including calls made through the state-change methods, so those calls disable the
		/// later one-shot checks.
		/// </summary>
		private bool m_notifInternalCapability = true;
		private bool m_notifExternalCapability = true;
		/// <summary>
		/// Shared across all factories. They map a conversation direction to the last notified
		/// state and its time.
		/// </summary>
		private static Hashtable s_intNotifMap = Hashtable.Synchronized( new Hashtable() );
		private static Hashtable s_extNotifMap = Hashtable.Synchronized( new Hashtable() );

		public bool isNotifInternalConf()
		{
			if(!cProxyConf().isEnabled())
				return false;
			if(s_notifInternalCapabilityConf==null)
				s_notifInternalCapabilityConf=(DBFeatureConfig)ComponentRegistry.get("notifsender-config");
			m_notifInternalCapability = false;
			return s_notifInternalCapabilityConf.isEnabled();
		}
		public bool isNotifExternalConf(){
			if(!cProxyConf().isEnabled())
				return false;
			if(s_notifExternalCapabilityConf==null)
				s_notifExternalCapabilityConf=(DBFeatureConfig)ComponentRegistry.get("notifrecipient-config");
			m_notifExternalCapability = false;
			return s_notifExternalCapabilityConf.isEnabled();
		}

		protected bool isNotifInternalOnStateChange(string protocol, string extID, string intID, TransformResult res){
			if(!cProxyConf().isEnabled())
				return false;
			if(isNotifInternalConf()){
				// The key uses only the protocol's first character, so protocol must be non-empty:
				// "aim", "x", "y" gives "a:x->y", with a value such as "True:False".
				string k = protocol[0]+":"+extID+"->"+intID;
				string v = res.isSecured()+":"+res.isArchived();
				return isNotifStateChange( k, v, s_intNotifMap, "int" );
			}
			else return false;
		}
		protected bool isNotifExternalOnStateChange(string protocol, string intID, string[] extID, TransformResult res){
			if(!cProxyConf().isEnabled())
				return false;
			return (extID.Length==1) && isNotifExternalOnStateChange(protocol,intID,extID[0], res);
		}
		protected bool isNotifExternalOnStateChange(string protocol, string intID, string extID, TransformResult res){
			if(!cProxyConf().isEnabled())
				return false;
			if(isNotifExternalConf()){
				string k = protocol[0]+":"+intID+"->"+extID;
				// Only the secured flag is tracked, so a change in archiving alone does not count
				// as a state change here.
				string v = res.isSecured()+"";
				return isNotifStateChange( k, v, s_extNotifMap, "ext" );
			}
			else return false;
		}
		/// <summary>
		/// Returns true and stores a new TimeValue when the key is new or its value differs. An
		/// unchanged value gives true only when isRenewOnExpired reports so.
		/// </summary>
		private bool isNotifStateChange(string k, string v, Hashtable map, string desc)
		{
			TimeValue tmval = (TimeValue)map[k];
			if((tmval==null)||(tmval.obj.Equals(v)==false)){
				// notify as state change
				tmval = new TimeValue(v);
				map[k]=tmval;
				return true;
			}
			else{
				if(tmval.isRenewOnExpired()){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Can be true only on the first call for this instance, and only if internal notification
		/// is configured.
		/// </summary>
		public bool isNotifInternal(){
			if(!cProxyConf().isEnabled())
				return false;
			if(m_notifInternalCapability){
				m_notifInternalCapability = false;
				if(isNotifInternalConf()){
					return true;
				}
			}
			return false;				
		}
		/// <summary>
		/// The first call clears the flag whatever the outcome. It returns true only then, for an
		/// unsecured result with external notification configured.
		/// </summary>
		public bool isNotifExternal(TransformResult res){
			if(!cProxyConf().isEnabled())
				return false;
			if(m_notifExternalCapability){
				bool ext = isNotifExternalConf();
				m_notifExternalCapability = false;
				if(res.isSecured()==false){
					if(ext){
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The result depends only on the proxy and content-block configs.
		/// </summary>
		public bool isMessageBlockEnabled(string protocol){
			if(!cProxyConf().isEnabled())
				return false;
			return cContentBlockConf().isEnabled();
		}

		/// <summary>
		/// Empty hook for subclasses to run after a PDU is written.
		/// </summary>
		public virtual void postWritePDU()
		{
		}

		abstract public bool isProcessingDone();
		abstract public void dispose();
	}
}
