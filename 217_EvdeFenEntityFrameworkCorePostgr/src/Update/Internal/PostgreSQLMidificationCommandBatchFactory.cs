/*
 * Creates the update batches that EF Core uses when saving changes. Each batch gets the relational
 * command builder factory, the batch dependencies, and a maximum batch size read from the
 * context's PostgreSQL options extension.
 */
using EvdeFen.EntityFrameworkCore.Update.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.PostgreSQL.Infrastructure.Internal;
using System.Linq;

namespace EvdeFen.EntityFrameworkCore.PostgreSQL.Update.Internal
{
    public class PostgreSQLMidificationCommandBatchFactory : IModificationCommandBatchFactory
    {
        private readonly IRelationalCommandBuilderFactory _commandBuilderFactory;
        private readonly IDbContextOptions _options;
        private ModificationCommandBatchFactoryDependencies _dependencies;

        public PostgreSQLMidificationCommandBatchFactory(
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
            // The lookup runs on every Create. When there is no PostgreSQL extension, or it sets
            // no maximum batch size, null is passed as the batch limit.
            var postgresOptions = _options.Extensions.OfType<PostgreSQLOptionsExtension>().FirstOrDefault();
            return new CDataModificationCommandBatch(
                _commandBuilderFactory,
                _dependencies,
                postgresOptions?.MaxBatchSize);
        }
    }
}
