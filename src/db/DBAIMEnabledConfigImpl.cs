using dorsalin.util;
using dorsalin.framework;
using dorsalin.log;
using dorsalin.config;
using dorsalin.db;
using dorsalin.proxy;

namespace dorsalin.db
  {
/// <summary>  
/// Implementation of the AIM Enabled setting, to be consumable by the DBFeatureConfig
/// </summary>
public class DBAIMEnabledConfigImpl : DBFeatureConfigImpl
  {
  /// <summary>
  /// Feature flag with no list; on by default when no row exists.
  /// </summary>
  public DBAIMEnabledConfigImpl() : base((byte)57)
    {
    }  
  
  protected override bool getEnabledDefault()
    {
    return true;
    }
  }
}
