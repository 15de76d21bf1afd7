/*
 * Gives subclasses getters for shared components held in ComponentRegistry under fixed string
 * keys. Each getter looks its key up on the first call, casts the result to the expected type and
 * keeps it in a static field. Every instance and subclass therefore shares one cached reference
 * per key. A lookup that yields null is not cached and is tried again on the next call, while a
 * cached reference is never refreshed, even if the registry entry changes later. Only cArchive and
 * cUpstreamProxy are static; the rest are instance methods over the same static fields.
 */
namespace dorsalin.proxy;

using System;
using dorsalin.framework;
using dorsalin.db;
using dorsalin.log;
using dorsalin.util;
using dorsalin.search;
using dorsalin.proxy.archive;
using dorsalin.proxy.sniff;
using dorsalin.proxy.kd;
using dorsalin.proxy.security;
using dorsalin.httpd;
using dorsalin.proxyd.socks4;
using dorsalin.net;

/// <summary>
/// Lazy ComponentRegistry lookups for archive, KD, sniff, auth, http, socks4, upstream proxy.
/// </summary>
public class LookupCapability : LogCapability
{
	// Some functional handlers
	private static MsgArchive s_archive = null;
	private static TimeOffset s_ts = null;
	private static SniffFactory s_sniffFactory = null;
	private static Sniffer s_sniffer = null;
	private static Indexer s_indexer = null;
	private static DBContentNotifService s_contentNotif = null;
	private static KDClientKeyMsgIDStore s_kdClientStore = null;
	private static KDClient s_kdClient = null;
	/// <summary>
	/// Client-side caches, each filled by the getter of the same type below.
	/// </summary>
	private static AuthToken s_authToken = null;
	private static HttpdListener s_httpd = null;
	private static Authenticator s_authenticator = null;
	private static KDServerStat s_kdServerStat = null;
	private static DBFeatureConfig s_ftAuditConf = null;
	private static DBFeatureConfig s_socks4ProxydConf = null;
	private static DBFeatureConfig s_indexerConf = null;
	private static DBFeatureConfig s_alwaysCountMsgsConf = null;
	private static DBFeatureConfig s_loginAcctsConf = null;
	private static KDServerPingThread s_kdSrvPing = null;

	/// <summary>
	/// Each DBFeatureConfig field caches a different registry key and is filled on the first
	/// successful use of its own getter.
	/// </summary>
	private static DBFeatureConfig s_imPermissionConf = null;
	private static DBFeatureConfig s_aliasHostnameConf = null;
	private static DBFeatureConfig s_aimAllowConf = null;
	private static DBFeatureConfig s_yimAllowConf = null;
	private static DBFeatureConfig s_msnAllowConf = null;
	private static DBFeatureConfig s_contentBlockConf = null;
	private static DBFeatureConfig s_proxyConf = null;
	private static DBFeatureConfig s_txtReplaceConf = null;
	private static DBFeatureConfig s_localIPLock = null;
	private static DBFeatureConfig s_sniffConf = null;
	private static DBFeatureConfig s_proxyPortWhiteListConf = null;
	private static DBFeatureConfig s_ipaclConf = null;

	/// <summary>
	/// Server-side caches; s_msgIDStore reads the same registry key as s_kdClientStore.
	/// </summary>
	private static KDListenerConnectionMap s_kdConnMap = null;
	private static PeerConnectionMgr s_kdPeerMgr = null;
	private static KDSrvLicenseStore s_kdLicenseStore = null;
	private static KDClientKeyMsgIDStore s_msgIDStore = null;

	private static UpstreamProxyConf s_upstreamProxy = null;
	private static Socks4Listener s_socks4Listener = null;

	private static FlowMgr s_flowMgr = null;

