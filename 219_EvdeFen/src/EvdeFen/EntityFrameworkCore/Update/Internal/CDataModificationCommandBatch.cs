/*
 * Batches EF Core modification commands for the provider, reusing ModificationCommandBatchBase
 * with Square as the ADO.NET provider factory.
 */
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using System.Data.Common;
using EvdeFen.EntityFrameworkCore.Update;
using System.Data.CData.Square;
using ScaffoldingBase;

namespace EvdeFen.EntityFrameworkCore.Update.Internal
{
	public class CDataModificationCommandBatch : ModificationCommandBatchBase
	{
		public CDataModificationCommandBatch(
			IRelationalCommandBuilderFactory commandBuilderFactory,
			ModificationCommandBatchFactoryDependencies dependencies, int? maxBatchSize)
			: base(commandBuilderFactory, dependencies, maxBatchSize)
		{
		}

		protected override DbProviderFactory GetProviderFactory()
		{
			// Returns the shared SquareProviderFactory instance rather than creating a new factory
			// on each call.
			return SquareProviderFactory.Instance;
		}
	}
}
