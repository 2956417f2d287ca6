/*
 * Answers metadata questions for a ConnectionProperties and keeps the answers, so repeat lookups
 * skip the connection. Column, foreign key and primary key results each go into their own TypeMap.
 * The key for each entry is made by CacheKeys.BuildKey from the three name arguments. The default
 * catalog and schema are loaded lazily into two string fields. ClearCaches empties all five, and
 * after that every lookup goes back to the connection.
 */
namespace DataProviders
{
    internal sealed class CachingMetadataSource : ExecutionState
    {
        public CachingMetadataSource(ConnectionProperties b)
        {
            this.connection = b;
        }
        public ColumnInfo[] GetColumns(string b, string c, string e)
        {
            string text = CacheKeys.BuildKey(b, c, e);
            // Columns are stored whatever the connection returns, even an empty result, so a later
            // call with the same three names reads the cache until ClearCaches runs.
            if (!this.columnCache.ContainsKey(text))
            {
                this.columnCache.Put(text, new RowCollection(this.connection.FetchColumns(b, c, e)));
            }
            ColumnInfo[] array = this.columnCache.Get(text).ToArray();
            return array;
        }
        public TableInfo[] GetForeignKeys(string b, string c, string e)
        {
            string text = CacheKeys.BuildKey(b, c, e);
            TableInfo[] array;
            if (!this.foreignKeyCache.ContainsKey(text))
            {
                array = new TableInfo[0];
                // A DatabaseContext is asked through LoadForeignKeys and its result is turned into
                // an array; any other connection is asked through FetchForeignKeys.
                if (this.connection is DatabaseContext)
                {
                    array = ((DatabaseContext)this.connection).LoadForeignKeys(b, c, e).ToArray();
                }
                else
                {
                    array = this.connection.FetchForeignKeys(b, c, e);
                }
                // A null or empty result returns without storing anything, so a table with no
                // foreign keys is queried again on every call. A null result is turned into a new
                // empty array, so callers always get an array back.
                if (array == null)
                {
                    TableInfo[] result = new TableInfo[0];
                    return result;
                }
                if (array.Length == 0)
                {
                    TableInfo[] result = array;
                    return result;
                }
                this.foreignKeyCache.Put(text, new TableInfoCollection(array));
            }
            TableInfo[] cached = this.foreignKeyCache.Get(text).ToArray();
            return cached;
        }
        public TableInfo[] GetPrimaryKeys(string b, string c, string e)
        {
            string text = CacheKeys.BuildKey(b, c, e);
            TableInfo[] array;
            // Follows the same steps as GetForeignKeys: a DatabaseContext connection uses
            // LoadPrimaryKeys, and null or empty results are returned without being cached.
            if (!this.primaryKeyCache.ContainsKey(text))
            {
                array = new TableInfo[0];
                if (this.connection is DatabaseContext)
                {
                    array = ((DatabaseContext)this.connection).LoadPrimaryKeys(b, c, e).ToArray();
                }
                else
                {
                    array = this.connection.FetchPrimaryKeys(b, c, e);
                }
                if (array == null)
                {
                    TableInfo[] result = new TableInfo[0];
                    return result;
                }
                if (array.Length == 0)
                {
                    TableInfo[] result = array;
                    return result;
                }
                this.primaryKeyCache.Put(text, new TableInfoCollection(array));
            }
            TableInfo[] cached = this.primaryKeyCache.Get(text).ToArray();
            return cached;
        }
        public SuperTypeInfo[] GetStatistics(string b, string c, string e)
        {
            // No statistics are looked up; each call returns a new empty array.
            SuperTypeInfo[] result = new SuperTypeInfo[0];
            return result;
        }
        public string GetDefaultCatalog()
        {
            // Null marks the value as not yet loaded, so if the connection itself returns null the
            // fetch is repeated on each call.
            if (this.defaultCatalog == null)
            {
                this.defaultCatalog = this.connection.FetchDefaultCatalog();
            }
            return this.defaultCatalog;
        }
        public string GetDefaultSchema()
        {
            if (this.defaultSchema == null)
            {
                this.defaultSchema = this.connection.FetchDefaultSchema();
            }
            return this.defaultSchema;
        }
        public void ClearCaches()
        {
            this.foreignKeyCache.Clear();
            this.primaryKeyCache.Clear();
            this.columnCache.Clear();
            this.defaultCatalog = null;
            this.defaultSchema = null;
        }
        private readonly ConnectionProperties connection;

        private string defaultCatalog;

        private string defaultSchema;

        private TypeMap<string, RowCollection> columnCache = new TypeMap<string, RowCollection>();

        private TypeMap<string, TableInfoCollection> foreignKeyCache = new TypeMap<string, TableInfoCollection>();

        private TypeMap<string, TableInfoCollection> primaryKeyCache = new TypeMap<string, TableInfoCollection>();
    }
}
