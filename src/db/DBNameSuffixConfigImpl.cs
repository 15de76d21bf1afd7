/*
 * Feature configuration for DBNameSuffixEnabled.TYPE: it passes that type code to
 * DBFeatureConfigImpl and makes the default enabled state true.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBNameSuffixConfigImpl : DBFeatureConfigImpl
 {
    public DBNameSuffixConfigImpl() :  base(DBNameSuffixEnabled.TYPE)
    {
    }

    protected override bool getEnabledDefault()
    {
        return true;
    }
    
 }
}
