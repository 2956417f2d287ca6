/*
 * Factory that wraps each DbTransaction in a CDataTransaction and passes the SQL generation helper
 * from its dependencies.
 */
using System;
using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.Storage.Internal
{
    public class CDataTransactionFactory : IRelationalTransactionFactory
    {
        /// <summary>
        /// Kept for the lifetime of the factory and read through the Dependencies property.
        /// </summary>
        readonly RelationalTransactionFactoryDependencies _dependencies;

        public CDataTransactionFactory(RelationalTransactionFactoryDependencies dependencies)
        {
            _dependencies = dependencies;
        }

        protected virtual RelationalTransactionFactoryDependencies Dependencies => _dependencies;

        /// <summary>
        /// A new CDataTransaction for every call; ownership of the underlying transaction follows
        /// transactionOwned.
        /// </summary>
        public virtual RelationalTransaction Create(IRelationalConnection connection, DbTransaction transaction, Guid transactionId, IDiagnosticsLogger<DbLoggerCategory.Database.Transaction> logger, bool transactionOwned)
            => new CDataTransaction(connection, transaction, transactionId, logger, transactionOwned, Dependencies.SqlGenerationHelper );
    }
}
