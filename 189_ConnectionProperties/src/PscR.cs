/*
 * Reads the columns of one table through the connection stored in a document accessor and writes
 * index details for each key column back into that accessor. The file also declares a holder for a
 * static lock object.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Data.Odbc;

namespace ConnectionProperties {
    internal class IndexSchemaLoader : ISchemaLoader {
        private IDocumentAccessor accessor;
        private DataConnection connection;
        
        public string GetDisplayName() {
            string name = null;
            return name;
        }

        /// <summary>
        /// Catalog, schema and table names come from the accessor's keys, and the connection comes
        /// from its "connection" object.
        /// </summary>
        public void LoadIndexes(IDocumentAccessor a) {
            accessor = a;
            connection = (DataConnection)a.GetObject("connection");
            string catalogName = accessor.GetKeyName("catalogName");
            string schemaName = accessor.GetKeyName("schemaName");
            string tableName = accessor.GetKeyName("tableName");
            try {
                QueryOptions options = new QueryOptions();
                ColumnInfo[] columns = connection.GetTableColumns(catalogName, schemaName, tableName, options);
                foreach (ColumnInfo column in columns) {
                    // Each key column is reported as its own unique index. ClearNodes runs after
                    // each column's pairs are set, and non-key columns add nothing.
                    if (column.IsKey()) {
                        a.SetPair("IndexName", ConfigReader.GetIndexName(column));
                        a.SetPair("ColumnName", column.GetColumnName());
                        a.SetPair("BaseCatalogName", column.GetCatalogName());
                        a.SetPair("BaseSchemaName", column.GetSchemaName());
                        a.SetPair("TableName", column.GetTableName());
                        a.SetPair("IsKey", "true");
                        a.SetPair("IsUnique", "true");
                        a.SetPair("IndexType", "3");
                        a.ClearNodes();
                    }
                }
            } catch (System.Exception ex) {
                // Any failure, including one while reading the connection or the columns, is
                // wrapped in a ProviderException tagged "Core" that carries the original message.
                throw new ProviderException("Core", StringUtil2.GetMessage(ex), ex);
            }
        }
    }

    internal class SyncLockHolder {
        private static object syncRoot = new object();

        public SyncLockHolder() {
        }
    }
}
