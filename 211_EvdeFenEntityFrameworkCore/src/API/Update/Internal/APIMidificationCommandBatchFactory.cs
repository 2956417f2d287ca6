/*
 * Builds the batches used to send inserts, updates and deletes; AddEntityFrameworkAPI registers
 * this type as IModificationCommandBatchFactory. Each call to Create reads the maximum batch size
 * from the context's APIOptionsExtension and passes it, together with the command builder factory
 * and dependencies, to a new CDataModificationCommandBatch.
 */
using EvdeFen.EntityFrameworkCore.API.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using System.Linq;

namespace EvdeFen.EntityFrameworkCore.API.Update.Internal
{
    public class APIMidificationCommandBatchFactory : IModificationCommandBatchFactory
    {
        private readonly IRelationalCommandBuilderFactory _commandBuilderFactory;
        private readonly IDbContextOptions _options;
        private ModificationCommandBatchFactoryDependencies _dependencies;

        public APIMidificationCommandBatchFactory(
            IRelationalCommandBuilderFactory commandBuilderFactory,
            ModificationCommandBatchFactoryDependencies dependencies,
            IDbContextOptions options)
        {
            _commandBuilderFactory = commandBuilderFactory;
            _dependencies = dependencies;
            _options = options;
        }

        public virtual ModificationCommandBatch Create()
        {
            // When no APIOptionsExtension is registered, the size passed on is null.
            var sqlServerOptions = _options.Extensions.OfType<APIOptionsExtension>().FirstOrDefault();

            return new CDataModificationCommandBatch(
                _commandBuilderFactory,
                _dependencies,
                sqlServerOptions?.MaxBatchSize);
        }
    }
}
