/*
 * Accepts or rejects a column, given a mapper and a connection.
 */
namespace QueryRewriting {
	internal interface IRowFilter
	{
		bool Accept(ColumnDescriptor column, ResultMapper mapper, DataConnection connection);
	}
}
