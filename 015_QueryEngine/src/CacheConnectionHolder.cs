/*
 * Holds the primary cache connection that CacheConnectionManager creates and QueryCache reads,
 * plus a parameter collection. RemoveParameter deletes entries from that collection by name,
 * ignoring blank names and an unset collection.
 */
namespace QueryEngine
{
    /// <summary>
    /// The main cache connection, used for most queries.
    /// </summary>
    internal class CacheConnectionHolder
    {
        private BaseSchemaProvider conn;

        public void SetConnection(BaseSchemaProvider conn)
        {
            this.conn = conn;
        }

        public BaseSchemaProvider GetConnection()
        {
            return this.conn;
        }

        public void RemoveParameter(string tableName)
        {
            if (StringHelper.Ev(tableName) || criteria == null)
                return;

            criteria.Remove(tableName);
        }

        #region member fields

        private ConnectionParams criteria;
        #endregion

    }
}
