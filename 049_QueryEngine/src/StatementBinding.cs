/*
 * Pairs a query node with a ResolveMode value, both kept in readonly fields.
 */
namespace QueryEngine
{
	internal class StatementBinding
	{
		public StatementBinding(IQueryNode statement, ResolveMode schema)
		{
			this.statement = statement;
			this.schema = schema;
		}

		public readonly ResolveMode schema;

		public readonly IQueryNode statement;
	}
}
