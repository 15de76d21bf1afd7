/*
 * Keeps the licence key and a machine identifier in static caches, loading the key from the
 * archive database and checking only its 40-character hex form. get caches the stored key when it
 * is valid and otherwise records a blank padded one; set stores a new key, clears the cache and
 * calls get to rebuild it. The other static flags hold licence status, expiry and upgrade notices
 * set by callers.
 */
using System;
using System.Text;
using System.Management;
using dorsalin.util;
using dorsalin.framework;
using dorsalin.log;


namespace dorsalin.db
{
public class LicenseKey : LogCapability {
  private static String s_licenseKey = null;
  private static String s_machineID = null;

  public static string licenseAndMachineID() {
    return get()+":"+getMachineID();
  }

  public static string get() {
    if (s_licenseKey == null) {
      IMArchiveDB adb = new IMArchiveDBImpl(false);
      try {
        try {
          string licenseKey = adb.getLicense().getLicense().Trim();
          if (validate(licenseKey)) {
            s_licenseKey = licenseKey;
            return s_licenseKey;
          } 
        } catch(Exception) {
        }
        s_licenseKey = ""; // to avoid recursive bomb
        // normalize("") pads to 40 characters, which validate rejects after trimming, so the
        // stored blank key stays invalid for the next load while this process keeps the cached
        // empty string.
        adb.newLicense().setLicense(normalize("")).commit();
      } finally {
        adb.close();
      }
    }
    return s_licenseKey;
  }

  private const int LICENSEKEY_LEN = 40;
  /// <summary>
  /// Builds ':manufacturer:MAC' pairs for adapters with a MAC address and a manufacturer other than
  /// exactly "Microsoft", in WMI's order, and caches Helper.toHex of Helper.md5 over them; pairs
  /// appended before an exception are still hashed.
  /// </summary>
  public static String getMachineID() {
    if (s_machineID == null) {
      StringBuilder sb = new StringBuilder();
      try {
        /* To get the MAC addresses of the network interface card(s) of the system */
        SelectQuery query = new SelectQuery("Win32_NetworkAdapter");
 
        /* To select a network interface card */
        ManagementObjectSearcher getNICPNPDeviceID = new ManagementObjectSearcher(query);
 
        /* To get the MAC address and manufacturer of a Network Interface Card (NIC) */
        foreach (ManagementObject managementObject in getNICPNPDeviceID.Get())
        {
          String mac = (string) managementObject["MACAddress"];
          if (mac != null && mac.Length > 0) {
            string manu = (string) managementObject["Manufacturer"];
            if (manu != null && !manu.Equals("Microsoft"))
              sb.Append(":" + manu + ":" + mac);
          }
        }
      } catch (Exception e) {
        s_machineID = e.Message;
      }
      s_machineID = Helper.toHex(Helper.md5(sb.ToString()));
    }
    return s_machineID;
  }

  /// <summary>
  /// Accepts a key only if, trimmed and lowercased, it has 40 characters and a round trip through
  /// Helper.fromHex and Helper.toHex leaves it unchanged; any exception counts as invalid.
  /// </summary>
  private static bool validate(string licenseKey) {
    try {
      licenseKey = licenseKey.Trim().ToLower();
      if (licenseKey.Length != LICENSEKEY_LEN) // 40
        return false;
      byte[] bytes = Helper.fromHex(licenseKey);
      String again = Helper.toHex(bytes).ToLower();
      return licenseKey.Equals(again);
    } catch (Exception) {
    }
    return false;
  }
  //---------------------------
  private static int  m_expiryDays = -1;
  private static bool m_overuse = false;
  private static bool m_invalid = false;
  private static bool m_mandatoryUpgrade = false;
  private static string m_upgradeMessage = null;


  public static void setExpiryDays(int days) {
     m_expiryDays = days; }

  public static void overuse() { m_overuse = true; }
  public static void ok() { m_overuse = m_invalid = false; }
  public static void invalid() { m_invalid = true; }
  public static bool isInvalid() { return m_invalid; }
  public static bool isOveruse() { return m_overuse; }
  public static bool isOK() { return !isInvalid() && !isOveruse(); }
  public static bool isUpgradeAvailable() { return m_upgradeMessage != null; }
  public static bool isMandatoryUpgrade() { return m_mandatoryUpgrade; }
  public static string getUpgradeMessage() { return m_upgradeMessage; }
  public static void setUpgrade(bool mandatory, string message) {
    m_mandatoryUpgrade = mandatory;
    m_upgradeMessage   = message;
  }
  public static int  getExpiryDays() { return m_expiryDays; }
  /// <summary>
  /// -1 means no expiry is pending; any value of 0 or more makes it pending.
  /// </summary>
  public static bool isExpiryPending() { return m_expiryDays >= 0; }
  /// <summary>
  /// The key is stored even when invalid; only a valid key clears the invalid, overuse and expiry
  /// state.
  /// </summary>
  public static void set(string licenseKey) {
    licenseKey = normalize(licenseKey);
    
    bool valid = validate(licenseKey);
    if (valid) {
      m_invalid = m_overuse = false;
      m_expiryDays = -1;
    }
    IMArchiveDB adb = new IMArchiveDBImpl(false);
    try {
      adb.getLicense().setLicense(licenseKey).commit();
    } finally {
      adb.close();
    }
    s_licenseKey = null;
    get();
    return;
  }

  /// <summary>
  /// Cuts or pads with spaces to 40 characters: a 45-character key keeps its first 40, a
  /// 35-character key gains 5 spaces.
  /// </summary>
  public static string normalize(string licensekey) {
    int vallen = licensekey.Length;
    if (vallen > LICENSEKEY_LEN) {
      licensekey = licensekey.Substring(0, LICENSEKEY_LEN);
    } else if (vallen < LICENSEKEY_LEN) {
      licensekey += PAD.Substring(0, LICENSEKEY_LEN-vallen);
    }
    return licensekey;
  }

  private const string PAD = "                                           ";
}

} // dorsalin.db
