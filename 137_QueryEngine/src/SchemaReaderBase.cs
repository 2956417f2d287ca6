/*
 * Reads a command's columns as expressions from a connection source.
 */
namespace QueryEngine {
	internal interface SchemaReaderBase {
		QueryEngine.NodeList<QueryEngine.Expression> ReadColumns(QueryEngine.IConnectionSource source, QueryEngine.QueryCommandBase command);
	}

}
