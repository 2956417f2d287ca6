/*
 * Batches SaveChanges modifications for the provider. Construction is forwarded to
 * ModificationCommandBatchBase together with the optional maximum batch size. The only
 * provider-specific piece is the ADO.NET factory returned by GetProviderFactory.
 */
using System.Data.Common;
using System.Data.CData.MicrosoftProject;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Update.Internal;

namespace EvdeFen.EntityFrameworkCore.Update.Internal
{
    public class CDataModificationCommandBatch : ModificationCommandBatchBase
    {
        public CDataModificationCommandBatch(
            IRelationalCommandBuilderFactory commandBuilderFactory,
            ModificationCommandBatchFactoryDependencies dependencies,
            int? maxBatchSize)
            : base(commandBuilderFactory, dependencies, maxBatchSize)
        {
        }

        /// <summary>
        /// Always returns the same static factory instance instead of creating a new one.
        /// </summary>
        protected override DbProviderFactory GetProviderFactory()
        {
            return MicrosoftProjectProviderFactory.Instance;
        }
    }
}
