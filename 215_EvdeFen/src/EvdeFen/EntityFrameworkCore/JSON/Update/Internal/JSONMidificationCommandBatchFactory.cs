/*
 * Creates the batches EF Core uses to send inserts, updates and deletes to the JSON provider. Each
 * batch gets the shared command builder factory, the batch dependencies and the maximum batch size
 * configured on the context's JSONOptionsExtension.
 */
using System.Linq;
using EvdeFen.EntityFrameworkCore.JSON.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.JSON.Update.Internal
{
	public class JSONMidificationCommandBatchFactory : IModificationCommandBatchFactory
	{
		private readonly IRelationalCommandBuilderFactory _commandBuilderFactory;
		private readonly IDbContextOptions _options;

		private ModificationCommandBatchFactoryDependencies _dependencies;

		public JSONMidificationCommandBatchFactory(IRelationalCommandBuilderFactory commandBuilderFactory, ModificationCommandBatchFactoryDependencies dependencies, IDbContextOptions options)
		{
			_commandBuilderFactory = commandBuilderFactory;
			_dependencies = dependencies;
			_options = options;
		}

		public virtual ModificationCommandBatch Create()
		{
			// Looks up the extension again on each Create call. If the extension is missing or
			// MaxBatchSize was never set, null is passed as the limit.
			var CdataEFCoreOptions = _options.Extensions.OfType<JSONOptionsExtension>().FirstOrDefault();

			return new CDataModificationCommandBatch(_commandBuilderFactory, _dependencies, CdataEFCoreOptions?.MaxBatchSize);
		}
	}
}
