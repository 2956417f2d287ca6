using System.Data.Common;

namespace QueryEngine {
  /// <summary>
  /// Has no members yet; it is kept as a named type.
  /// </summary>
  internal class ProviderInfo {
  }
  // End class ProviderInfo
}
