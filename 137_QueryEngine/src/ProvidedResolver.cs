/*
 * Resolver whose statement comes straight from a RowProvider. The provider also decides
 * cacheability, replacing the flag passed to CreatePlan before the base builds the plan.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal sealed class ProvidedResolver : ColumnResolverBase
	{
		private RowProvider provider;

		public ProvidedResolver(RowProvider rowProvider, ExecutableCommand command, ICommandFactory factory) : base(command, factory)
		{
			provider = rowProvider;
		}

		protected override ColumnSet ResolveSource(ExecutableCommand command)
		{
			ColumnSet statement = provider.Provide(command);
			return statement;
		}

		protected override SourcePlan CreatePlan(BuildContext context, ExecutableCommand session, bool cacheable)
		{
			SourcePlan plan = base.CreatePlan(context, session, provider.IsCacheable());
			return plan;
		}
	}
}
