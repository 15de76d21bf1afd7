/*
 * Keeps in-memory caches of the archive database (conversations, presence entries, users,
 * contacts, friendly names, name/value properties, admin logins, groups, content-block rules and
 * text-replace patterns) and uses them to decide what gets archived and to answer lookups without
 * a query. start() must run first: it takes its components from ComponentRegistry and fills every
 * cache over one IMArchiveDB connection. send and recv go through isArchive and lockAndArchive to
 * write mail or IM rows, and conversation rows are created on first use by getConvInfo. Most
 * mutators open their own IMArchiveDBImpl, commit, close it in finally, and then update the
 * matching cache.
 */
using System;
using System.Net;
using System.Text;
using System.Collections;
using dorsalin.util;
using dorsalin.log;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.search;
using dorsalin.proxy.core;
using dorsalin.proxy.kd;
using SecureIM;

namespace dorsalin.proxy.archive
{
  /// <summary>
  /// The fields m_ts and the DBFeatureConfig members stay null until start() assigns them, so
  /// archive and status calls depend on start() having completed.
  /// </summary>
  public class DBMsgArchive
    : LookupCapability
    , MsgArchive
    , Startable
  {
    /// <summary>
    /// Marker stored as the value in set-like hashtables; its content is never read, because
    /// membership is tested only by comparing the lookup result with null.
    /// </summary>
    private static string SET_VALUE = "";

    /// <summary>
    /// Feature type codes for the four per-conversation content-policy flags; initCPFeatures reads
    /// or creates one row per code for each conversation, and removeConversations deletes all four.
    /// </summary>
    private const byte TYPE_CPSTRICTSECENABLED = 34;
    private const byte TYPE_CPSTRICTSECDISABLED = 35;
    private const byte TYPE_CPARCHIVEENABLED = 36;
    private const byte TYPE_CPARCHIVEDISABLED = 37;
    /// <summary>
    /// Used with getFeatureEnabled(0, ...) to find the feature row whose id owns the text-replace
    /// name/value rows, both on load and in addTxtReplace via cTxtReplaceConf().
    /// </summary>
    private const byte TYPE_TXTREPLACECONF = 78;

    // convid <-> convname
    // convname = "{PROTO}:sorted(fromuserid,touserid)"
    private Hashtable m_map = new Hashtable();

    // presenceid <-> presencename
    // presencename = "{PROTO}:userid"
    private Hashtable m_presenceMap = new Hashtable();

    // contact <-> SET_VALUE
    // userkey -> (set of contacts)
    private Hashtable m_contactMap = new Hashtable();

    // contactof <-> SET_VALUE
    // userkey -> (set of contacts)
    private Hashtable m_contactOfMap = new Hashtable();

    // userid <-> userkey
    // userkey = "{PROTO}:userid"
    private Hashtable m_internalUserMap = new Hashtable();
    /// <summary>
    /// Same key and value format as m_internalUserMap (database id held as a string);
    /// ensureInternalUserExists moves a key from this map to the internal one when an external user
    /// is promoted.
    /// </summary>
    private Hashtable m_externalUserMap = new Hashtable();

    // user key <-> friendlyname
    private Hashtable m_friendlyNameMap = Hashtable.Synchronized(new Hashtable());
    // user key <-> RemoteAddrInfo
    private Hashtable m_userHostMap = Hashtable.Synchronized(new Hashtable());
    /// <summary>
    /// Lowercased IP address string to a comma-joined list of group names read from groupip.props;
    /// reloadIPGroups replaces the whole table instead of editing it.
    /// </summary>
    private Hashtable m_ip_group = new Hashtable();

    /// <summary>
    /// Holds one user's last remote address, the host name resolved for it, and when that
    /// resolution last ran, so repeated address reports do not trigger a DNS lookup each time.
    /// </summary>
    public class RemoteAddrInfo
    {
      private string m_host;
      private string m_addr;
      /// <summary>
      /// Seconds value from TimeOffset.currTime() at the last resolution attempt, successful or
      /// not.
      /// </summary>
      private int m_lastRefreshTime;
      TimeOffset m_ts;
      DBFeatureConfig m_aliasConf;

      /// <summary>
      /// With the alias setting enabled, the host is resolved at once; otherwise resolution waits
      /// for the first getHost or setRemoteAddr call.
      /// </summary>
      public RemoteAddrInfo(DBFeatureConfig aliasConf, TimeOffset ts, string addr)
      {
        m_ts = ts;
        m_aliasConf = aliasConf;
        m_addr = addr;
        if (m_aliasConf.isEnabled())
          refreshHostname(m_ts.currTime());
      }
      public string getAddr()
      {
        return m_addr;
      }
      public string getHost()
      {
        // Resolves on first request when nothing has been resolved yet, so getHost can block on a
        // DNS lookup.
        if (m_host == null)
          refreshHostname(m_ts.currTime());
        return m_host;
      }
      /// <summary>
      /// With the alias setting enabled, the new address is stored and the cached host is left
      /// unchanged. Otherwise, an unchanged address with a known host is re-resolved only after
      /// more than 3600 seconds: a last refresh at 1000 and a current time of 4601 gives 3601 and a
      /// refresh, while 4600 does not. A different address is resolved immediately.
      /// </summary>
      public void setRemoteAddr(string addr)
      {
        // make sure to store IP address as remote address when alias setting is set.
        if (m_aliasConf.isEnabled())
        {
          m_addr = addr;
          return;
        }

        int currTime = m_ts.currTime();
        if (m_host != null && addr.Equals(m_addr))
        {
          // check if we need to refresh 
          if ((currTime - m_lastRefreshTime) > (60 * 60 /* 1 hr */))
            refreshHostname(currTime);
          return;
        }
        m_addr = addr;
        refreshHostname(currTime);
      }
      void refreshHostname(int tsec)
      {
        // The host starts out as the address text, so a failed lookup leaves the address as the
        // host name; the timestamp is set even after a failure, so the next retry waits out the
        // hour.
        m_host = m_addr;
        try
        {
          m_host = Dns.GetHostByAddress(m_addr).HostName;
        }
        catch (Exception) 
        {
          // leave it be
        }
        m_lastRefreshTime = tsec;
      }
    }
    /*
     * Map IDVAlue name to value:id
     */
    private Hashtable m_nvMap = Hashtable.Synchronized(new Hashtable());
    /*
     * Map AccountId key to friendly name
     */
    private Hashtable m_candidateFriendlyNameMap = Hashtable.Synchronized(new Hashtable());
    /*
     * Map login name to LoginAcct
     */
    private Hashtable m_loginAcctMap = Hashtable.Synchronized(new Hashtable());

    /// <summary>
    /// Cached name/value property: the database row id and its value. The constructor trims the
    /// value; later assignments from setProperty store the value as given.
    /// </summary>
    public class IDValue
    {
      public IDValue(int id, string value)
      {
        this.id = id;
        this.value = value.Trim();
      }
      public int id;
      public string value;
    }
    /// <summary>
    /// Cached admin login: database id, password hash as stored, and the ACL object, which start()
    /// fills in only after its database connection is closed.
    /// </summary>
    public class LoginAcct
    {
      public LoginAcct(int id, string password, DBLoginACLConfigImpl acl)
      {
        this.id = id;
        this.password = password;
        this.acl = acl;
      }
      public int id;
      public string password;
      public DBLoginACLConfigImpl acl;
    }
    
    /// <summary>
    /// Per-protocol content-block rules: the name is a substring to look for in a message, and the
    /// value is a group name or empty. reloadContentBlockRules replaces each array as a whole, so a
    /// reader already looping over the old array is not affected.
    /// </summary>
    private NameValue[] m_msnMsgBlock = new NameValue[0];
    private NameValue[] m_yimMsgBlock = new NameValue[0];
    private NameValue[] m_aimMsgBlock = new NameValue[0];

    // ident <-> SET_VALUE
    // groupname -> (set of int id)
    private Hashtable m_groupMap = new Hashtable();
    // ident <-> SET_VALUE
    // int id -> (set of groupnames)
    private Hashtable m_memberOfGroupMap = new Hashtable();
    /// <summary>
    /// Guards m_groupMap and m_memberOfGroupMap together; every group method takes it, so the two
    /// directions of the group/member relation change as one step.
    /// </summary>
    private object grouplock = new Object();

    /// <summary>
    /// Kept sorted; add and remove build a new array and swap the reference, while m_txtReplaceLock
    /// serializes replace() passes over the patterns.
    /// </summary>
    private RegexPatternValue[] m_txtReplace = new RegexPatternValue[0];
    private object m_txtReplaceLock = new Object();

    // members set up in start()
    TimeOffset m_ts;
    DBFeatureConfig m_logConfig;
    DBFeatureConfig m_cpConfig;
    DBFeatureConfig m_presenceConfig;
    DBFeatureConfig m_socialNetworkConfig;
    /// <summary>
    /// m_indexerConf decides whether archiveIM indexes new messages, but removeConversations calls
    /// m_indexer regardless of that setting.
    /// </summary>
    DBFeatureConfig m_indexerConf;
    Indexer m_indexer;

    /*
      initialize from database upon server start
    */
    public void start()
    {
      m_ts = (TimeOffset)ComponentRegistry.get("time-offset");
      m_logConfig = (DBFeatureConfig)ComponentRegistry.get("log-config"); 
      m_cpConfig = (DBFeatureConfig)ComponentRegistry.get("contentpolicy-config"); 
      m_presenceConfig = (DBFeatureConfig)ComponentRegistry.get("presence-config"); 
      m_socialNetworkConfig = (DBFeatureConfig)ComponentRegistry.get("socialnetwork-config");
      m_indexerConf = cIndexerConf();
      m_indexer = cIndexer();

      // Database creation and the license check run before any IMArchiveDBImpl connection is
      // opened for loading.
      new dorsalin.db.DBImpl(false).create();
      dorsalin.db.LicenseKey.licenseAndMachineID();
      
      // Assigned here so the array is definitely assigned for the ACL loop after the try block; if
      // loading throws, that loop is not reached.
      LoginAcct[] list = new LoginAcct[0];
      IMArchiveDB db = new IMArchiveDBImpl(false);
      try
      {
        DBConversation[] convList = db.getConversations();
        for (int i = 0; i < convList.Length; i++)
        {
          // getKey builds AccountID.getKey(protocol, from) + "," + to; later lookups in
          // getConvInfo build protocol[0] + ":" + from + "," + to, so a preloaded entry is found
          // only when both forms produce the same string.
          string key = getKey(convList[i]);
          int id = convList[i].getID();
          ConvInfo cinfo = new ConvInfo( id, "", false, false, false, false);
          // Reads the four content-policy flags for the conversation, creating any missing flag
          // row as false on this same connection.
          initCPFeatures(db, cinfo);
          m_map[key] = cinfo;
        }

        DBPresence[] presenceList = db.getPresences();
        for (int i = 0; i < presenceList.Length; i++)
        {
          string key = getKey(presenceList[i]);
          int id = presenceList[i].getID();
          // Presence cache entry is {id, last status, last description}; both start empty, so the
          // first non-empty status reported after startup differs from the cache and gets
          // recorded.
          string[] list0 = { id + "", "", "" };
          m_presenceMap[key] = list0;
        }

        // Friendly names load before users so the user loop below sets a candidate name only for
        // users that have no friendly name.
        DBFriendlyName[] nameList = db.getFriendlyNames();
        for (int i = 0; i < nameList.Length; i++)
          addFriendlyName(nameList[i].getProtocol(),
                          nameList[i].getUserid(),
                          nameList[i].getName());

        DBUser[] userList = db.getUsers();
        for (int i = 0; i < userList.Length; i++)
        {
          string proto = userList[i].getProtocol();
          string userid = userList[i].getUserid();
          string key = AccountID.getKey(proto, userid);
          // The candidate friendly name defaults to the user id itself until
          // setCandidateFriendlyName supplies a better one.
          if ((string)m_friendlyNameMap[key] == null)
            m_candidateFriendlyNameMap[key] = userid;

          string value = userList[i].getID()+"";

          // Each user key goes into exactly one of the two maps, chosen by the stored internal
          // flag.
          Hashtable map = userList[i].isInternalUser() ? m_internalUserMap : m_externalUserMap;
          map[key] = value;

          // init contacts and "contact of" 
          DBUser[] contactList = db.getContacts(userList[i].getID());
          Hashtable contactMap = m_contactMap;
          for (int j = 0; j < contactList.Length; j++)
            addContactToCache(contactMap, proto, userid, contactList[j].getUserid());
          contactList = db.getContactsOf(userList[i].getID());
          contactMap = m_contactOfMap;
          for (int j = 0; j < contactList.Length; j++)
            addContactToCache(contactMap, proto, userid, contactList[j].getUserid());
        }

        DBNameValue[] nvList = db.getNameValues();
        for (int i = 0; i < nvList.Length; i++)
        {
          IDValue nv = new IDValue(nvList[i].getID(), nvList[i].getValue());
          string name = nvList[i].getName();
          m_nvMap[name] = nv;
        }

        // Runs after m_nvMap is filled, so defaults are inserted only for property names not
        // already stored.
        initProperties(db);

        DBLoginAcct[] loginlist = db.getLoginAccts();
        list = new LoginAcct[loginlist.Length];
        for (int i = 0; i < list.Length; i++)
        {
          string name = loginlist[i].getUserID();
          // The ACL is left null here and built by the loop after the connection is closed.
          list[i] = new LoginAcct(loginlist[i].getID(),
                                   loginlist[i].getPassword(),
                                    null);
          m_loginAcctMap[name] = list[i];
        }

        // Can be null; it is checked before local mail accounts are registered with it.
        KDClientKeyMsgIDStore kd = (KDClientKeyMsgIDStore)ComponentRegistry.get("kd-clientstore");

        DBIProxyServer ps = null;

        // initProxyServer turns any exception from getProxyServer into null, so an unconfigured
        // proxy skips its hostname and listener setup instead of failing startup.
        ps = initProxyServer(db, (byte)48, 21);
        if (ps != null)
        {
          if (ps.getRemoteHostname().Length > 0)
            DNSHostUpdate.initFTPServer(ps.getRemoteHostname());
          setListenerInfo("proxy-ftp", ps.getRemoteAddress(), ps.getRemotePort());
        }

        ps = initProxyServer(db, (byte)49, 110);
        if (ps != null)
        {
          if (ps.getRemoteHostname().Length > 0)
            DNSHostUpdate.initPOP3Server(ps.getRemoteHostname());
          setListenerInfo("proxy-pop3", ps.getRemoteAddress(), ps.getRemotePort());
        }

        ps = initProxyServer(db, (byte)50, 25);
        if (ps != null)
        {
          if (ps != null && ps.getRemoteHostname().Length > 0)
            DNSHostUpdate.initSMTPServer(ps.getRemoteHostname());
          setListenerInfo("proxy-smtp", ps.getRemoteAddress(), ps.getRemotePort());
          // The accounts setting is a comma-separated list; each entry is registered as a local
          // mail account with the key store, and the full string is also registered with
          // ComponentRegistry.
          string[] accts = Helper.split(ps.getAccounts(), ",");
          ComponentRegistry.setRegisteredEmail(ps.getAccounts());
          if (kd != null)
            for (int i = 0; i < accts.Length; i++)
              kd.addLocalAcct(Constants.PROTO_MAIL, accts[i], "");
        }

        // blocked content rule
        upgradeContentBlockRules(db);
        // Runs after upgradeContentBlockRules has copied old-format rules into the current table,
        // so converted rules are included in the per-protocol arrays.
        reloadContentBlockRules(db);

        // Group membership is loaded into the caches through addGroup and addMemberToGroup, which
        // take grouplock.
        cacheGroups(db);

        initTxtReplace(db);

        // Reads groupip.props from the registry location rather than the database; a failure here
        // still closes the connection through finally.
        reloadIPGroups();
      }
      finally
      {
        db.close();
      }
      // ACL objects are built once the loading connection has been closed.
      for (int i = 0; i < list.Length; i++)
        list[i].acl = new DBLoginACLConfigImpl(list[i].id);
    }   

    void cacheGroups(IMArchiveDB db)
    {
      // addGroup runs before members are added because addMemberToGroup only adds to an existing
      // group set.
      DBGroup[] groupList = db.getGroups(null);
      for (int i = 0; i < groupList.Length; i++)
      {
        DBUser[] memberList = db.getGroupMembers(groupList[i].getID(), null);
        string name = groupList[i].getName();
        addGroup(name);
        for (int k = 0; k < memberList.Length; k++)
          addMemberToGroup(name, 
                           memberList[k].getProtocol(),
                           memberList[k].getUserid());
      }
    }

    void setListenerInfo(string name, string host, int port)
    {
      // The cast fails if the component registered under this name is not a ListenerImpl.
      ListenerImpl listener = (ListenerImpl)ComponentRegistry.get(name);
      listener.setRemoteHost(host, port);
    }

    DBIProxyServer initProxyServer(IMArchiveDB db, byte type, int port)
    {
      // Any exception is treated as "not configured" and yields null, which start() checks before
      // using the result.
      try { return db.getProxyServer(type); } catch (Exception) { }
      return null;
    }

    /// <summary>
    /// Updates the existing flag row for the conversation on a new connection; callers change the
    /// cached ConvInfo field only after this returns, so the cache is not changed if the commit
    /// throws.
    /// </summary>
    void lockAndSetCPFeature(ConvInfo info, byte type, bool status)
    {
      IMArchiveDBImpl db = new IMArchiveDBImpl(false);

      try
      {
        db.getCPFeatureEnabled(info.convID, type).setEnabled(status).commit();
      }
      finally
      {
        db.close();
      }
    }
    void initCPFeatures(IMArchiveDB db, ConvInfo info)
    {
      info.cpStrictSecEnabled = initCPFeature(db, info.convID, TYPE_CPSTRICTSECENABLED);
      info.cpStrictSecDisabled = initCPFeature(db, info.convID, TYPE_CPSTRICTSECDISABLED);
      info.cpArchiveEnabled = initCPFeature(db, info.convID, TYPE_CPARCHIVEENABLED);
      info.cpArchiveDisabled = initCPFeature(db, info.convID, TYPE_CPARCHIVEDISABLED);
    }
    /// <summary>
    /// Any exception reading the flag row is treated as a missing row: a new row set to false is
    /// committed and false is returned.
    /// </summary>
    bool initCPFeature(IMArchiveDB db, int convID, byte type)
    {
      try 
      { 
        DBIFeatureEnabled scp = db.getCPFeatureEnabled(convID, type);
        return scp.isEnabled();
      } 
      catch (Exception) 
      { 
        db.newCPFeatureEnabled(convID, type).setEnabled(false).commit();
      }
      return false;
    }

    /// <summary>
    /// Mail is archived unconditionally. Otherwise, the log-config allow rule or intra-group rule
    /// gives the default, and when the content-policy setting is enabled each conversation can
    /// override it: a default of true becomes false if cpArchiveDisabled is set, and a default of
    /// false becomes true if cpArchiveEnabled is set. With the policy enabled, getConvInfo creates
    /// the conversation row when the pair has not been seen before.
    /// </summary>
    bool isArchive(string protocol, string from, string to)
    {
      if (protocol.Equals(Constants.PROTO_MAIL))
        return true;

      // check explicit config of log-config
      bool ret = m_logConfig.isAllowed(protocol, from, to) ||
                 m_logConfig.isInIntraGroup(protocol, from, to);

      // if content policy config is enabled, override the default behaviour
      if (m_cpConfig.isEnabled())
      {
        ConvInfo info = getConvInfo(protocol, from, to);
        if (ret)
          ret = !info.cpArchiveDisabled;
        else
          ret = info.cpArchiveEnabled;
      }

      return ret;
    }

    public bool send(string protocol, string from, string to, string msg, 
                     bool secure)
    {
      bool archive = isArchive(protocol, from, to);
      // Counting applies only to traffic that is not archived and only when the always-count
      // setting is enabled; archived traffic gets a full message row instead.
      bool countMsgs = !archive && cAlwaysCountMsgsConf().isEnabled();

      if (archive || countMsgs)
      {
        if (isInfoEnabled())
          log().info("send " + (secure?"secure":"plain ") + 
                    " (" + protocol + "): " + from + "->" + to + " : " + msg);

        lockAndArchive(countMsgs, protocol, from, to, msg, secure, true);
      }
      // Reports the archive decision, not whether counters were updated.
      return archive;
    }
    public bool recv(string protocol, string from, string to, string msg, 
                     bool secure)
    {
      bool archive = isArchive(protocol, from, to);
      bool countMsgs = !archive && cAlwaysCountMsgsConf().isEnabled();

      if (archive || countMsgs)
      {
        if (isInfoEnabled())
          log().info("recv " + (secure?"secure":"plain ") + 
                    " (" + protocol + "): " + from + "->" + to + " : " + msg);

        // Passing false marks the message as incoming; only the mail path stores this direction.
        lockAndArchive(countMsgs, protocol, from, to, msg, secure, false);
      }
      return archive;
    }

    public void removeConversation(int id)
    {
      removeConversations(new int[] { id });
    }
    /// <summary>
    /// For each id, the conversation row is read first so its cache key can be rebuilt, then its
    /// four flag rows, cache entry, row and index entries are removed. An exception ends the loop
    /// with earlier ids already removed, and the connection is still closed.
    /// </summary>
    public void removeConversations(int[] idlist)
    {
      IMArchiveDB db = new IMArchiveDBImpl(false);
      try
      {
        for (int j = 0; j < idlist.Length; j++)
        {
          int id = idlist[j];
          DBConversation conv = db.getConversation(id);
          string key = getKey(conv);

          db.remove(db.getCPFeatureEnabled(id, TYPE_CPSTRICTSECENABLED).getID());
          db.remove(db.getCPFeatureEnabled(id, TYPE_CPSTRICTSECDISABLED).getID());
          db.remove(db.getCPFeatureEnabled(id, TYPE_CPARCHIVEENABLED).getID());
          db.remove(db.getCPFeatureEnabled(id, TYPE_CPARCHIVEDISABLED).getID());
          m_map.Remove(key);
          db.remove(id);

          m_indexer.removeConversation(id);
        }
      }
      finally
      {
        db.close();
      }
    }

    public void removeEmail(int id)
    {
      removeEmails(new int[] { id });
    }
    /// <summary>
    /// An empty list returns before a connection is opened; each id is removed through the generic
    /// db.remove.
    /// </summary>
    public void removeEmails(int[] id)
    {
      if (id.Length == 0)
        return;
      IMArchiveDB db = new IMArchiveDBImpl(false);
      
      try
      {
        for (int i = 0; i < id.Length; i++)
          db.remove(id[i]);
      }
      finally
      {
        db.close();
      }
    }

    public void removeFileTransfers(int[] id)
    {
      if (id.Length == 0)
        return;
      IMArchiveDB db = new IMArchiveDBImpl(false);

      try
      {
        for (int i = 0; i < id.Length; i++)
          db.remove(id[i]);
      }
      finally
      {
        db.close();
      }
    }

    /// <summary>
    /// The presence row is read before deletion because its protocol and buddy are needed to build
    /// the cache key.
    /// </summary>
    public void removePresence(int id)
    {
      IMArchiveDB db = new IMArchiveDBImpl(false);
      try
      {
        DBPresence pc = db.getPresence(id);
        string key = getKey(pc);
        db.remove(id);
        m_presenceMap.Remove(key);
      }
      finally
      {
        db.close();
      }
    }

    public void status(string protocol, 
                       string identifiedBy, 
                       string buddyID, 
                       string s)
    {
      // Four-argument form: no description and a standard status.
      status(protocol, identifiedBy, buddyID, s, "", true);
    }
    public void status(string protocol, 
                       string identifiedBy, 
                       string buddyID, 
                       string status,
                       string desc,
                       bool standard)
    {
      // Buddy ids are lowercased so presence keys match regardless of how the client spelled the
      // id.
      buddyID = buddyID.ToLower();

      bool archivePresence = m_presenceConfig.isEnabled();
      bool archiveSocialNetwork = m_socialNetworkConfig.isEnabled();

      // Even with presence archiving disabled, a buddy that has no cache entry is recorded once,
      // so a presence row and id exist for it.
      if (!archivePresence) // override if there's no entry in m_presenceMap
      {
        string key = AccountID.getKey(protocol, buddyID);
        if (m_presenceMap[key] == null)
          archivePresence = true;
      }
      // Social-network links need the observing user; without identifiedBy none are recorded.
      if (archiveSocialNetwork)
        archiveSocialNetwork = identifiedBy != null;

      // When both directions are already cached, there is no new link to write, so social
      // archiving is skipped for this call.
      if (archiveSocialNetwork &&
          isContact(protocol, identifiedBy, buddyID) &&
          isContactOf(protocol, buddyID, identifiedBy))
        archiveSocialNetwork = false;

      if (!archivePresence && !archiveSocialNetwork)
        return;

      IMArchiveDB db = new IMArchiveDBImpl(false);
      try
      {
        bool social = false;
        if (archiveSocialNetwork)
          social = lockedSocialNetwork(db, protocol, identifiedBy, buddyID);

        // With presence archiving off, the status is still written when this call added a new
        // contact link; for example, a known buddy seen for the first time in someone's contact
        // list gets its status recorded.
        if (archivePresence || social)
          lockedStatus(db, protocol, identifiedBy, buddyID, status, desc, standard);
      }
      finally
      {
        db.close();
      }
    }

    public string[] getContacts(string protocol, string userid)
    {
      return getContactAssocFromCache(m_contactMap, protocol, userid);
    }
    public string[] getContactOf(string protocol, string userid)
    {
      return getContactAssocFromCache(m_contactOfMap, protocol, userid);
    }
    public bool isContactOf(string protocol, string userid, string dst)
    {
      return isAssociated(m_contactOfMap, protocol, userid, dst);
    }
    public bool isContact(string protocol, string userid, string dst)
    {
      return isAssociated(m_contactMap, protocol, userid, dst);
    }

    /// <summary>
    /// Returns false for a null source or a self-link; the destination is looked up exactly as
    /// given, so case must match how it was cached.
    /// </summary>
    bool isAssociated(Hashtable cache, string protocol, string src, string dst)
    {
      if (src == null || src.Equals(dst))
        return false;
      string key = AccountID.getKey(protocol, src);
      Hashtable map = (Hashtable)cache[key];

      return !(map == null || map[dst] == null);
    }
    /// <summary>
    /// Returns a new sorted array of the destination ids, or an empty array when the source has no
    /// cached links.
    /// </summary>
    string[] getContactAssocFromCache(Hashtable cache, string protocol, string userid)
    {
      string key = AccountID.getKey(protocol, userid);
      Hashtable map = (Hashtable)cache[key];
      if (map == null)
        return new string[0];

      string[] list = new string[map.Count];
      map.Keys.CopyTo(list, 0);
      Array.Sort(list);
      return list;
    }

    /// <summary>
    /// Resolves a user id in three steps: a hit in the internal cache returns its id; a hit in the
    /// external cache promotes the database row to internal and moves the key between the maps;
    /// otherwise a new internal user row is committed and cached.
    /// </summary>
    private int ensureInternalUserExists(IMArchiveDB db, string protocol, string userID)
    {
      // check if we already remember this user
      string userKey = AccountID.getKey(protocol, userID);
      string user = (string)m_internalUserMap[userKey];
      if (user != null)
        return TypeConv.toInt(user);

      // make sure to upgrade from normal user to internal user
      user = (string)m_externalUserMap[userKey];
      if (user != null)
      {
        db.getUser(TypeConv.toInt(user)).setInternalUser(true).commit();
        m_externalUserMap.Remove(userKey);
        m_internalUserMap[userKey] = user;
        return TypeConv.toInt(user);
      }
      
      // otherwise, create new internal user
      int ret = db.newUser().setProtocol(protocol).setUserid(userID).setInternalUser(true).commit().getID();
      user = ret + "";
      m_internalUserMap[userKey] = user;
      return ret;
    }

    /// <summary>
    /// Unlike ensureInternalUserExists, a user found in either map keeps its current internal flag,
    /// and a new row is created as external.
    /// </summary>
    public int ensureUserExists(IMArchiveDB db, string protocol, string userID)
    {
      string userKey = AccountID.getKey(protocol, userID);
      string user = (string)m_internalUserMap[userKey];
      if (user != null)
        return TypeConv.toInt(user);
      user = (string)m_externalUserMap[userKey];
      if (user != null)
        return TypeConv.toInt(user);
      int ret = db.newUser().setProtocol(protocol).setUserid(userID).setInternalUser(false).commit().getID();
      user = ret + "";
      m_externalUserMap[userKey] = user;
      return ret;
    }

    /// <summary>
    /// Returns 0 when the user appears in neither cache, without querying the database.
    /// </summary>
    public int getUserID(string protocol, string userid)
    {
      string key = AccountID.getKey(protocol, userid);
      string user = (string)m_internalUserMap[key];
      if (user != null)
        return Helper.toInt(user);
      user = (string)m_externalUserMap[key];
      if (user != null)
        return Helper.toInt(user);
      return 0;
    }

    // caller should not catch exceptions
    private bool lockedSocialNetwork(IMArchiveDB db, 
                                     string protocol, 
                                     string userID, 
                                     string buddyID)
    {
      // The observing user is made internal and the buddy exists in either category before any
      // link rows are written.
      int internalID = ensureInternalUserExists(db, protocol, userID);
      int buddyUserID = ensureUserExists(db, protocol, buddyID);

      bool ret = false;

      // cache the association for simpler lookup later
      if (addContactToCache(m_contactMap, protocol, userID, buddyID))
      {
        db.addContactLink(internalID, buddyUserID);
        ret = true;
      }
      
      // The reverse relation is cached under the buddy's key, but the link row is written with the
      // same (internal user, buddy) order as the contact link.
      if (addContactToCache(m_contactOfMap, protocol, buddyID, userID))
      {
        db.addContactOfLink(internalID, buddyUserID);
        ret = true;
      }

      return ret;
    }

    // return true if association is successfully added to cache
    // return false if association already exists
    bool addContactToCache(Hashtable cache, string protocol, string src, string dst)
    {
      // return false if identical accounts
      if (src.Equals(dst))
        return false;

      string key = AccountID.getKey(protocol, src);
      Hashtable map = (Hashtable)cache[key];
      if (map == null)
      {
        map = new Hashtable();
        cache[key] = map;
      }
      if (map[dst] == null)
      {
        map[dst] = SET_VALUE; // just some object so it's added to the map
        return true;
      }
      return false;
    }

    /// <summary>
    /// On a cache miss, a presence row is created with start and end set to now and a count of 0.
    /// On a hit, an unchanged status and description return without any write. For example, a cache
    /// entry {"12","away",""} followed by "away","" writes nothing, while "online","" adds a status
    /// row and changes the cache entry to {"12","online",""}.
    /// </summary>
    private void lockedStatus(IMArchiveDB db,
                              string protocol, 
                              string identifiedBy, 
                              string buddyID, 
                              string status,
                              string desc, 
                              bool standard)
    {
      if (desc == null)
        desc = "";

      // lookup presence by buddyID
      string key = AccountID.getKey(protocol, buddyID);
      string[] list = (string[])m_presenceMap[key];

      string presenceID = null;
      DBPresence presence = null;
      // One timestamp is used for both the new presence row and the status row.
      int currtime = m_ts.currTime();
      if (list == null)
      {
        presence = db.newPresence().setProtocol(protocol).setBuddy(buddyID)
                    .setStartTime(currtime).setEndTime(currtime).setCount(0);
        presence.commit();
        presenceID = presence.getID() + "";
      }
      else
      {
        presenceID = list[0];
        int id = TypeConv.toInt(presenceID);
        string laststatus = list[1];
        string lastdesc = list[2];

        if (laststatus.Equals(status) && lastdesc.Equals(desc))
          return;
        // now go find presence in db
        presence = db.getPresence(id);
      }

      DBPresenceStatus presenceStatus = db.newPresenceStatus(presence.getID());
      int statusID = presenceStatus.setTime(currtime).setStatus(status).setDescription(desc).setStandard(standard).commit().getID();

      // The cache keeps the latest status so the next call can skip duplicates.
      string[] newlist = { presenceID, status, desc };
      m_presenceMap[key] = newlist;

      if (isInfoEnabled())
        log().info("status " + key + ", 0x" + Helper.toHexString(presence.getID()) + ", 0x" + Helper.toHexString(statusID));
    }

    /**
       This is the archiving mechanism.
    */
    private void lockAndArchive(bool countersOnly,
                                string protocol, 
                                string from, 
                                string to, 
                                string msg,
                                bool secure, 
                                bool outgoing) 
    {
      // Each archived message uses its own connection, closed in finally even if the write fails.
      IMArchiveDB db = new IMArchiveDBImpl(false);
      try
      {
        // countersOnly has no effect on mail: every mail archive call creates a full mail record.
        if (protocol.Equals(Constants.PROTO_MAIL))
          archiveMail(db, from, to, msg, secure, outgoing);
        else
          archiveIM(countersOnly, db, protocol, from, to, msg, secure);
      }
      finally
      {
        db.close();
      }
    }

    private void archiveMail(IMArchiveDB db, string from, string to, string subject, 
                             bool secure, bool outgoing)
    {
      // The message text is stored as the mail subject; the spam id starts empty.
      AppDBObject msg = db.newMailMessage().setFrom(from).setTo(to).setSubject(subject)
                    .setSpamID("").setTime(m_ts.currTime()).setSecure(secure).setOutgoing(outgoing)
                    .commit();
      if (isInfoEnabled())
        log().info("msgcreated: " + msg.ToString());
    }

    /// <summary>
    /// Both ids are lowercased and ordered so that from sorts first; for example, "Bob" to "alice"
    /// and "alice" to "Bob" both produce the key "&lt;first protocol char&gt;:alice,bob", so both
    /// directions share one conversation.
    /// </summary>
    private ConvInfo getConvInfo(IMArchiveDB db, string protocol, string from, string to)
    {
      from = from.ToLower();
      to = to.ToLower();
      string tmp = from;
      if (from.CompareTo(to) > 0)
      {
        from = to;
        to = tmp;
      }

      // create ConvName
      string key = protocol[0] + ":" + from + "," + to;
      return getConvInfo(db, key, protocol, from, to);
    }

    /// <summary>
    /// On a cache miss, a conversation row is created with zero messages and start and end times
    /// set to now, its four flag rows are created as false, and the new entry is cached.
    /// </summary>
    private ConvInfo getConvInfo(IMArchiveDB db, string key, string protocol, string from, string to)
    {
      // find conversation info and lock it
      ConvInfo info = (ConvInfo)m_map[key];
      if (info == null)
      {
        // create brand new Conversation item
        int currtime = m_ts.currTime();
        DBConversation conv = db.newConversation().setProtocol(protocol)
                              .setFrom(from).setTo(to)
                              .setStartTime(currtime).setEndTime(currtime)
                              .setMessageCount(0);
        conv.commit();
        info = new ConvInfo(conv.getID(), "", false, false, false, false);
        initCPFeatures(db, info);
        m_map[key] = info;
      }
      return info;
    }

    private void archiveIM(bool countersOnly, IMArchiveDB db, 
                           string protocol, 
                           string from, string to,
                           string msg, 
                           bool secure)
    {
      // HTML is stripped from YIM text only when the text will actually be stored.
      if (!countersOnly && protocol.Equals(Constants.PROTO_YIM))
        msg = Helper.stripHTML(msg);

      ConvInfo info = getConvInfo(db, protocol, from, to);

      // suppress duplicate messages that are sent by gaim 
      // when pounce happens
      string lastmsg = from + ":" + msg;
      // Only the most recent sender and text of each conversation is remembered in memory, so a
      // message is skipped only when it exactly repeats the previous one; this check also applies
      // in counting mode.
      if (lastmsg.Equals(info.lastmsg))
        return;
      // Recorded before the database write, so a failed write still suppresses an identical retry.
      info.lastmsg = lastmsg;

      DBConversation conv = db.getConversation(info.convID);
      // archive message
      int currtime = m_ts.currTime();
      // Counting mode stores no message text: it adds one to the message count, and to the secure
      // count when secure, and moves the conversation's end time.
      if (countersOnly)
      {
        conv.setMessageCount(conv.getMessageCount()+1);
        if (secure)
          conv.setSecureMessageCount(conv.getSecureMessageCount()+1);
        conv.setEndTime(currtime);
        conv.commit();
      }
      else
      {
        DBMessage imsg = db.newMessage(info.convID);
        int id = imsg.setSender(from).setTime(currtime).setSecure(secure).setMessage(msg).commit().getID();

        if (isInfoEnabled())
          log().info("msgcreated " + from + "," + to + ", 0x" + Helper.toHexString(conv.getID()) + ", 0x" + Helper.toHexString(id));
      
        // Indexing failures are logged as warnings and do not undo the stored message.
        if (m_indexerConf.isEnabled())
        {
          try
          {
            m_indexer.indexMessage(m_ts, conv, imsg);
          }
          catch (Exception e) { log().warn(e.Message); }
        }
      }
    }

    /// <summary>
    /// Scans a snapshot of every conversation key, keeping those whose first character matches the
    /// protocol and where the user is either the first id ("m:alice,...") or the last id
    /// ("...,alice"). Keys are lowercased, so a mixed-case userid finds nothing.
    /// </summary>
    public int[] getConversationIDs(string protocol, string userid)
    {
      string[] keys = new string[m_map.Count];
      m_map.Keys.CopyTo(keys, 0);
      char L0_protocol = protocol[0];
      
      ArrayList list = new ArrayList();
      for (int i = 0; i < keys.Length; i++)
      {
        string key = keys[i];
        if (keys[i][0] == L0_protocol)
        {
          if (keys[i].StartsWith(L0_protocol+":"+userid+","))
            list.Add(m_map[key]);
          else if (keys[i].EndsWith(","+userid))
            list.Add(m_map[key]);
        }
      }
      int[] ret = new int[list.Count];
      for (int i = 0; i < ret.Length; i++)
      {
        ConvInfo val = (ConvInfo) list[i];
        ret[i] = val.convID;
      }
      return ret;
    }

    string getKey(DBConversation conv)
    {
      return AccountID.getKey(conv.getProtocol(), conv.getFrom()) + "," 
             + conv.getTo();
    }
    string getKey(DBPresence conv)
    {
      return AccountID.getKey(conv.getProtocol(), conv.getBuddy());
    }

    /// <summary>
    /// Returns 0 when the buddy has no cached presence entry.
    /// </summary>
    public int getPresenceID(string protocol, string userid)
    {
      string key = AccountID.getKey(protocol, userid);
      string[] value = (string[])m_presenceMap[key];
      if (value == null)
        return 0;
      else
        return TypeConv.toInt(value[0]);
    }

    public void cpStrictSecEnabled(string protocol, string from, string to, 
                                  bool status)
    {
      // Creates the conversation and its flag rows when the pair has not been seen; the database
      // flag is written before the cached field changes.
      ConvInfo info = getConvInfo(protocol, from, to);
      lockAndSetCPFeature(info, TYPE_CPSTRICTSECENABLED, status);
      info.cpStrictSecEnabled = status;
    }
    public void cpStrictSecDisabled(string protocol, string from, string to, 
                                  bool status)
    {
      ConvInfo info = getConvInfo(protocol, from, to);

      lockAndSetCPFeature(info, TYPE_CPSTRICTSECDISABLED, status);
      info.cpStrictSecDisabled = status;
    }
    public void cpArchiveEnabled(string protocol, string from, string to, 
                                 bool status)
    {
      ConvInfo info = getConvInfo(protocol, from, to);

      lockAndSetCPFeature(info, TYPE_CPARCHIVEENABLED, status);
      info.cpArchiveEnabled = status;
    }
    public void cpArchiveDisabled(string protocol, string from, string to, 
                                 bool status)
    {
      ConvInfo info = getConvInfo(protocol, from, to);

      lockAndSetCPFeature(info, TYPE_CPARCHIVEDISABLED, status);
      info.cpArchiveDisabled = status;
    }
    /// <summary>
    /// A cached key returns without any connection; a connection is opened only to create a missing
    /// conversation.
    /// </summary>
    public ConvInfo getConvInfo(string protocol, 
                                string from, 
                                string to)
    {
      from = from.ToLower();
      to = to.ToLower();

      string tmp = from;
      if (from.CompareTo(to) > 0)
      {
        from = to;
        to = tmp;
      }

      string key = protocol[0] + ":" + from + "," + to;
      ConvInfo info = (ConvInfo)m_map[key];
      if (info == null)
      {
        IMArchiveDB db = new IMArchiveDBImpl(false);
        try
        {
          info = getConvInfo(db, key, protocol, from, to);
        }
        finally
        {
          db.close();
        }
      }
      return info;
    }

    /// <summary>
    /// Setting a real friendly name removes any candidate name for that user.
    /// </summary>
    public void addFriendlyName(string protocol, string userid, string name)
    {
      string key = AccountID.getKey(protocol, userid);
      m_friendlyNameMap[key] = name;
      m_candidateFriendlyNameMap.Remove(key);
    }
    /// <summary>
    /// A removed friendly name becomes the candidate name, with double quotes replaced by spaces.
    /// </summary>
    public void removeFriendlyName(string protocol, string userid)
    {
      string key = AccountID.getKey(protocol, userid);
      string name = (string)m_friendlyNameMap[key];
      if (name != null)
      {
        name = name.Replace('"', ' ');
        m_candidateFriendlyNameMap[key] = name;
      }
      m_friendlyNameMap.Remove(key);
    }
    public string getFriendlyName(string protocol, string userid)
    {
      string key = AccountID.getKey(protocol, userid);
      return (string)m_friendlyNameMap[key];
    }
    public string getIDAndFriendlyName(string protocol, string userid)
    {
      // No user id suffix and no host suffix.
      return getIDAndFriendlyName(protocol, userid, false, false);
    }

    public string getIDOrFriendlyName(AccountID id)
    {
      return getIDAndFriendlyName(id.getProtocol(), id.getUserid(), false, false);
    }

    /// <summary>
    /// Host suffix enabled; the user id suffix is added when both is true.
    /// </summary>
    public string getIDAndFriendlyName(string protocol, string userid, bool both)
    {
      return getIDAndFriendlyName(protocol, userid, both, true);
    }

    /// <summary>
    /// Builds the display text from the friendly name, or the user id when there is none. When both
    /// is set, the user id is added in parentheses; when hostname is set and the alias setting is
    /// enabled, the host of a known address is added as well. For example, name "Ann", user id
    /// "ann1" and host "pc7" give "Ann (ann1) (pc7)". Looking up the host may run a DNS lookup.
    /// </summary>
    public string getIDAndFriendlyName(string protocol, string userid, bool both, bool hostname)
    {
      string key = AccountID.getKey(protocol, userid);
      string name = (string)m_friendlyNameMap[key];
      if (name != null)
      {
        if (both)
          name = name + " (" + userid + ")";
      }
      else 
      {
        name = userid;
      }

      if (hostname && cAliasHostnameConf().isEnabled())
      {
        RemoteAddrInfo raddr = (RemoteAddrInfo)m_userHostMap[key];
        if (raddr != null)
          name = name + " (" + raddr.getHost() + ")";
      }

      return name;
    }
    
    public Hashtable getFriendlyNameMap()
    {
      return getFriendlyNameMap(m_friendlyNameMap);
    }

    /// <summary>
    /// A null address is ignored; otherwise the user's entry is created or updated, which may
    /// trigger host resolution.
    /// </summary>
    public void setRemoteAddr(string protocol, string userid, string addr)
    {
      if (addr == null)
        return;

      string key = AccountID.getKey(protocol, userid);
      RemoteAddrInfo raddr = (RemoteAddrInfo)m_userHostMap[key];
      if (raddr == null)
      {
        raddr = new RemoteAddrInfo(cAliasHostnameConf(), cTimeOffset(), addr);
        m_userHostMap[key] = raddr;
      }
      else
      {
        raddr.setRemoteAddr(addr);
      }
    }
    public string getHost(string protocol, string userid)
    {
      string key = AccountID.getKey(protocol, userid);
      RemoteAddrInfo raddr = (RemoteAddrInfo)m_userHostMap[key];
      if (raddr != null)
        return raddr.getHost();
      return null;
    }
    private string getRemoteAddr(string protocol, string userid)
    {
      string key = AccountID.getKey(protocol, userid);
      RemoteAddrInfo raddr = (RemoteAddrInfo)m_userHostMap[key];
      if (raddr != null)
        return raddr.getAddr();
      return null;
    }
    private string getRemoteHost(string protocol, string userid)
    {
      string key = AccountID.getKey(protocol, userid);
      RemoteAddrInfo raddr = (RemoteAddrInfo)m_userHostMap[key];
      if (raddr != null)
        return raddr.getHost();
      return null;
    }

    /// <summary>
    /// Returns the comma-joined group list for the user's last known address, or null when either
    /// the address or its group is unknown.
    /// </summary>
    private string getIPGroup(string protocol, string userid)
    {
      string key = AccountID.getKey(protocol, userid);
      RemoteAddrInfo raddr = (RemoteAddrInfo)m_userHostMap[key];
      if (raddr == null)
        return null;

      string remoteAddr = raddr.getAddr();
      return (string)m_ip_group[remoteAddr];
    }

    /// <summary>
    /// With the IP ACL setting disabled, every address is allowed; with it enabled, the address
    /// string must appear exactly as a key loaded from groupip.props.
    /// </summary>
    public bool isRemoteConnectAllowed(string addr)
    {
      if (!cIPACLConf().isEnabled())
        return true;

      return (m_ip_group[addr] != null);
    }

    /*
     * Output the following lines
     * IP_Group = IP_ADDR = ID or FRIENDLY_NAME
     */
    public void ipgroupInfo(StringBuilder buf)
    {
      // Candidate names come before real friendly names; a user is printed only if it has a known
      // address and that address belongs to a group.
      Hashtable[] maps = {m_candidateFriendlyNameMap, m_friendlyNameMap};
      for (int i = 0; i < maps.Length; i++)
      {
        IEnumerator keyEnum = maps[i].Keys.GetEnumerator();
        while (keyEnum.MoveNext())
        {
          string key = (string)keyEnum.Current;
          AccountID id = AccountID.instFromKey(key);
          string addr = getRemoteAddr(id.getProtocol(), id.getUserid());
          if (addr == null)
            continue;

          string host = getIPGroup(id.getProtocol(), id.getUserid());
          if (host == null)
            continue;
          buf.Append(host+" = "+addr+" = "+id.getLongKey()+"\r\n");
        }
      }
    }
    
    /// <summary>
    /// Lines starting with '#' and lines that do not split into exactly two parts on '=' are
    /// skipped. Group and address are trimmed and lowercased, and several groups for the same
    /// address are joined in file order: "lab = X" followed by "ops = X" gives X mapped to
    /// "lab,ops". The new table replaces the old one in a single assignment.
    /// </summary>
    public void reloadIPGroups()
    {
      string[] lines = Helper.getFileLines(ComponentRegistry.getLocation(),
                                    "groupip.props", 
                                    true, // ignore missing
                                    true, // ignore empty
                                    this);
      Hashtable map = new Hashtable();
      for (int i = 0; i < lines.Length; i++)
      {
        string line = lines[i];
        if (line[0] == '#') // ignore comment
          continue;
        string[] parsed = Helper.split(line, "=");
        if (parsed.Length != 2)
          continue;
        string group = parsed[0].Trim().ToLower();
        string ipaddr = parsed[1].Trim().ToLower();
        string mapval = (string)map[ipaddr];
        if (mapval != null)
          group = mapval+","+group;
        map[ipaddr] = group;
      }
      m_ip_group = map;
    }

    /*
     * Update a named value pair that already exists
     */
    public void setProperty(string name, string value)
    {
      setProperty(null, name, value);
    }
    /// <summary>
    /// Names not already cached are ignored, and an unchanged value causes no database write; the
    /// cache is updated only after the commit returns.
    /// </summary>
    public void setProperty(IMArchiveDB db, string name, string value)
    {
      IDValue element = (IDValue)m_nvMap[name];
      if (element != null && !value.Equals(element.value))
      {
        lockAndSetProperty(db, name, value, element.id);
        element.value = value;
      }
    }

    public string getProperty(string name)
    {
      IDValue val = (IDValue)m_nvMap[name];
      if (val != null)
        return val.value;
      else
        return null;
    }

    /// <summary>
    /// With no connection passed in, one is opened and closed here. An id of 0 creates a new row;
    /// any other id updates the existing row.
    /// </summary>
    private IDValue lockAndSetProperty(IMArchiveDB db, 
                                       string name, 
                                       string value,
                                       int id)
    {
      bool savedb = (db == null);
      if (savedb)
        db = new IMArchiveDBImpl(false);

      try
      { 
        DBNameValue nv = id == 0 ? db.newNameValue() : db.getNameValue(id);
        nv.setName(name).setValue(value).commit();
        IDValue ret = new IDValue(nv.getID(), value);

        return ret;
      }
      finally
      {
        if (savedb)
          db.close();
      }
    }

    /// <summary>
    /// Each default is written only when its name is missing from m_nvMap; the default admin
    /// password is stored as its MD5 hex hash.
    /// </summary>
    private void initProperties(IMArchiveDB db)
    {
      initProperty(db, Constants.NOTIFMSG_BLOCKED_NAME, Constants.NOTIFMSG_BLOCKED);
      initProperty(db, Constants.NOTIFMSG_BLOCKED_CONTENT_NAME, Constants.NOTIFMSG_BLOCKED_CONTENT);
      initProperty(db, Constants.INT_NOTIFMSG_ARCHIVE_SECURE_NAME, Constants.INT_NOTIFMSG_ARCHIVE_SECURE);
      initProperty(db, Constants.INT_NOTIFMSG_ARCHIVE_NOSECURE_NAME, Constants.INT_NOTIFMSG_ARCHIVE_NOSECURE);
      initProperty(db, Constants.INT_NOTIFMSG_NOARCHIVE_SECURE_NAME, Constants.INT_NOTIFMSG_NOARCHIVE_SECURE);
      initProperty(db, Constants.INT_NOTIFMSG_NOARCHIVE_NOSECURE_NAME, Constants.INT_NOTIFMSG_NOARCHIVE_NOSECURE);
      initProperty(db, Constants.EXT_NOTIFMSG_ARCHIVE_NOSEC_NAME, Constants.EXT_NOTIFMSG_ARCHIVE_NOSEC);
      initProperty(db, Constants.EXT_NOTIFMSG_NOARCHIVE_NOSEC_NAME, Constants.EXT_NOTIFMSG_NOARCHIVE_NOSEC);
      initProperty(db, Constants.EXT_SECUREIMLINK_NAME, Constants.EXT_SECUREIMLINK);
      initProperty(db, "bannedFileEx", "");
      initProperty(db, Constants.FILE_TRANSFER_BLOCKED_NAME, Constants.FILE_TRANSFER_BLOCKED);
      initProperty(db, Constants.ADMIN_PWD_NAME, Helper.md5hex(Constants.ADMIN_PWD_DEFAULT));
      initProperty(db, Constants.BANNED_PROXYD_PORTS_NAME, Constants.BANNED_PROXYD_PORTS_DEFAULT);
      initProperty(db, Constants.ALLOWED_PROXYD_PORTS_NAME, Constants.ALLOWED_PROXYD_PORTS_DEFAULT);
      initProperty(db, Constants.SNIFFER_INTERFACE_IDX_NAME, Constants.SNIFFER_INTERFACE_IDX_DEFAULT);
    }

    private void initProperty(IMArchiveDB db, string name, string value)
    {
      if (m_nvMap[name] == null)
      {
        DBNameValue nv = db.newNameValue();
        nv.setName(name).setValue(value).commit();
        IDValue element = new IDValue(nv.getID(), nv.getValue());
        m_nvMap[name] = element;
      }
    }

    /*
      store candidate friendly name, only if there's no current
      friendly name for the corresponding user id.

      unlike other add functions, this is not stored to the
      database. candidate friendly name is recalculated
      everytime the proxyd starts up.
    */
    public void setCandidateFriendlyName(string protocol, string userid,
                                         string name)
    {
      // The user id is lowercased and double quotes in the name become spaces before the name is
      // stored.
      userid = userid.ToLower();
      string key = AccountID.getKey(protocol, userid);
      if (m_friendlyNameMap[key] == null)
      {
        name = name.Replace('"', ' ');
        m_candidateFriendlyNameMap[key] = name;
      }
    }

    public Hashtable getCandidateFriendlyNameMap()
    {
      return getFriendlyNameMap(m_candidateFriendlyNameMap);
    }
    
    /// <summary>
    /// Groups entries by protocol into ArrayLists of FriendlyName, skipping keys that
    /// AccountID.instFromKey cannot parse and null names.
    /// </summary>
    private Hashtable getFriendlyNameMap(Hashtable sourceMap)
    {
      Hashtable ret = new Hashtable();

      IEnumerator keyEnum = sourceMap.Keys.GetEnumerator();
      while (keyEnum.MoveNext())
      {
        string key = (string)keyEnum.Current;
        AccountID id = AccountID.instFromKey(key);
        string name = (string)sourceMap[key];

        if (id == null || name == null)
          continue;

        FriendlyName element = new FriendlyName(id.getProtocol(), id.getUserid(), 
                                                name);
        ArrayList list = (ArrayList) ret[element.getProtocol()];
        if (list == null)
        {
          list = new ArrayList();
          ret[element.getProtocol()] = list;
        }
        list.Add(element);
      }
      return ret;
    }

    public void imFileTransfer(string protocol, bool client,
       string userid, string buddy, string filename, bool allowed)
    {
      IMArchiveDB db = new IMArchiveDBImpl(false);
      // From the client side, the local user is the sender and the transfer counts as an upload;
      // otherwise the buddy is the sender.
      bool upload = client;

      string from = client ? userid : buddy;
      string to = client ? buddy : userid;

      try
      {
        db.newFileTransfer().setProtocol(protocol)
            .setFrom(from).setTo(to).setUpload(upload)
            .setFile(filename).setTime(m_ts.currTime())
            .setSecure(false).setAllowed(allowed)
            .commit();
      }
      finally
      {
        db.close();
      }
    }

    /**
      Check if the user name and password match an entry of the admin accounts
      database.

      @param userid admin login name
      @param md5HexPwd md5 hash of password
      @return true if there's a matching entry in the admin accounts database
    */
    public bool authenticateLoginAcct(string userid, string md5HexPwd)
    {
      LoginAcct acct = (LoginAcct)m_loginAcctMap[userid];
      // A plain case-sensitive comparison of the stored hash and the supplied hash; unknown user
      // ids fail.
      return acct != null && acct.password.Equals(md5HexPwd);
    }

    /**
      Sets the new password (if changed) of the matching user id 
      in the admin accounts database.

      @param userid admin login name
      @param md5HexPwd the new md5 hash of password
      @return true if there's a matching entry in the admin accounts database
    */
    public bool setLoginAcctPassword(string userid, string md5HexPwd)
    {
      LoginAcct acct = (LoginAcct)m_loginAcctMap[userid];
      if (acct == null) 
        return false;

      // An unchanged hash skips the database write; the cached hash changes only after the commit
      // returns.
      if (!acct.password.Equals(md5HexPwd))
      {
        IMArchiveDB db = new IMArchiveDBImpl(false);
        try 
        { 
          db.getLoginAcct(acct.id).setPassword(md5HexPwd).commit();
        }
        finally
        {
          db.close();
        }
        acct.password = md5HexPwd;
      }
      return true;
    }

    public bool removeLoginAcct(string userid)
    {
      LoginAcct acct = (LoginAcct)m_loginAcctMap[userid];
      if (acct == null) 
        return false;

      IMArchiveDB db = new IMArchiveDBImpl(false);
      try 
      { 
        db.remove(acct.id);
      }
      finally
      {
        db.close();
      }
      // The cache entry is removed only after the database delete has returned without an
      // exception.
      m_loginAcctMap.Remove(userid);
      return true;
    }

    public bool addLoginAcct(string userid, string md5HexPwd)
    {
      LoginAcct acct = (LoginAcct)m_loginAcctMap[userid];
      if (acct != null) 
        return false;

      int lid = 0;
      IMArchiveDB db = new IMArchiveDBImpl(false);
      try 
      { 
        lid = db.newLoginAcct().setUserID(userid).setPassword(md5HexPwd).commit().getID();
      }
      finally
      {
        db.close();
      }
      // The account's ACL is built after the insert connection is closed, the same order that
      // start() uses.
      acct = new LoginAcct(lid, md5HexPwd, 
                           new DBLoginACLConfigImpl(lid));
      m_loginAcctMap[userid] = acct;
      return true;
    }

    public DBFeatureConfig getLoginAcctACL(string userid)
    {
      LoginAcct acct = (LoginAcct)m_loginAcctMap[userid];
      if (acct != null)
        return acct.acl;
      return null;
    }

    /// <summary>
    /// Returns a new sorted array of login names.
    /// </summary>
    public string[] getLoginAccts()
    {
      string[] keys = new string[m_loginAcctMap.Count];
      m_loginAcctMap.Keys.CopyTo(keys, 0);
      Array.Sort(keys);
      return keys;
    }

    /******************************************************************/
    public bool isMSNMessageBlocked(string userid, string msg)
    {
      return isMessageBlocked(Constants.PROTO_MSN, userid,
                              m_msnMsgBlock, msg); 
    }
    
    /******************************************************************/
    public bool isYIMMessageBlocked(string userid, string msg)
    {
      return isMessageBlocked(Constants.PROTO_YIM, userid, 
                              m_yimMsgBlock, msg); 
    }

    /******************************************************************/
    public bool isAIMMessageBlocked(string userid, string msg)
    {
      return isMessageBlocked(Constants.PROTO_AIM, userid, 
                              m_aimMsgBlock, msg); 
    }

    /******************************************************************/
    private bool isMessageBlocked(string protocol, 
                                  string userid, 
                                  NameValue[] pat, 
                                  string msg)
    {
      for (int i = 0; i < pat.Length; i++)
        if (msg.IndexOf(pat[i].getName()) >= 0)
        {
          string group = pat[i].getValue();
          if (userid != null && group.Length > 0)
          {
            if (isMemberOfGroup(group, protocol, userid))
              return true;
          }
          else
          {
            return true;
          }
        }
      return false;
    }

    /// <summary>
    /// Each old rule's protocol, name and value are copied into a new-format rule, and the old row
    /// is then deleted.
    /// </summary>
    void upgradeContentBlockRules(IMArchiveDB db)
    {
      DBContentRuleOld[] list = db.getOldContentRules();
      for (int i = 0; i < list.Length; i++)
      {  
        db.newContentRule()
          .setProtocol(list[i].getProtocol())
          .setName(list[i].getName())
          .setValue(list[i].getValue())
          .commit();
        db.remove(list[i].getID());
      }
    }

    /// <summary>
    /// Rules are split by protocol; a rule whose protocol is none of the three is added to all
    /// three arrays. Each array is fully built before it is assigned.
    /// </summary>
    public void reloadContentBlockRules(IMArchiveDB db)
    {
      DBContentRule[] list = db.getContentRules();
      ArrayList msnPatterns = new ArrayList();
      ArrayList yimPatterns = new ArrayList();
      ArrayList aimPatterns = new ArrayList();
      for (int i = 0; i < list.Length; i++)
      {
        string pattern = list[i].getValue();
        string proto = list[i].getProtocol();
        string group = list[i].getGroup();
        NameValue nv = new NameValue(pattern, group);
        if (proto.Equals(Constants.PROTO_MSN))
          msnPatterns.Add(nv);
        else if (proto.Equals(Constants.PROTO_YIM))
          yimPatterns.Add(nv);
        else  if (proto.Equals(Constants.PROTO_AIM))
          aimPatterns.Add(nv);
        else
        {
          msnPatterns.Add(nv);
          yimPatterns.Add(nv);
          aimPatterns.Add(nv);        
        }
      }
      
      NameValue[] msnArray = new NameValue[msnPatterns.Count];
      msnPatterns.CopyTo(msnArray, 0);
      NameValue[] yimArray = new NameValue[yimPatterns.Count];
      yimPatterns.CopyTo(yimArray, 0);
      NameValue[] aimArray = new NameValue[aimPatterns.Count];
      aimPatterns.CopyTo(aimArray, 0);
      
      // atomically updates the blocked list 
      m_msnMsgBlock = msnArray;
      m_yimMsgBlock = yimArray;
      m_aimMsgBlock = aimArray;
    }

    /// <summary>
    /// Removes the group from every member's membership set before dropping the group itself.
    /// </summary>
    public void removeGroup(string group)
    {
      lock (grouplock)
      {
        CollSet list = (CollSet)m_groupMap[group];

        string[] idList = list.strValues();
        int n = idList.Length;
        for (int i = 0; i < n; i++)
        {
          CollSet colset = (CollSet)m_memberOfGroupMap[idList[i]];
          if (colset != null)
            colset.remove(group);
        }
        m_groupMap.Remove(group);
      }
    }

    /// <summary>
    /// Calling this for an existing group leaves its members unchanged.
    /// </summary>
    public void addGroup(string group)
    {
      lock (grouplock)
      {
        CollSet list = (CollSet)m_groupMap[group];
        if (list == null)
        {
          list = new CollSet();
          m_groupMap[group] = list;
        }
      }
    }

    /// <summary>
    /// If the group is unknown, the member is not added to any group set, but the reverse
    /// membership entry is still recorded.
    /// </summary>
    public void addMemberToGroup(string group, string protocol, string member)
    {
      lock (grouplock)
      {
        string id = AccountID.getKey(protocol, member);
        CollSet list = (CollSet)m_groupMap[group];
        if (list != null)
          list.add(id);

        list = (CollSet)m_memberOfGroupMap[id];
        if (list == null)
        {
          list = new CollSet();
          m_memberOfGroupMap[id] = list;
        }
        list.add(group);
      }
    }

    public void removeMemberFromGroup(string group, string protocol, string member)
    {
      lock (grouplock)
      {
        string id = AccountID.getKey(protocol, member);
        CollSet list = (CollSet)m_groupMap[group];
        if (list != null)
          list.remove(id);

        list = (CollSet)m_memberOfGroupMap[id];
        if (list != null)
          list.remove(group);
      }
    }

    public bool isGroup(string group)
    {
      bool ret;
      lock (grouplock)
      {
        ret = m_groupMap[group] != null;
      }
      return ret;
    }

    /// <summary>
    /// Returns false for an unknown group; members are matched by the protocol-qualified key.
    /// </summary>
    public bool isMemberOfGroup(string group, string protocol, string member)
    {
      bool ret;
      lock (grouplock)
      {
        CollSet list = (CollSet)m_groupMap[group];
        if (list != null) 
        { 
          string id = AccountID.getKey(protocol, member);
          ret = list.contains(id);
        } 
        else
        {
          ret = false;
        }
      }
      return ret;
    }

    public bool isMemberOfGroup(string group, AccountID id)
    {
      return isMemberOfGroup(group, id.getProtocol(), id.getUserid());
    }

    public string[] getGroups()
    {
      string[] list;
      lock (grouplock)
      {
        list = new string[m_groupMap.Count];
        m_groupMap.Keys.CopyTo(list, 0);
        Array.Sort(list);
      }
      return list;
    }

    /// <summary>
    /// An unknown group returns an empty array; the member keys are sorted and converted back to
    /// AccountID objects.
    /// </summary>
    public AccountID[] getMembersOfGroup(string group)
    {
      string[] list;

      lock (grouplock)
      {
        CollSet colset = (CollSet)m_groupMap[group];
        if (colset == null)
          return new AccountID[0];

        list = colset.strValues();
      }
      Array.Sort(list);

      AccountID[] ret = new AccountID[list.Length];
      for (int i = 0; i < ret.Length; i++)
        ret[i] = AccountID.instFromKey(list[i]);
      return ret;
    }

    /// <summary>
    /// Returns the member's group names unsorted, or an empty array if the member belongs to none.
    /// </summary>
    public string[] getGroups(string protocol, string member)
    {
      string[] ret;
      lock (grouplock)
      {
        string id = AccountID.getKey(protocol, member);
        CollSet colset = (CollSet)m_memberOfGroupMap[id];
        ret = (colset == null) ? new string[0] : colset.strValues();
      }
      return ret;
    }

    /// <summary>
    /// Text passes through unchanged when the text-replace setting or the proxy setting is
    /// disabled, or when there are no patterns. Otherwise each pattern runs in sorted order on the
    /// output of the previous one; if a pattern throws, a warning is logged and the text is
    /// returned with the earlier replacements already applied.
    /// </summary>
    public string replace(string msg)
    {
      if (!cTxtReplaceConf().isEnabled())
        return msg;
      if (!cProxyConf().isEnabled())
        return msg;

      // Takes a local reference so that an add or remove that swaps the array during this pass
      // does not affect it.
      RegexPatternValue[] patterns = m_txtReplace;
      if (patterns == null || patterns.Length == 0)
        return msg;

      try
      {
        lock (m_txtReplaceLock)
        {
          for (int i = 0; i < patterns.Length; i++)
            msg = patterns[i].replace(msg);
        }
      }
      catch (Exception e)
      {
        log().warn("text replacement error: " + e.Message);
      }
      return msg;
    }

    /// <summary>
    /// Any failure, including a missing feature row, leaves the pattern array as it was.
    /// </summary>
    private void initTxtReplace(IMArchiveDB db)
    {
      try
      {
        DBIFeatureEnabled ufre = db.getFeatureEnabled(0, TYPE_TXTREPLACECONF);
        int featureid = ufre.getID();

        DBNameValue[] list = db.getNameValues(featureid);
        RegexPatternValue[] ts = new RegexPatternValue[list.Length];
        for (int i = 0; i < ts.Length; i++)
          ts[i] = new RegexPatternValue(list[i].getID(), list[i].getName(), list[i].getValue());

        Array.Sort(ts);
        m_txtReplace = ts;
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Returns without touching the database when the id is not in the cached array. The new array
    /// copies the elements before and after the removed index; for a length of 4 and an index of 1,
    /// element 0 is copied, then elements 2 and 3 move into positions 1 and 2.
    /// </summary>
    public void removeTxtReplace(IMArchiveDB db, int id)
    {
      RegexPatternValue[] ts = m_txtReplace;
      int idx = -1;
      for (int i = 0; idx == -1 && i < ts.Length; i++)
        if (ts[i].getID() == id)
          idx = i;

      if (idx == -1)
        return;

      bool savedb = (db == null);
      if (savedb)
        db = new IMArchiveDBImpl(false);

      try
      { 
        DBNameValue nv = db.getNameValue(id);
        db.remove(id);

        RegexPatternValue[] newTS = new RegexPatternValue[ts.Length - 1];
        if (idx > 0)
          Array.Copy(ts, 0, newTS, 0, idx);
        if (idx < ts.Length-1)
          Array.Copy(ts, idx+1, newTS, idx, newTS.Length-idx);
        m_txtReplace = newTS;
      }
      finally
      {
        if (savedb)
          db.close();
      }
    }

    /// <summary>
    /// A name that matches an existing pattern, ignoring case, is rejected without any write. New
    /// rows are stored under the text-replace feature id, and the array is re-sorted after the
    /// pattern is appended.
    /// </summary>
    public void addTxtReplace(IMArchiveDB db, RegexPatternValue nv)
    {
      string name = nv.getName();

      RegexPatternValue[] ts = m_txtReplace;
      for (int i = 0; i < ts.Length; i++)
      {
        string tsName = ts[i].getName();
        if (string.Compare(name, tsName, true) == 0)
          return;
      }

      bool savedb = (db == null);
      if (savedb)
        db = new IMArchiveDBImpl(false);

      try
      { 
        int id = db.newNameValue(cTxtReplaceConf().getID()).setName(nv.getName()).setValue(nv.getValue()).commit().getID();
        nv.setID(id);

        RegexPatternValue[] newTS = new RegexPatternValue[ts.Length+1];
        Array.Copy(ts, 0, newTS, 0, m_txtReplace.Length);
        newTS[ts.Length] = nv;
        Array.Sort(newTS);
        m_txtReplace = newTS;
      }
      finally
      {
        if (savedb)
          db.close();
      }
    }

    /// <summary>
    /// Returns the current array itself rather than a copy; later changes replace the array instead
    /// of editing it.
    /// </summary>
    public RegexPatternValue[] getTxtReplace()
    {
      return m_txtReplace;
    }
  }
}
