using System.Collections;
using dorsalin.db;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
/// <summary>
/// Adds the participant of a settings page's memberform to the feature's Always list
/// (always=true) or Never list (always=false). The participant is the chosen alias or the typed
/// account; with protocol "group" it names a group, which the list keeps as one entry.
/// </summary>
public class ConfigAddToLogList: LookupCapability, HttpdURIHandler, Redirectable
{
    public void processRequest( string uri,
                                string request,
                                string user, // login user
                                Hashtable param, // request params
                                Connection output )
    {
        ConfigurationMap cm = new ConfigurationMap(param);
        string protocol = cm.get("protocol","").getString();
        bool isAlias = cm.get("alias","false").getBoolean();
        string member = cm.get(isAlias ? "aliasparticipant" : "participant","").getString();
        bool always = cm.get("always","true").getBoolean();

        DBFeatureConfig config = ConfigLogStatus.getFeatureConfig(cm);
        if( config != null && protocol.Length > 0 && member.Length > 0 ) {
            config.addToList(new AccountID(protocol, member), always);
        }
        throw new RedirectException(ConfigLogStatus.getRedirect(cm));
	}
}
}
