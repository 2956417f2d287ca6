/*
 * Makes an IOperation from the same three arguments that IOperation.CreateTable takes.
 */
namespace QueryEngine {
	internal interface IOperationFactory {
		QueryEngine.IOperation CreateOperation(QueryEngine.DataConnection connection, QueryEngine.CommandParameter parameter, QueryEngine.QueryContext context);
	}

}
