/*
 * Base for resolvers that turn a command into a SourcePlan. Resolve asks the subclass for a
 * rewritten statement; null means no plan. Otherwise the statement is wrapped in a
 * CommandParameter, a session is made through the build context, and the subclass builds the plan
 * with cacheable passed as true. The protected helpers let subclasses test aggregate calls against
 * the command factory.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal abstract class SourceResolver
	{
		private ICommandFactory factory;
		private ExecutableCommand command;

		protected abstract ColumnSet ResolveSource(ExecutableCommand source);

		protected abstract SourcePlan CreatePlan(BuildContext context, ExecutableCommand session, bool cacheable);

		protected SourceResolver(ExecutableCommand sourceCommand, ICommandFactory commandFactory)
		{
			factory = commandFactory;
			command = sourceCommand;
		}

		protected FunctionResult FindReference(Expr expression)
		{
			FunctionResult result;
			if (!(expression is AggregateTerm))
			{
				result = null;
			}
			else
			{
				FunctionResult function = factory.ResolveFunction((AggregateTerm)expression);
				if (function == null || !function.IsAggregate())
				{
					result = null;
				}
				else
				{
					result = function;
				}
			}
			return result;
		}

		protected bool IsPlainTable(FunctionResult function)
		{
			// True for a deterministic function that is not a CountFunctionName; false for null.
			bool result = function != null && function.IsDeterministic() && !(function is CountFunctionName);
			return result;
		}

		public SourcePlan Resolve(BuildContext context)
		{
			ColumnSet statement = this.ResolveSource(command);
			ExecutableCommand session;
			SourcePlan plan;
			if (statement == null)
			{
				plan = null;
			}
			else
			{
				session = context.CreateSession(command, new CommandParameter((DbObject)statement), null, null);
				plan = CreatePlan(context, session, true);
			}
			return plan;
		}
	}
}
