using System.Collections;
using dorsalin.db;
using dorsalin.net;
using dorsalin.util;
using dorsalin.proxy;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
/// <summary>
/// Turns a feature on or off: /conflogstatus?status=..&amp;feature=..&amp;tpl=.. from the toggle
/// links of the settings pages. A feature is the component registered as feature + "-config";
/// "adminacctacl" is the access list of the login account named by "user".
/// </summary>
public class ConfigLogStatus: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        bool status = cm.get("status","false").getBoolean();
        DBFeatureConfig config = getFeatureConfig(cm);
        if( config != null ) {
            config.setEnabled(status);
        }
        else if( cm.get("feature","").getString().Equals("upstreamproxy") ) {
            setUpstreamProxy(status);
        }
        throw new RedirectException(getRedirect(cm));
	}

    /// <summary>
    /// The upstream proxy is on while one of its three types is (UpstreamProxyConf). Off disables
    /// all three; on enables SOCKS4, the first of the deployment page's choices, whose form then
    /// sets the type, server and port (/adminproxyconf).
    /// </summary>
    static void setUpstreamProxy( bool status )
    {
        IMArchiveDB db = new IMArchiveDBImpl(false);
        try {
            db.getSocks4Proxy().setEnabled(status).commit();
            if( !status ) {
                db.getSocks5Proxy().setEnabled(false).commit();
                db.getHttpProxy().setEnabled(false).commit();
            }
            LookupCapability.cUpstreamProxy().reload(db);
        }
        finally {
            db.close();
        }
    }

    /// <summary>
    /// The feature named by the request's "feature" (and "user"), or null when there is none.
    /// </summary>
    public static DBFeatureConfig getFeatureConfig( ConfigurationMap cm )
    {
        string feature = cm.get("feature","").getString();
        if( feature.Equals("adminacctacl") ) {
            string acct = cm.get("user","").getString();
            return acct.Length == 0 ? null : LookupCapability.cArchive().getLoginAcctACL(acct);
        }
        return ComponentRegistry.get(feature + "-config") as DBFeatureConfig;
    }

    /// <summary>
    /// Back to the page named by "tpl"; a login account's access page also needs its "user".
    /// </summary>
    public static string getRedirect( ConfigurationMap cm )
    {
        string tpl = cm.get("tpl","").getString();
        string location = "/?tpl=" + tpl;
        if( cm.get("feature","").getString().Equals("adminacctacl") ) {
            location += "&user=" + Helper.urlParamEncode(cm.get("user","").getString());
        }
        return location;
    }
}
}
