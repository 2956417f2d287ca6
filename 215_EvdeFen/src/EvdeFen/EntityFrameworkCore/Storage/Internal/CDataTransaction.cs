/*
 * Transaction that reports savepoints as unsupported. Releasing a savepoint does nothing, either
 * synchronously or asynchronously; the other transaction behaviour comes from
 * RelationalTransaction.
 */
using System;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace EvdeFen.EntityFrameworkCore.Storage.Internal
{
    public class CDataTransaction : RelationalTransaction
    {
        public CDataTransaction(IRelationalConnection connection, DbTransaction transaction, Guid transactionId, IDiagnosticsLogger<DbLoggerCategory.Database.Transaction> logger, bool transactionOwned, ISqlGenerationHelper sqlGenerationHelper) : base(connection, transaction, transactionId, logger, transactionOwned, sqlGenerationHelper)
        {
        }

        /// <summary>
        /// EF Core checks this flag before creating savepoints, so false keeps it from issuing
        /// savepoint SQL.
        /// </summary>
        public override bool SupportsSavepoints { get { return false; } }

        public override void ReleaseSavepoint(string name) { }

        /// <summary>
        /// Returns an already completed task, matching the synchronous version that does nothing.
        /// </summary>
        public override Task ReleaseSavepointAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }
    }
}
