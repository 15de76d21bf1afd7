/*
 * Feature configuration for DBPeerNameSuffixEnabled.TYPE: it passes that type code to
 * DBFeatureConfigImpl and returns true as the default enabled state.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBPeerNameSuffixConfigImpl : DBFeatureConfigImpl
 {
    public DBPeerNameSuffixConfigImpl() :  base(DBPeerNameSuffixEnabled.TYPE)
    {
    }

    protected override bool getEnabledDefault()
    {
        return true;
    }
    
 }
}
