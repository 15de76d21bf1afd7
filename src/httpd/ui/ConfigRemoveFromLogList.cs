using System.Collections;
using dorsalin.db;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
/// <summary>
/// Removes an account or group (protocol, name) from the feature's Always or Never list, from the
/// Remove links under the lists of the settings pages.
/// </summary>
public class ConfigRemoveFromLogList: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        string protocol = cm.get("protocol","").getString();
        string name = cm.get("name","").getString();

        DBFeatureConfig config = ConfigLogStatus.getFeatureConfig(cm);
        if( config != null && protocol.Length > 0 && name.Length > 0 ) {
            config.removeFromList(new AccountID(protocol, name));
        }
        throw new RedirectException(ConfigLogStatus.getRedirect(cm));
	}
}
}
