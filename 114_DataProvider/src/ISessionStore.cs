/*
 * Opens IDataSource connections from a connection string, releases them, and removes expired
 * entries.
 */
namespace DataProvider
{
	internal interface ISessionStore
	{
		IDataSource OpenConnection(string connectionString);
		void ReleaseConnection(IDataSource connection);
		void RemoveExpired();
	}
}
