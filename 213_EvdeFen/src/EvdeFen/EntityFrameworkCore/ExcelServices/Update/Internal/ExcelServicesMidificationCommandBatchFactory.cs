/*
 * Creates the batches that group modification commands during SaveChanges. Each batch is a
 * CDataModificationCommandBatch sharing the injected command builder factory and dependencies. The
 * only setting it reads is the extension's MaxBatchSize.
 */
using System.Linq;
using EvdeFen.EntityFrameworkCore.ExcelServices.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.ExcelServices.Update.Internal
{
    public class ExcelServicesMidificationCommandBatchFactory : IModificationCommandBatchFactory
    {
        private readonly IRelationalCommandBuilderFactory _commandBuilderFactory;
        private readonly Microsoft.EntityFrameworkCore.Infrastructure.IDbContextOptions _options;
        
        private ModificationCommandBatchFactoryDependencies _dependencies;

        public ExcelServicesMidificationCommandBatchFactory(
            IRelationalCommandBuilderFactory commandBuilderFactory,
            [NotNull] ModificationCommandBatchFactoryDependencies dependencies,
            [NotNull] Microsoft.EntityFrameworkCore.Infrastructure.IDbContextOptions options)
        {
            _commandBuilderFactory = commandBuilderFactory;
            _dependencies = dependencies;
            _options = options;
        }

        public virtual ModificationCommandBatch Create()
        {
            // The extension is looked up on every Create. When it is absent, or no maximum batch
            // size was set, null is passed as the limit.
            var extension = _options.Extensions.OfType<ExcelServicesOptionsExtension>().FirstOrDefault();
            return new CDataModificationCommandBatch(_commandBuilderFactory, _dependencies, extension?.MaxBatchSize);
        }

    }
}
