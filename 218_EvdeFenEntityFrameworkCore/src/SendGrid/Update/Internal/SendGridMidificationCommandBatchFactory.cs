/*
 * Batch factory that gives each SaveChanges batch a CDataModificationCommandBatch. On each Create
 * call it looks up the SendGridOptionsExtension in the context options and passes that extension's
 * MaxBatchSize as the batch limit, together with the command builder factory and dependencies
 * injected in the constructor.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.SendGrid.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.Update.Internal;

namespace EvdeFen.EntityFrameworkCore.SendGrid.Update.Internal
{
    public class SendGridMidificationCommandBatchFactory : IModificationCommandBatchFactory
    {
        private readonly IRelationalCommandBuilderFactory _commandBuilderFactory;
        private readonly IDbContextOptions _options;
        private ModificationCommandBatchFactoryDependencies _dependencies;

        public SendGridMidificationCommandBatchFactory(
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
            // Looked up on every Create call, not cached. The limit passed on the next line is
            // null either when no SendGrid extension is present or when MaxBatchSize was never
            // set.
            var sendgridOptions = _options.Extensions.OfType<SendGridOptionsExtension>().FirstOrDefault();

            return new CDataModificationCommandBatch(_commandBuilderFactory, _dependencies, sendgridOptions?.MaxBatchSize);
        }
    }
}
