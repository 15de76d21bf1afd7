using dorsalin.db;

namespace dorsalin.db
  {
/// <summary>  
/// Implementation of the Aliasing of the Hostname setting, to be consumable by the DBFeatureConfig
/// </summary>
public class DBAliasHostnameConfigImpl : DBFeatureConfigImpl
  {
  /// <summary>
  /// Flag only, with no always/never list.
  /// </summary>
  public DBAliasHostnameConfigImpl() : base(DBAliasHostnameEnabled.TYPE)
    {
    }

  // Off-by-default
  protected override bool getEnabledDefault()
    {
    return false;
    }
  }
}
