/*
 * Batches modification commands during save, relying on the base batch logic and supplying only
 * the API provider factory.
 */
using System.Data.CData.API;
using System.Data.Common;
using Annotations;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.Update.Internal
{
    public class CDataModificationCommandBatch : ModificationCommandBatchBase
    {
        public CDataModificationCommandBatch(IRelationalCommandBuilderFactory commandBuilderFactory, ModificationCommandBatchFactoryDependencies dependencies, int? maxBatchSize) : base(commandBuilderFactory, dependencies, maxBatchSize)
        {
        }

        /// <summary>
        /// Returns the shared APIProviderFactory instance on every call, so no new factory is
        /// created for each batch.
        /// </summary>
        protected override DbProviderFactory GetProviderFactory()
        {
            return APIProviderFactory.Instance;
        }
    }
}
