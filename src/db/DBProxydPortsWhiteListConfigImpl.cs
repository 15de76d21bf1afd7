/*
 * Feature config bound to DBProxydPortsWhiteListEnabled's type code, reporting true as the enabled
 * default to DBFeatureConfigImpl.
 */
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Resources;

using dorsalin.db;
using dorsalin.log;
using dorsalin.util;

namespace dorsalin.db {
public class DBProxydPortsWhiteListConfigImpl : DBFeatureConfigImpl {

    public DBProxydPortsWhiteListConfigImpl() : base( DBProxydPortsWhiteListEnabled.TYPE ){}

    protected override bool getEnabledDefault(){
        return true;        
    }

}
}
