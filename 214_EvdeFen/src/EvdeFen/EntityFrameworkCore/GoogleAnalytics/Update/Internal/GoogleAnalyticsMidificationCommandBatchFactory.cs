/*
 * Builds the batch object used to group modification commands. The command builder factory, batch
 * dependencies and context options are captured at construction. On each Create call, the
 * GoogleAnalytics extension is looked up afresh, and its MaxBatchSize goes to a new
 * CDataModificationCommandBatch.
 */
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using Annotations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using System.Linq;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics.Update.Internal
{
    /// <summary>
    /// See <see cref="IModificationCommandBatchFactory" />.
    /// </summary>
    public class GoogleAnalyticsMidificationCommandBatchFactory : IModificationCommandBatchFactory
    {
        private readonly IRelationalCommandBuilderFactory _commandBuilderFactory;
        private readonly IDbContextOptions _options;
        private ModificationCommandBatchFactoryDependencies _dependencies;

            public GoogleAnalyticsMidificationCommandBatchFactory
            (IRelationalCommandBuilderFactory commandBuilderFactory, ModificationCommandBatchFactoryDependencies dependencies, IDbContextOptions options)
        {
            _commandBuilderFactory = commandBuilderFactory;
            _dependencies = dependencies;
            _options = options;
        }

        /// <summary>
        /// Creates a new <see cref="ModificationCommandBatch" />.
        /// </summary>
        /// <returns> The new batch. </returns>
        public virtual ModificationCommandBatch Create()
        {
            // If no GoogleAnalytics extension is registered, FirstOrDefault gives null, and the
            // null-conditional below then passes a null batch size instead of throwing.
            var extension = _options.Extensions.OfType<GoogleAnalyticsOptionsExtension>().FirstOrDefault();

            return new CDataModificationCommandBatch(
                _commandBuilderFactory,
                _dependencies, extension?.MaxBatchSize);
        }
    }
}
