/*
 * Prepare resolves the query's tables and then lets a SchemaColumnBuilder visit the query target.
 * Execute wraps the lifecycle handler's stored results in a buffered row set, or returns an empty
 * state when there is no handler.
 */
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal sealed class SchemaLoadStep : QueryStatement
	{
		private TableResolver tableResolver;

		protected internal override void Prepare()
		{
			base.Prepare();
			// The resolver has to be filled from the query before the column builder receives it.
			this.tableResolver = new TableResolver(this.context);
			this.tableResolver.BuildFromQuery(this.query, null);
			IQueryTarget value = this.query.B();
			SchemaColumnBuilder obj = new SchemaColumnBuilder(this.context, this.tableResolver, null, null, null, null);
			value.Accept(obj);
		}

		protected internal override IRowSet Execute()
		{
			ResultContext value = this.context.GetLifecycleHandler();
			IRowSet result;
			if (value == null)
			{
				result = new EmptyState();
			}
			else
			{
				ResultList<IRequestParameters> results = value.GetResults();
				result = new BufferedResultSet(results, this.query.T(), this.context, this);
			}
			return result;
		}
	}
}
