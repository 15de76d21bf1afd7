/*
 * Feature configuration for DBNotifSenderEnabled.TYPE: it passes the type code to
 * DBFeatureConfigImpl and makes the feature enabled by default.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBNotifSenderConfigImpl : DBFeatureConfigImpl
 {
    public DBNotifSenderConfigImpl() :  base(DBNotifSenderEnabled.TYPE)
    {
    }

    protected override bool getEnabledDefault()
    {
        return true;
    }
    
 }
}
