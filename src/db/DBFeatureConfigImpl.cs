/*
 * Keeps a feature's enabled setting, an optional always/never list of accounts and groups, and a
 * set of linked intra-groups, all cached in memory and backed by the archive database. start must
 * run first: it loads or creates the enabled record, fills the caches and then fetches the
 * archive. The archive is used for group membership checks. Queries such as isAllowed and isInList
 * answer from the caches alone, while setters and list changes write to the database and then
 * update the cache. Group entries are kept apart from individual ones by the first character of
 * their key.
 */
using System;
using System.Collections;
using dorsalin.util;
using dorsalin.proxy;
using dorsalin.proxy.core;
using dorsalin.proxy.archive;
using dorsalin.framework;

namespace dorsalin.db
  {
  
/// <summary>  
/// Useful Delegate for more complicated plugins
/// </summary>
public abstract class DBFeatureConfigImpl : LookupCapability, DBFeatureConfig, Startable
  {
  /// <summary>
  /// Individual list entries, keyed by protocol and user id, each mapped to a FeatureListStatus
  /// that holds the stored id and the always flag.
  /// </summary>
  private Hashtable     m_map = new Hashtable();
  /// <summary>
  /// Group list entries, whose keys begin with Constants.PROTO_GROUP_ID. Every change to this table
  /// is followed by cacheGroupNames.
  /// </summary>
  private Hashtable     m_groupMap = new Hashtable();
  /// <summary>
  /// Group names derived from m_groupMap keys and rebuilt by cacheGroupNames. Used by isInList to
  /// check group membership.
  /// </summary>
  private string[]      m_groups = new string[0];
  private bool          m_enabled;
  private byte          m_enabledType;
  private byte          m_memberType;
  private bool          m_members;
  private MsgArchive    m_archive;
  protected int         m_parentid = 0;
  protected int         m_id = 0;
  /// <summary>
  /// Names of groups linked to the enabled record's id, loaded in start and kept in step by
  /// addToIntraGroup and removeFromIntraGroup.
  /// </summary>
  private CollSet       m_intraGroup = new CollSet();
  
  /// <summary>
  /// With no member type, the list is switched off, so isAllowed returns just the enabled setting
  /// and list operations do nothing.
  /// </summary>
  public DBFeatureConfigImpl(byte enabledType)
    {
    m_enabledType = enabledType;
    m_memberType = 0;
    m_members = false;
    }
  
  /// <summary>
  /// Supplying a member type turns on the always/never list stored under that type.
  /// </summary>
  public DBFeatureConfigImpl(byte enabledType, byte memberType)
    {
    m_enabledType = enabledType;
    m_memberType = memberType;
    m_members = true;
    }
  
  public int getID()
    {
    return m_id;
    }
  
  protected byte getMemberType()
    {
    return m_memberType;
    }
  
  protected byte getEnabledType()
    {
    return m_enabledType;
    }
  
  // default to enabled
  protected virtual bool getEnabledDefault()
    {
    return true;
    }
  
  public virtual void start()
    {
    IMArchiveDB db = new IMArchiveDBImpl(false);
    try {
      // get Enabled plugin
      DBIFeatureEnabled dbenabled;
      try {
        // The enabled record is looked up under m_parentid and the enabled type. Its id becomes
        // m_id, which the group links below are keyed on.
        dbenabled = db.getFeatureEnabled(m_parentid, m_enabledType);
        m_id = dbenabled.getID();
        m_enabled = dbenabled.isEnabled();
      // default to enabled
      } catch(Exception) {
        // Any exception from the lookup is treated as a missing record. A new one is created with
        // the subclass default and committed, and its id is kept.
        m_enabled = getEnabledDefault();
        m_id = db.newFeatureEnabled(m_parentid, m_enabledType)
                 .setEnabled(m_enabled)
                 .commit()
                 .getID();
        }
    
      // get List
      if(m_members) {
        // Each stored member is cached under its protocol and user id key with its record id.
        // Group entries go to m_groupMap through addToCache.
        DBIFeatureMember[] members = db.getFeatureMembers(m_parentid, m_memberType);
        for(int i=0; i<members.Length; ++i)
          {
          string proto = members[i].getProtocol();
          string key = getKey(proto, members[i].getUserid());
          FeatureListStatus flStatus = new FeatureListStatus(members[i].getID(), members[i].isEnabled());
          addToCache(key, flStatus);
          }
        }

      DBGroup[] dbgroup = db.getGroupLinks(m_id, null);
      for(int i=0; i<dbgroup.Length; ++i)
        m_intraGroup.add(dbgroup[i].getName());
      } finally {
        // The connection is closed even when loading throws. In that case m_archive stays
        // unassigned.
        db.close();
      }

    // Assigned last, so membership checks in isInIntraGroup and isInList cannot be used until
    // start has finished.
    m_archive = cArchive();
    }
  
  /// <summary>
  /// A database link is added only for a name not yet in the set, so repeated calls with the same
  /// group write once.
  /// </summary>
  public void addToIntraGroup(IMArchiveDB db, DBGroup group)
    {
    string n = group.getName();
    if(!m_intraGroup.contains(n))
      {
      db.addGroupLink(m_id, group.getID());
      m_intraGroup.add(n);
      }
    }
  
  public void removeFromIntraGroup(IMArchiveDB db, DBGroup group)
    {
    string n = group.getName();
    if(m_intraGroup.contains(n))
      {
      db.removeGroupLink(m_id, group.getID());
      m_intraGroup.remove(n);
      }
    }
  
  /// <summary>
  /// True when one intra-group contains from and every address in to. With an empty to array,
  /// membership of from alone decides.
  /// </summary>
  public bool isInIntraGroup(string protocol, string from, string[] to)
    {
    string[] names = m_intraGroup.strValues();
    for(int i=0; i<names.Length; ++i)
      {
      bool result = m_archive.isMemberOfGroup(names[i], protocol, from);
      for(int j=0; result && j<to.Length; ++j)
        result = m_archive.isMemberOfGroup(names[i], protocol, to[j]);
      if(result)
        return true;
      }
    
    return false;
    }
  
  public bool isInIntraGroup(string protocol, string from, string to)
    {
    string[] names = m_intraGroup.strValues();
    for(int i=0; i<names.Length; ++i)
      if(m_archive.isMemberOfGroup(names[i], protocol, from)
      && m_archive.isMemberOfGroup(names[i], protocol, to))
        return true;
    
    return false;
    }
  
  /// <summary>
  /// Requires every account to belong to the same intra-group. An empty array leaves result true,
  /// so the method returns true whenever at least one intra-group exists.
  /// </summary>
  public bool isInIntraGroup(AccountID[] id)
    {
    string[] names = m_intraGroup.strValues();
    for(int i=0; i<names.Length; ++i)
      {
      bool result = true;
      for(int j=0; result && j<id.Length; ++j)
        result = m_archive.isMemberOfGroup(names[i], id[j]);
      if(result)
        return true;
      }
    
    return false;
    }
  
  
  /////////////////
  // Queries
  
  public bool isAllowed(AccountID id)
    {
    // Without a list, only the enabled setting counts. Otherwise the protocol and user id are
    // passed on as given, while stored keys were trimmed and lower-cased in addToList.
    if(!m_members) return isEnabled();
    return isAllowed(id.getProtocol(), id.getUserid());
    }

  public bool isAllowed(string protocol, string id)
    {
    // skip list functionality, always return enabled setting
    if(!m_members) return isEnabled();

    // Enabled means allowed unless on the never list; disabled means allowed only when on the
    // always list.
    if(isEnabled())
      return !isInNeverList(protocol, id);
    else
      return isInAlwaysList(protocol, id);
    }
  
  public bool isAllowed(string protocol, string from, string to)
    {
    // skip list functionality, always return enabled setting
    if(!m_members) return isEnabled();

    // When enabled, a never entry for either party blocks the pair. When disabled, an always entry
    // for either party is enough; e.g. from on the always list and to unlisted gives true.
    if(isEnabled())
      {
      if(isInNeverList(protocol, from))
        return false;

      if(isInNeverList(protocol, to))
        return false;
      
      return true;
      }
    else
      {
      if(isInAlwaysList(protocol, from))
        return true;
      
      if(isInAlwaysList(protocol, to))
        return true;

      return false;
      }
    }
  
  public bool isEnabled()
    {
    return m_enabled;
    }
  
  public void setEnabled(bool enabled)
    {
    setEnabled(null, enabled);
    }

  public void setEnabled(IMArchiveDB db, bool enabled)
    {
    bool localdb = db == null;
    // Unchanged values cause no database access. A null db means a connection is opened here and
    // closed afterwards.
    if(enabled != m_enabled)
      {
      if(localdb)
        db = new IMArchiveDBImpl(false);
      try {
          db.getFeatureEnabled(m_parentid, m_enabledType)
            .setEnabled(enabled)
            .commit();
        } finally {
          if(localdb)
            db.close();
        }
      
      // Updated only after the commit returns, so a failed write leaves the cached setting as it
      // was.
      m_enabled = enabled;
      }
    }
    
  public void addToAlwaysList(AccountID id)
    {
    addToList(id, true);
    }
  
  public void addToNeverList(AccountID id)
    {
    addToList(id, false);
    }

  public void addToList(AccountID id, bool enabled)
    {
    addToList(null, id, enabled);
    }

  public void addToList(IMArchiveDB db, AccountID id, bool enabled)
    {
    // Lists are ignored when this feature was built without a member type.
    if(!m_members) return;
    
    // Protocols are trimmed and lower-cased, and so are user ids, except for group entries.
    // removeFromList repeats this so that keys match.
    string protocol = id.getProtocol().Trim().ToLower();
    string userid = id.getUserid();
    if(protocol.Equals(Constants.PROTO_GROUP))
      {
      // A group that the archive does not recognise is dropped without writing anything. Group ids
      // keep their original case.
      if(!LookupCapability.cArchive().isGroup(userid))
        return;
      }
    else
      {
      userid = id.getUserid().Trim().ToLower();
      }
    
    string key = getKey(protocol, userid);
    
    // if in list with correct setting, do nothing
    FeatureListStatus flStatus = getFromCache(key);
    // The value true selects the always list. An entry already on the requested list is left
    // alone, while one on the opposite list is updated in place through its stored id rather than
    // added again.
    if(flStatus != null && flStatus.isAlways() == enabled)
      return;

    // need to update list
    bool localdb = db == null;
    if(localdb)
      db = new IMArchiveDBImpl(false);
    try {
      // modify db object
      DBIFeatureMember dbentry = (flStatus == null ? db.newFeatureMember(m_parentid, m_memberType) : db.getFeatureMember(m_memberType, flStatus.getID()));
      // All three fields are set before commit, so the member record is written complete. The
      // cache is updated only after commit succeeds.
      dbentry.setProtocol(protocol)
             .setUserid(userid)
             .setEnabled(enabled)
             .commit();
      
      // add to cache
      addToCache(key, new FeatureListStatus(dbentry.getID(), enabled));
      } finally {
        if(localdb)
          db.close();
      }
    }

  public void removeFromList(AccountID id)
    {
    if(!m_members) return;
    
    // Normalises the key the same way addToList does, so stored entries are found.
    string protocol = id.getProtocol().Trim().ToLower();
    // The same normalisation as addToList, so the key built here matches the one that was cached.
    string userid = id.getUserid();
    if(!protocol.Equals(Constants.PROTO_GROUP))
      userid = userid.Trim().ToLower();
    string key = getKey(protocol, userid);
    
    // return if not in cache
    FeatureListStatus flStatus = getFromCache(key);
    // Entries are found only through the cache, so nothing is deleted for an account that was
    // never loaded or added here.
    if(flStatus == null) return;
    
    // connect to server, and delete pertinent info
    IMArchiveDB db = new IMArchiveDBImpl(false);
    try {
      // The database record is deleted by its stored id before the cache entry is dropped. If the
      // delete throws, the cache keeps the entry.
      db.remove(flStatus.getID());
      
      // remove from cache 
      removeFromCache(key);
      } finally {
        db.close();
      }
    }
  
  
  ///////////////////
  // Retrieval
  
  public ArrayList[] getAlwaysAndNeverList()
    {
    // Slot 0 of each result holds always entries and slot 1 holds never entries.
    ArrayList[] me = getAlwaysAndNeverList(m_map);
    ArrayList[] group = getAlwaysAndNeverList(m_groupMap);
    
    ArrayList[] combined = new ArrayList[2];
    for(int i=0; i<combined.Length; ++i)
      {
      combined[i] = new ArrayList();
      // Individual accounts come before groups, each part sorted on its own, so the combined list
      // is not sorted as a whole.
      for(int j=0; j<me[i].Count; ++j)
        combined[i].Add(me[i][j]);
      for(int j=0; j<group[i].Count; ++j)
        combined[i].Add(group[i][j]);
      }
    
    return combined;
    }
  
  private ArrayList[] getAlwaysAndNeverList(Hashtable map)
    {
    ArrayList[] lists = new ArrayList[2];
    lists[0] = new ArrayList();
    lists[1] = new ArrayList();
    
    // Without a member list, both lists come back empty.
    if(!m_members)
      return lists; 
    
    // assign in buckets
    foreach(string key in map.Keys)
      {
      FeatureListStatus val = (FeatureListStatus) map[key];
      // Entries marked always go to index 0 and all others to index 1, converted back to AccountID
      // from their keys.
      int index = val.isAlways() ? 0 : 1;
      lists[index].Add(getAcctFromKey(key));
      }
    
    // alpha sort, just to be kind
    lists[0].Sort();
    lists[1].Sort();
    
    return lists;
    }
    
  ///////////////////////////////////////////
  // Querying

  public bool isInAlwaysList(string protocol, string userid)
    {
    return isInList(protocol, userid, true);
    }
  
  public bool isInNeverList(string protocol, string userid)
    {
    return isInList(protocol, userid, false);
    }
  
  private bool isInList(string protocol, string userid, bool always)
    {
    if(!m_members)
      return false;
    
    string key = getKey(protocol, userid);
    
    // look for it in the individual list
    FeatureListStatus val = (FeatureListStatus) m_map[key];
    // An individual entry wins over any group entry. For example, a user individually on the never
    // list is not on the always list even if one of the user's groups is.
    if(val != null)
      return always == val.isAlways();
    
    //wasn't in the user lists, see if it's in the group lists
    for(int i=0; i<m_groups.Length; ++i)
      {
      // Groups are tried in m_groups order, and the first one that contains the user and has an
      // entry decides.
      if(m_archive.isMemberOfGroup(m_groups[i], protocol, userid))
        {
        // Builds the group key as the group-id character, a colon and the name, which is the form
        // cacheGroupNames strips back to the name.
        string gkey = Constants.PROTO_GROUP_ID+":"+m_groups[i];
        val = (FeatureListStatus) m_groupMap[gkey];
        if(val != null)
          return always == val.isAlways();
        }
      }
    return false;
    }
  
  // key stuff, to simplify and avoid repitition.
  private string getKey(string protocol, string userid)
    {
    return AccountID.getKey(protocol, userid);
    }
  
  private AccountID getAcctFromKey(string key)
    {
    return AccountID.instFromKey(key);
    }
  
  
  ///////////////////////////////////////////////////
  // Cache stuff
  private FeatureListStatus getFromCache(string k)
    {
    // The first character of the key picks the table: group keys go to m_groupMap and all others
    // to m_map.
    Hashtable hash = (k[0]==Constants.PROTO_GROUP_ID ? m_groupMap : m_map);
    return (FeatureListStatus) hash[k];
    }
  
  private void addToCache(string k, FeatureListStatus v)
    {
    if(k[0]==Constants.PROTO_GROUP_ID)
      {
      m_groupMap[k] = v;
      // m_groups is rebuilt after each group change, so isInList sees the new set of groups.
      cacheGroupNames();
      return;
      }
    m_map[k] = v;
    }

  // accessors
  public string[] getIntraGroups()
    {
    return m_intraGroup.strValues();
    }
  
  private void removeFromCache(string k)
    {
    if(k[0]==Constants.PROTO_GROUP_ID)
      {
      m_groupMap.Remove(k);
      cacheGroupNames();
      }
    else
      {
      m_map.Remove(k);
      }
    }
  
  private void cacheGroupNames()
    {
    // Substring(2) removes the group-id character and the colon, leaving the group name. The order
    // follows the hashtable's key order.
    string[] gkeys = new String[m_groupMap.Count];
    m_groupMap.Keys.CopyTo(gkeys, 0);
    
    // remove group_id from string
    for(int i=0; i<gkeys.Length; ++i)
      gkeys[i] = gkeys[i].Substring(2);
    
    m_groups = gkeys;
    }
  }
}
