/*
 * Splits one request into an array of requests for a connection.
 */
namespace QueryEngine {
	internal interface IRequestSplitter {
		QueryEngine.DbRequest[] Split(QueryEngine.DataConnection connection, QueryEngine.DbRequest request);
	}

}
