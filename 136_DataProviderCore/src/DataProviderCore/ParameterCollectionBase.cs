using System.Data.Common;

namespace DataProviderCore {
  /// <summary>
  /// Base type for the provider's parameter collections.
  /// </summary>
  public abstract class ParameterCollectionBase : System.Data.Common.DbParameterCollection
  {
    /// <summary>
    /// The constructor is protected because only provider collections derive from this base.
    /// </summary>
    protected ParameterCollectionBase()
    {
    }
  }
}
