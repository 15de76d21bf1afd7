using System;

using dorsalin.db;

namespace dorsalin.db
  {
/// <summary>  
/// Useful Delegate for more complicated plugins
/// </summary>
public class DBAlwaysCountMsgsConfigImpl : DBFeatureConfigImpl
  {
  /// <summary>
  /// Flag-only feature with no member list.
  /// </summary>
  public DBAlwaysCountMsgsConfigImpl() : base(DBAlwaysCountMsgsEnabled.TYPE)
    {
    }

  // enabled by default
  protected override bool getEnabledDefault()
    {
    return true;
    }
  }
}