	public static MsgArchive cArchive()
	{
		// Static, so it can be called without an instance.
		if (s_archive == null)
		{
			// The cast runs on every lookup that is not yet cached, and an object of another type
			// under the key throws InvalidCastException. If the registry returns null, null goes
			// back to the caller and the lookup repeats next time.
			s_archive = (MsgArchive)ComponentRegistry.get("archive");
		}
		return s_archive;
	}
	public TimeOffset cTimeOffset()
	{
		if (s_ts == null)
		{
			s_ts = (TimeOffset)ComponentRegistry.get("time-offset");
		}
		return s_ts;
	}
	public SniffFactory cSniffFactory()
	{
		if (s_sniffFactory == null)
		{
			s_sniffFactory = (SniffFactory)ComponentRegistry.get("sniff-factory");
		}
		return s_sniffFactory;
	}
	public Sniffer cSniffer()
	{
		if (s_sniffer == null)
		{
			s_sniffer = (Sniffer)ComponentRegistry.get("sniffer");
		}
		return s_sniffer;
	}
	public KDClientKeyMsgIDStore cKDClientStore()
	{
		if (s_kdClientStore == null)
		{
			// Reads the same key as cKDMsgIDStore but caches into its own field, so each getter
			// performs its own first lookup.
			s_kdClientStore = (KDClientKeyMsgIDStore)ComponentRegistry.get("kd-clientstore");
		}
		return s_kdClientStore;
	}
	public KDClient cKDClient()
	{
		if (s_kdClient == null)
		{
			s_kdClient = (KDClient)ComponentRegistry.get("kd-client");
		}
		return s_kdClient;
	}
	public AuthToken cAuthToken()
	{
		if (s_authToken == null)
		{
			s_authToken = (AuthToken)ComponentRegistry.get("auth-token");
		}
		return s_authToken;
	}
	public HttpdListener chttpd()
	{
		if (s_httpd == null)
		{
			// The key http-server, like flowmgr, kd-client, kd-clientstore, kdsrv-ping and
			// proxyd-socks4 used below, is also a section name in GlobalConfig's default tree.
			s_httpd = (HttpdListener)ComponentRegistry.get("http-server");
		}
		return s_httpd;
	}

	public Authenticator cAuthenticator()
	{
		if (s_authenticator == null)
		{
			s_authenticator = (Authenticator)ComponentRegistry.get("authenticator");
		}
		return s_authenticator;
	}

	public KDServerStat cKDServerStat()
	{
		if (s_kdServerStat == null)
		{
			s_kdServerStat = (KDServerStat)ComponentRegistry.get("stat-kdserver");
		}
		return s_kdServerStat;
	}

	public DBFeatureConfig cFTAuditConf()
	{
		if (s_ftAuditConf == null)
		{
			s_ftAuditConf = (DBFeatureConfig)ComponentRegistry.get("filetransferaudit-config");
		}
		return s_ftAuditConf;
	}
	public DBFeatureConfig cSocks4ProxydConf()
	{
		if (s_socks4ProxydConf == null)
		{
			s_socks4ProxydConf = (DBFeatureConfig)ComponentRegistry.get("proxyd-socks4-config");
		}
		return s_socks4ProxydConf;
	}
	public DBFeatureConfig cIndexerConf()
	{
		if (s_indexerConf == null)
		{
			s_indexerConf = (DBFeatureConfig)ComponentRegistry.get("indexer-config");
		}
		return s_indexerConf;
	}
	public DBFeatureConfig cAlwaysCountMsgsConf()
	{
		if (s_alwaysCountMsgsConf == null)
		{
			s_alwaysCountMsgsConf = (DBFeatureConfig)ComponentRegistry.get("alwayscountmsgs-config");
		}
		return s_alwaysCountMsgsConf;
	}
	public DBFeatureConfig cLoginAcctsConf()
	{
		if (s_loginAcctsConf == null)
		{
			s_loginAcctsConf = (DBFeatureConfig)ComponentRegistry.get("loginaccts-config");
		}
		return s_loginAcctsConf;
	}
	public KDServerPingThread cKDServerPing()
	{
		if (s_kdSrvPing == null)
		{
			s_kdSrvPing = (KDServerPingThread)ComponentRegistry.get("kdsrv-ping");
		}
		return s_kdSrvPing;
	}
	public Indexer cIndexer()
	{
		if (s_indexer == null)
		{
			s_indexer = (Indexer)ComponentRegistry.get("indexer");
		}
		return s_indexer;
	}
	public DBContentNotifService cBackground()
	{
		if (s_contentNotif == null)
		{
			s_contentNotif = (DBContentNotifService)ComponentRegistry.get("content-notif");
		}
		return s_contentNotif;
	}

