/*
 * Makes statements for a connection either from a kind code and query text or from a command
 * parameter.
 */
namespace QueryEngine {
	internal interface IQueryBuilder {
		QueryEngine.QueryCommandBase CreateStatement(QueryEngine.DataConnection connection, int kind, string query);
		QueryEngine.QueryCommandBase BuildStatement(QueryEngine.DataConnection connection, QueryEngine.CommandParameter parameter);
	}
}
