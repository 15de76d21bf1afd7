/*
 * Feature configuration for DBNotifRecipientEnabled.TYPE: it supplies that type code to
 * DBFeatureConfigImpl and makes the feature enabled by default.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBNotifRecipientConfigImpl : DBFeatureConfigImpl
 {
    public DBNotifRecipientConfigImpl() :  base(DBNotifRecipientEnabled.TYPE)
    {
    }

    protected override bool getEnabledDefault()
    {
        return true;
    }
    
 }
}
