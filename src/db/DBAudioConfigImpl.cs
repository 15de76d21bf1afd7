using System;

using dorsalin.db;

namespace dorsalin.db
  {
/// <summary>  
/// Useful Delegate for more complicated plugins
/// </summary>
public class DBAudioConfigImpl : DBFeatureConfigImpl
  {
  /// <summary>
  /// Flag plus always/never member list; on by default through the base class.
  /// </summary>
  public DBAudioConfigImpl() : base(DBAudioEnabled.TYPE, (byte)24)
    {
    }
  }
}
