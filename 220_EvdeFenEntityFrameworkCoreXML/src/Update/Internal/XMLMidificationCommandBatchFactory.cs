/*
 * Creates the modification command batches used when changes are saved. Each Create call returns a
 * new CDataModificationCommandBatch built from the injected command builder factory and
 * dependencies. Its batch size limit is taken from the registered XMLOptionsExtension.
 */
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Linq;
using EvdeFen.EntityFrameworkCore.XML.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Update.Internal;

namespace EvdeFen.EntityFrameworkCore.XML.Update.Internal
{
    public class XMLMidificationCommandBatchFactory : IModificationCommandBatchFactory
    {
        private readonly IRelationalCommandBuilderFactory _commandBuilderFactory;
        private readonly IDbContextOptions _options;
        private ModificationCommandBatchFactoryDependencies _dependencies;

        public XMLMidificationCommandBatchFactory(IRelationalCommandBuilderFactory commandBuilderFactory, ModificationCommandBatchFactoryDependencies dependencies, IDbContextOptions options)
        {
            _commandBuilderFactory = commandBuilderFactory;
            _dependencies = dependencies;
            _options = options;
        }

        public virtual ModificationCommandBatch Create()
        {
            // Null when no XMLOptionsExtension is registered, and then a null MaxBatchSize is
            // passed; MaxBatchSize is also null unless it was set.
            var options = _options.Extensions.OfType<XMLOptionsExtension>().FirstOrDefault();

            return new CDataModificationCommandBatch(
                _commandBuilderFactory,
                    _dependencies,
                    options?.MaxBatchSize);
        }


    }
}
