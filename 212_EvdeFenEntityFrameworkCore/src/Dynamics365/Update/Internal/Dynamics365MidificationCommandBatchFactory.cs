/*
 * Supplies EF's update pipeline with batches. Each Create returns a new
 * CDataModificationCommandBatch built from the command builder factory, the batch dependencies and
 * the maximum batch size taken from the context's Dynamics365 options.
 */
using System.Linq;
using EvdeFen.EntityFrameworkCore.Dynamics365.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.Dynamics365.Update.Internal
{
    public class Dynamics365MidificationCommandBatchFactory : IModificationCommandBatchFactory
    {
        private readonly IRelationalCommandBuilderFactory _commandBuilderFactory;
        private readonly IDbContextOptions _options;
        private ModificationCommandBatchFactoryDependencies _dependencies;

        public Dynamics365MidificationCommandBatchFactory(
            IRelationalCommandBuilderFactory commandBuilderFactory,
            ModificationCommandBatchFactoryDependencies dependencies,
            IDbContextOptions options)
        {
            _commandBuilderFactory = commandBuilderFactory;
            _dependencies = dependencies;
            _options = options;
        }

        /// <summary>
        /// The maximum batch size comes from the first Dynamics365OptionsExtension in the options.
        /// When there is no such extension, or its size is unset, null is passed.
        /// </summary>
        public virtual ModificationCommandBatch Create()
            => new CDataModificationCommandBatch(
                _commandBuilderFactory,
                _dependencies,
                _options.Extensions.OfType<Dynamics365OptionsExtension>().FirstOrDefault()?.MaxBatchSize);
    }
}
