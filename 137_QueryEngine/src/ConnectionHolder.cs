/*
 * Holds the session that CacheConnectionManager creates for the query cache.
 */
namespace QueryEngine {
    internal class ConnectionHolder {
        private DbSession connection;

        private ConnectionContext3 properties;

        public void SetConnection(DbSession connection)
        {
            this.connection = connection;
        }

        public DbSession GetConnection()
        {
            return connection;
        }

        public void RemoveProperty(string name)
        {
            // Does nothing while no property set is attached or while StringUtil.wF holds for the
            // name.
            if (!StringUtil.wF(name) && properties != null) {
                properties.Remove(name);
            }
        }
    }
}
