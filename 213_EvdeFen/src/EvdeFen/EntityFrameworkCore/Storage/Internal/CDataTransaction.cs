/*
 * Holds the transaction and type-mapping types used for storage. The factory is the way
 * transactions are built: each Create call wraps the given DbTransaction in a CDataTransaction and
 * adds the SQL generation helper taken from its own dependencies. That transaction reports that
 * savepoints are unsupported and turns savepoint release into a no-op. The type mapping source
 * adds nothing to MySqlTypeMappingSource beyond a parameterless constructor.
 */
using System;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Dto.TypeMappings;

namespace EvdeFen.EntityFrameworkCore.Storage.Internal
{
	public class CDataTransaction : RelationalTransaction
	{
		public CDataTransaction(IRelationalConnection connection,
			DbTransaction transaction,
			Guid transactionId,
			Microsoft.EntityFrameworkCore.Diagnostics.IDiagnosticsLogger<Microsoft.EntityFrameworkCore.DbLoggerCategory.Database.Transaction> logger,
			bool transactionOwned,
			ISqlGenerationHelper sqlGenerationHelper)
		: base(connection, transaction, transactionId, logger, transactionOwned, sqlGenerationHelper)
			{
			}
		/// <summary>
		/// EF Core reads this before it works with savepoints, so false keeps it from sending
		/// savepoint commands inside this transaction.
		/// </summary>
		public override bool SupportsSavepoints
		{
			get { return false; }
		}
		/// <summary>
		/// Release does nothing and sends no SQL, so a call never fails here.
		/// </summary>
		public override void ReleaseSavepoint(string name)
		{
			return;
		}
		/// <summary>
		/// Returns a task that has already completed, matching the synchronous no-op.
		/// </summary>
		public override System.Threading.Tasks.Task ReleaseSavepointAsync(string name, System.Threading.CancellationToken cancellationToken = default)
		{
			return System.Threading.Tasks.Task.CompletedTask;
		}
    }

    /// <summary>
    ///     Relational type mapping source for CData.
    /// </summary>
    public class CDataRelationalTypeMappingSource : MySqlTypeMappingSource
    {
        /// <summary>
        /// Chains to the two-argument constructor with null for both dependency objects.
        /// </summary>
        public CDataRelationalTypeMappingSource()
            : this(null, null)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="CDataRelationalTypeMappingSource" /> class.
        /// </summary>
        /// <param name="dependencies"> Parameter object containing dependencies for this service. </param>
        /// <param name="relationalDependencies">Parameter object containing dependencies for this service.</param>
        public CDataRelationalTypeMappingSource(
            TypeMappingSourceDependencies dependencies,
            RelationalTypeMappingSourceDependencies relationalDependencies)
            : base(dependencies, relationalDependencies)
        {
        }
    }

	/// <summary>
	///     A factory for creating <see cref="CDataTransaction" /> instances.
	/// </summary>
	public class CDataTransactionFactory : IRelationalTransactionFactory
	{
		/// <summary>
		/// Set once in the constructor and read only through Dependencies.
		/// </summary>
		private readonly RelationalTransactionFactoryDependencies _dependencies;
		public CDataTransactionFactory(RelationalTransactionFactoryDependencies dependencies)
		{
			_dependencies = dependencies;
		}
		protected virtual RelationalTransactionFactoryDependencies Dependencies => _dependencies;

		/// <summary>
		/// The transactionOwned flag, id and logger pass through unchanged; only the SQL generation
		/// helper is added from the factory's dependencies.
		/// </summary>
		public virtual RelationalTransaction Create(
		IRelationalConnection connection,
		DbTransaction transaction,
			Guid transactionId,
			IDiagnosticsLogger<Microsoft.EntityFrameworkCore.DbLoggerCategory.Database.Transaction> logger,
			bool transactionOwned)
			=> new CDataTransaction(
				connection,
				transaction,
				transactionId,
				logger,
				transactionOwned,
				Dependencies.SqlGenerationHelper);
	}
}
