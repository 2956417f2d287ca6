/*
 * Modification command batch for SaveChanges whose batching comes from
 * RelationalModificationCommandBatchBase; it passes on the command builder factory, dependencies
 * and optional maximum batch size, and supplies the provider factory.
 */
using Annotations;
using EvdeFen.EntityFrameworkCore.SendGrid.Storage.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Update.Internal;
using System.Data.CData.SendGrid;
using System.Data.Common;

namespace EvdeFen.EntityFrameworkCore.Update.Internal {
  public class CDataModificationCommandBatch : RelationalModificationCommandBatchBase {
    public CDataModificationCommandBatch(
      IRelationalCommandBuilderFactory commandBuilderFactory,
      ModificationCommandBatchFactoryDependencies dependencies,
      int? maxBatchSize)
      : base(commandBuilderFactory, dependencies, maxBatchSize) {}

    /// <summary>
    /// Returns the shared SendGridProviderFactory.Instance every time, so the base always gets its
    /// DbProviderFactory from the SendGrid driver.
    /// </summary>
    protected override DbProviderFactory GetProviderFactory() {
      return SendGridProviderFactory.Instance;
    }
  }
}
