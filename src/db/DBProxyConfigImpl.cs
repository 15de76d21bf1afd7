/*
 * Feature config that passes type code 71 to DBFeatureConfigImpl and reports true as the enabled
 * default.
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
public class DBProxyConfigImpl : DBFeatureConfigImpl {

    public DBProxyConfigImpl() : base( (byte)71 ){}

    protected override bool getEnabledDefault(){
        return true;        
    }

}
}
