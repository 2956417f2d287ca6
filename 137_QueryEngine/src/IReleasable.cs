/*
 * Single method that releases a connection.
 */
namespace QueryEngine {
	internal interface IReleasable {
		void ReleaseConnection();
	}
}
