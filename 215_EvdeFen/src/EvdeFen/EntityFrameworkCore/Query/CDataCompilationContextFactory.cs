/*
 * Supplies EF's query pipeline with compilation contexts. The factory stores the two dependency
 * sets it receives in its constructor. On each Create call it hands them, together with the async
 * flag, to a new CDataQueryCompilationContext, which adds nothing to
 * RelationalQueryCompilationContext.
 */
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query
{
	public class CDataCompilationContextFactory : IQueryCompilationContextFactory
	{
		/// <summary>
		/// Kept so that every context this factory creates shares the same dependency instances.
		/// </summary>
		private readonly QueryCompilationContextDependencies _dependencies;
		private readonly RelationalQueryCompilationContextDependencies _relationalDependencies;

		public CDataCompilationContextFactory(
			QueryCompilationContextDependencies dependencies,
			RelationalQueryCompilationContextDependencies relationalDependencies)
		{
			_dependencies = dependencies;
			_relationalDependencies = relationalDependencies;
		}

		public virtual QueryCompilationContext Create(bool async)
			=> new CDataQueryCompilationContext(_dependencies, _relationalDependencies, async);
	}

	internal sealed class CDataQueryCompilationContext : RelationalQueryCompilationContext
	{
		public CDataQueryCompilationContext(
			QueryCompilationContextDependencies dependencies,
			RelationalQueryCompilationContextDependencies relationalDependencies,
			bool async)
			: base(dependencies, relationalDependencies, async)
		{
		}
	}
}
