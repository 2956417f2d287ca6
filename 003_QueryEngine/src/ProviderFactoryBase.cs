using System.Data.Common;

namespace QueryEngine {
  // Provides the ability to create a DbConnection object, a DbCommand
  // object, and so on.
  internal abstract class ProviderFactoryBase : DbProviderFactory {
    /// <summary>
    /// Only derived provider types can create a factory.
    /// </summary>
    protected ProviderFactoryBase() {}
  }
}
