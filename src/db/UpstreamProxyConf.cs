/*
 * Holds the upstream proxy choice loaded from the archive database's Socks4, Socks5 and HTTP proxy
 * records and opens connections through whichever is enabled. reload reads the three records in
 * that order into shared server, port, userid, password and realm fields, so each enabled record
 * overwrites values set by the ones before it. connect chooses the client in the same order,
 * Socks4 first.
 */
using System;
using System.Net;
using System.Net.Sockets;
using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.framework;

namespace dorsalin.db {
public class UpstreamProxyConf : LookupCapability, Startable {
  bool sock4Enabled = false;
  bool sock5Enabled = false;
  bool httpEnabled = false;
  string server = null;
  int    port = 0;
  string userid = null;
  string password = null;
  string realm = null;

  public void start() {
    reload(null);
  }

  /// <summary>
  /// A null db makes reload open and close its own database. The three inits share one try, so an
  /// exception escaping one of them, such as a failed commit of a replacement record, skips the
  /// rest and is only logged.
  /// </summary>
  public void reload(IMArchiveDB db) {
    bool localDB = (db == null);
    if (localDB) {
      db = new IMArchiveDBImpl(false);
    }
    try {
      initSocks4Proxy(db);
      initSocks5Proxy(db);
      initHttpProxy(db);
    } catch (Exception e) {
      this.log().warn("load conf failed : "+e.Message);
    } finally {
      if (localDB)
        db.close();
    }
  }

  /// <summary>
  /// Only the enabled flag is reset; the shared fields keep earlier values unless this record is
  /// enabled. A record that cannot be read is replaced by a new disabled one.
  /// </summary>
  void initSocks4Proxy(IMArchiveDB db) {
    bool ok = true;
    sock4Enabled = false;
    try {
      DBSocks4Proxy dmp = db.getSocks4Proxy();
      if (dmp.getEnabled()) {
        sock4Enabled = true;
        server = dmp.getServer();
        port   = dmp.getPort();
      }
    } catch (Exception){
      ok = false;
    }
    if (!ok) {
      DBSocks4Proxy np = db.newSocks4Proxy().setEnabled(false);
      np.commit();
    }
  }

  /// <summary>
  /// Same pattern as initSocks4Proxy, also taking userid and password.
  /// </summary>
  void initSocks5Proxy(IMArchiveDB db) {
    bool ok = true;
    sock5Enabled = false;
    try {
      DBSocks5Proxy smp = db.getSocks5Proxy();
      if (smp.getEnabled()) {
        sock5Enabled = true;
        server = smp.getServer();
        port   = smp.getPort();
        userid = smp.getUserid();
        password = smp.getPassword();
      }
    } catch (Exception){
      ok = false;
    }
    if (!ok) {
      DBSocks5Proxy np = db.newSocks5Proxy().setEnabled(false);
      np.commit();
    }
  }

  /// <summary>
  /// Same pattern, also taking userid, password and realm.
  /// </summary>
  void initHttpProxy(IMArchiveDB db) {
    bool ok = true;
    httpEnabled = false;
    try {
      DBHttpProxy mp = db.getHttpProxy();
      if (mp.getEnabled()) {
        httpEnabled = true;
        server   = mp.getServer();
        port     = mp.getPort();
        userid   = mp.getUserid();
        password = mp.getPassword();
        realm    = mp.getRealm();
      }
    } catch (Exception){
      ok = false;
    }
    if (!ok) {
      DBHttpProxy np = db.newHttpProxy().setEnabled(false);
      np.commit();
    }
  }

  /// <summary>
  /// Unlike the per-kind checks, this does not test whether server and port are usable.
  /// </summary>
  public bool isEnabled() {
    return sock4Enabled || sock5Enabled || httpEnabled;
  }

  public bool isSocks4Enabled() {
    return sock4Enabled && isValidProxyServer();
  }
  public bool isSocks5Enabled() {
    return sock5Enabled && isValidProxyServer(); }
  public bool isHttpProxyEnabled() {
    return httpEnabled && isValidProxyServer(); }
  /// <summary>
  /// Needs a non-empty server and a positive port; port 0 turns every per-kind check false.
  /// </summary>
  bool isValidProxyServer() {
    return server != null && server.Length > 0 && port > 0;
  }

  public string getServer() {
    if (server != null)
      return server; return "";
  }
  /// <summary>
  /// Falls back to 1080 when no positive port was loaded.
  /// </summary>
  public int    getPort() {
    if (port > 0)
      return port;
    return 1080;
  }
  /// <summary>
  /// Credentials come back empty while Socks4 is enabled.
  /// </summary>
  public string getUserID() {
    if (userid != null && !sock4Enabled)
      return userid;
    return "";
  }
  public string getPassword() {
    if (password != null && !sock4Enabled)
      return password;
    return "";
  }
  public string getRealm() {
    if (realm != null && httpEnabled)
      return realm;
    return "";
  }

  public Connection connect(String host, int port) {
    IPAddress[] iaa;
    try { iaa = Helper.dnsResolve(host); } catch (Exception) { return null; }
    Connection conn = null;
    // Tries each resolved address until one yields a connection. Returns null if the name does
    // not resolve, none does or no proxy is enabled.
    for (int i = 0; conn == null && i < iaa.Length; i++)
      conn = connect(iaa[i], port);
    return conn;
  }
  /// <summary>
  /// Checks the raw flags rather than isSocks4Enabled and the like, so server and port are not
  /// validated here; this configuration is handed to the chosen client with the target.
  /// </summary>
  public Connection connect(IPAddress addr, int port) {
    if (sock4Enabled)
      return new Socks4Client().connect(this, addr, port);
    if (sock5Enabled)
      return new Socks5Client().connect(this, addr, port);
    if (httpEnabled)
      return new HttpProxyClient().connect(this, addr, port);
    return null;
  }
}
} // dorsalin.db
