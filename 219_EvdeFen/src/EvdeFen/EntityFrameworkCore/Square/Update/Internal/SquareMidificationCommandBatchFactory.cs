/*
 * Creates the command batches used when saving changes. Each batch gets the shared command builder
 * factory, the batch dependencies and the maximum batch size from the Square options extension.
 * The batch size is read again from the context options on every Create call.
 */
using System.Linq;
using EvdeFen.EntityFrameworkCore.Square.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.Square.Update.Internal
{
    public class SquareMidificationCommandBatchFactory : IModificationCommandBatchFactory
    {
        private readonly IRelationalCommandBuilderFactory _commandBuilderFactory;

        private readonly IDbContextOptions _options;

        private ModificationCommandBatchFactoryDependencies _dependencies;

        public SquareMidificationCommandBatchFactory(IRelationalCommandBuilderFactory commandBuilderFactory, ModificationCommandBatchFactoryDependencies dependencies, IDbContextOptions options)
        {
            _commandBuilderFactory = commandBuilderFactory;
            _dependencies = dependencies;
            _options = options;
        }

        public virtual ModificationCommandBatch Create()
        {
            // Null when the options contain no SquareOptionsExtension.
            var squareOptions = _options.Extensions.OfType<SquareOptionsExtension>().FirstOrDefault();

            // Without the extension the maximum batch size passed is null, and the same happens
            // when the extension sets no maximum.
            return new CDataModificationCommandBatch(_commandBuilderFactory, _dependencies, squareOptions?.MaxBatchSize);
        }
    }
}
