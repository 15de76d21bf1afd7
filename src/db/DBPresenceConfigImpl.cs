/*
 * Feature config for presence, bound to DBPresenceEnabled's type code and reporting false as its
 * enabled default.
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
public class DBPresenceConfigImpl : DBFeatureConfigImpl {

    public DBPresenceConfigImpl() : base( DBPresenceEnabled.TYPE ){}

    protected override bool getEnabledDefault(){
        return false;        
    }

}
}
