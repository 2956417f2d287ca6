/*
 * Connection pool contract keyed by connection string and pool key: get, acquire with a context,
 * release, and clear one pool or all pools.
 */
namespace QueryEngine {
	internal interface IPoolManager {
		QueryEngine.IResultSource GetConnection(string connectionString, string poolKey);
		QueryEngine.IResultSource AcquireConnection(string connectionString, string poolKey, QueryEngine.ConnectionContext3 context);
		void ReleaseConnection(QueryEngine.IResultSource connection);
		void ClearPool(string poolKey);
		void ClearAllPools();
	}
}
