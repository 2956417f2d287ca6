/*
 * Creates QueryCommandBase instances either from raw SQL and a kind, or from a parsed
 * QueryDefinition.
 */
namespace QueryRewriting {
	internal interface IQueryBuilder
	{
		QueryCommandBase CreateStatement(DataConnection connection, int kind, string sql);

		QueryCommandBase CreateFromParsed(DataConnection connection, QueryDefinition query);
	}
}
