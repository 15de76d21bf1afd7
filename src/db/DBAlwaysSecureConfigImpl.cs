using System;

using dorsalin.db;

namespace dorsalin.db
  {
/// <summary>  
/// Useful Delegate for more complicated plugins
/// </summary>
public class DBAlwaysSecureConfigImpl : DBFeatureConfigImpl
  {
  /// <summary>
  /// Has both a flag and an always/never member list.
  /// </summary>
  public DBAlwaysSecureConfigImpl() : base(DBAlwaysSecureEnabled.TYPE, DBAlwaysSecureListMember.TYPE)
    {
    }

  /// <summary>
  /// Off unless turned on, so only always-listed accounts get the feature by default.
  /// </summary>
  protected override bool getEnabledDefault()
    {
    return false;
    }
  }
}
