/*
 * Feature configuration for DBMSNEnabled.TYPE: it hands that type code to DBFeatureConfigImpl and
 * makes the feature enabled by default.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBMSNEnabledConfigImpl : DBFeatureConfigImpl
 {
    public DBMSNEnabledConfigImpl() :  base(DBMSNEnabled.TYPE)
    {
    }

    protected override bool getEnabledDefault()
    {
        return true;
    }
    
 }
}
