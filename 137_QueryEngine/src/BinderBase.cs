/*
 * Declares a single method that binds a document node to a column over a connection and returns a
 * byte-array value.
 */
namespace QueryEngine {
	internal interface BinderBase {
		QueryEngine.ByteArrayValue BindRecord(QueryEngine.DataConnection connection, QueryEngine.IColumnInfo column, QueryEngine.IDocumentNode node);
	}
}
