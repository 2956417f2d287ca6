/*
 * Creates a table from a connection, a command parameter and a query context.
 */
namespace QueryEngine {
	internal interface IOperation {
		void CreateTable(QueryEngine.DataConnection connection, QueryEngine.CommandParameter parameter, QueryEngine.QueryContext context);
	}

}
