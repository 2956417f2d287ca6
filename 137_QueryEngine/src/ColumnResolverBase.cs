/*
 * Base for the rewriting resolvers. Before a plan is built, it hands the session this object's
 * key, then wraps the context, session and cacheable flag in a SourcePlan.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal abstract class ColumnResolverBase : SourceResolver
	{
		private TableInfo key = null;

		protected ColumnResolverBase(ExecutableCommand command, ICommandFactory factory) : base(command, factory)
		{
		}

		protected override SourcePlan CreatePlan(BuildContext context, ExecutableCommand session, bool cacheable)
		{
			session.SetKey(key);
			SourcePlan plan = new SourcePlan(context, session, cacheable);
			return plan;
		}
	}
}
