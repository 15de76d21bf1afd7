/*
 * Feature configuration for DBPeriodicReportEnabled.TYPE: it supplies that type code to
 * DBFeatureConfigImpl and sets the feature's default to enabled.
 */
using System;
using dorsalin.util;
using dorsalin.log;
namespace dorsalin.db
{/* Version : $Version$, $Name$ */
 public class DBPeriodicReportConfigImpl : DBFeatureConfigImpl
 {
    public DBPeriodicReportConfigImpl() :  base(DBPeriodicReportEnabled.TYPE)
    {
    }

    protected override bool getEnabledDefault()
    {
        return true;
    }
    
 }
}
