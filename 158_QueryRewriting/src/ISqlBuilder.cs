/*
 * Builds SQL text from a connection, a query and an operation type.
 */
namespace QueryRewriting {
	internal interface ISqlBuilder
	{
		string Build(DataConnection connection, QueryDefinition query, OperationType operation);
	}
}
