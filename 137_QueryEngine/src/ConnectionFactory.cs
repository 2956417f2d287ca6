/*
 * Builds a pooled connection from a connection string.
 */
namespace QueryEngine {
	internal interface ConnectionFactory {
		QueryEngine.PooledConnection Create(string connectionString);
	}
}
