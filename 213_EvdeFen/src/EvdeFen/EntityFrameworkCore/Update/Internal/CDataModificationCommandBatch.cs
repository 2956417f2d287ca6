/*
 * Modification batch for SaveChanges whose behaviour comes from AffectedCountBatch; it only
 * supplies the Excel Services driver's provider factory.
 */
using System.Data.Common;
using Dto.TypeMappings;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using System.Data.CData.ExcelServices;

namespace EvdeFen.EntityFrameworkCore.Update.Internal
{
    public class CDataModificationCommandBatch : AffectedCountBatch
    {
        public CDataModificationCommandBatch(
            IRelationalCommandBuilderFactory commandBuilderFactory,
            ModificationCommandBatchFactoryDependencies dependencies,
            int? maxBatchSize)
            : base(commandBuilderFactory, dependencies, maxBatchSize)
        {
        }

        /// <summary>
        /// Returns the driver's shared ExcelServicesProviderFactory.Instance rather than creating a
        /// new factory.
        /// </summary>
        protected override DbProviderFactory GetProviderFactory()
            => ExcelServicesProviderFactory.Instance;
    }
}