	public DBFeatureConfig cIMPermissionConf()
	{
		if (s_imPermissionConf == null)
		{
			s_imPermissionConf = (DBFeatureConfig)ComponentRegistry.get("permission-config");
		}
		return s_imPermissionConf;
	}
	public DBFeatureConfig cAliasHostnameConf()
	{
		if (s_aliasHostnameConf == null)
		{
			s_aliasHostnameConf = (DBFeatureConfig)ComponentRegistry.get("aliashostname-config");
		}
		return s_aliasHostnameConf;
	}
	public DBFeatureConfig cAIMAllowConf()
	{
		if (s_aimAllowConf == null)
		{
			s_aimAllowConf = (DBFeatureConfig)ComponentRegistry.get("aimallow-config");
		}
		return s_aimAllowConf;
	}
	public DBFeatureConfig cYIMAllowConf()
	{
		if (s_yimAllowConf == null)
		{
			s_yimAllowConf = (DBFeatureConfig)ComponentRegistry.get("yimallow-config");
		}
		return s_yimAllowConf;
	}
	public DBFeatureConfig cMSNAllowConf()
	{
		if (s_msnAllowConf == null)
		{
			s_msnAllowConf = (DBFeatureConfig)ComponentRegistry.get("msnallow-config");
		}
		return s_msnAllowConf;
	}
	public DBFeatureConfig cContentBlockConf()
	{
		if (s_contentBlockConf == null)
		{
			s_contentBlockConf = (DBFeatureConfig)ComponentRegistry.get("contentblock-config");
		}
		return s_contentBlockConf;
	}
	public DBFeatureConfig cProxyConf()
	{
		if (s_proxyConf == null)
		{
			s_proxyConf = (DBFeatureConfig)ComponentRegistry.get("proxy-config");
		}
		return s_proxyConf;
	}
	public DBFeatureConfig cTxtReplaceConf()
	{
		if (s_txtReplaceConf == null)
		{
			s_txtReplaceConf = (DBFeatureConfig)ComponentRegistry.get("txtreplace-config");
		}
		return s_txtReplaceConf;
	}
	public DBFeatureConfig cLocalIPLock()
	{
		if (s_localIPLock == null)
		{
			s_localIPLock = (DBFeatureConfig)ComponentRegistry.get("localiplock-config");
		}
		return s_localIPLock;
	}
	public DBFeatureConfig cSniffConf()
	{
		if (s_sniffConf == null)
		{
			s_sniffConf = (DBFeatureConfig)ComponentRegistry.get("sniff-config");
		}
		return s_sniffConf;
	}
	public KDListenerConnectionMap cKDConnMap()
	{
		if (s_kdConnMap == null)
		{
			s_kdConnMap = (KDListenerConnectionMap)ComponentRegistry.get("kdserver-connectionmap");
		}
		return s_kdConnMap;
	}
	public PeerConnectionMgr cKDPeerMgr()
	{
		if (s_kdPeerMgr == null)
		{
			// The registry object is cast to KDSrvPeerManager, not to the declared
			// PeerConnectionMgr. The registered object must therefore be a KDSrvPeerManager, even
			// though callers see only the wider type.
			s_kdPeerMgr = (KDSrvPeerManager)ComponentRegistry.get("kdserver-peermgr");
		}
		return s_kdPeerMgr;
	}
	public KDSrvLicenseStore cKDLicenseStore()
	{
		if (s_kdLicenseStore == null)
		{
			s_kdLicenseStore = (KDSrvLicenseStore)ComponentRegistry.get("kdserver-license-store");
		}
		return s_kdLicenseStore;
	}
	public KDClientKeyMsgIDStore cKDMsgIDStore()
	{
		if (s_msgIDStore == null)
		{
			// Shares its key with cKDClientStore, but the result is cached in s_msgIDStore,
			// separately from s_kdClientStore.
			s_msgIDStore = (KDClientKeyMsgIDStore)ComponentRegistry.get("kd-clientstore");
		}
		return s_msgIDStore;
	}

	/// <summary>
	/// Static like cArchive, reading the upstreamproxy entry into a static field.
	/// </summary>
	public static UpstreamProxyConf cUpstreamProxy()
	{
		if (s_upstreamProxy == null)
		{
			s_upstreamProxy = (UpstreamProxyConf)ComponentRegistry.get("upstreamproxy");
		}
		return s_upstreamProxy;
	}

	public Socks4Listener cSocks4Listener()
	{
		if (s_socks4Listener == null)
		{
			// proxyd-socks4 holds the listener itself, while cSocks4ProxydConf reads
			// proxyd-socks4-config, a separate entry.
			s_socks4Listener = (Socks4Listener)ComponentRegistry.get("proxyd-socks4");
		}
		return s_socks4Listener;
	}

	public FlowMgr cFlowMgr()
	{
		if (s_flowMgr == null)
		{
			s_flowMgr = (FlowMgr)ComponentRegistry.get("flowmgr");
		}
		return s_flowMgr;
	}

	public DBFeatureConfig cProxyPortWhiteListConf()
	{
		if (s_proxyPortWhiteListConf == null)
		{
			// This key has no -config suffix, unlike the other DBFeatureConfig entries.
			s_proxyPortWhiteListConf = (DBFeatureConfig)ComponentRegistry.get("proxyd-ports-whitelist");
		}
		return s_proxyPortWhiteListConf;
	}

	public DBFeatureConfig cIPACLConf()
	{
		if (s_ipaclConf == null)
		{
			// As with every getter here, the first non-null lookup is kept for the life of the
			// process, because nothing in this class clears the static fields.
			s_ipaclConf = (DBFeatureConfig)ComponentRegistry.get("ipacl-config");
		}
		return s_ipaclConf;
	}
}
