using System.Data.Common;
using System.Data.CData.GoogleAnalytics;
using Annotations;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.Update.Internal
{
  /// <summary>
  /// Provides the methods for batching commands.
  /// </summary>
  public class CDataModificationCommandBatch: ModificationCommandBatchBase
  {
    /// <summary>
    /// The constructor for the CDataModificationCommandBatch.
    /// </summary>
    public CDataModificationCommandBatch(IRelationalCommandBuilderFactory commandBuilderFactory, ModificationCommandBatchFactoryDependencies dependencies, int? maxBatchSize)
      : base(commandBuilderFactory, dependencies, maxBatchSize)
    {
    }

    /// <summary>
    /// Gets the DbProviderFactory for the provider.
    /// </summary>.
    protected override DbProviderFactory GetProviderFactory()
    {
      // The batch builds its parameters and commands through this factory, so they are of the
      // driver's own types.
      return GoogleAnalyticsProviderFactory.Instance;
    }
  }
}
