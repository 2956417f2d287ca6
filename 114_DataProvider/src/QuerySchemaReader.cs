using System;

namespace DataProvider
{
    sealed class QuerySchemaReader : SchemaReader
    {
        private readonly IDataSource dataSource;

        protected internal QuerySchemaReader(IDataSource dataSource, MongoConnection2 connection, string databaseName) : base(connection, databaseName)
        {
            this.dataSource = dataSource;
        }

        protected internal override ColumnInfo[] ReadRows(string schema, string table)
        {
            try {
                ColumnInfo[] columns = dataSource.GetColumns(DatabaseName, schema, table);
                return columns;
            } catch (Exception ex) {
                Context.Log(NameUtil.Ag(ex), 0);
            }
            return new ColumnInfo[0];
        }

        protected internal override ColumnInfo[] ReadRowsWithFilter(string schema, object query)
        {
            // The query object must be a CacheScope; its columns and table drive the lookup.
            CacheScope scope = (CacheScope)query;
            Collection<ColumnDefinition> columns = scope.it();
            TableRef table = scope.ic();
            ScriptText definition = null;
            try {
                definition = BulkInserter.s(dataSource, DatabaseName, schema, table.A());
            } catch (Exception ex) {
                Context.Log(NameUtil.Ag(ex), 0);
            }
            // Without a definition, including when the lookup threw, the whole read is delegated
            // to ChildNodeProvider.
            if (null == definition) {
                ChildNodeProvider provider = new ChildNodeProvider(Context, DatabaseName);
                return provider.ReadRowsWithFilter(schema, query);
            } else {
                ColumnInfo[] result = new ColumnInfo[columns.B()];
                for (int index = 0; index < columns.B(); index++) {
                    ColumnDefinition column = columns.X(index);
                    ColumnInfo known = null;
                    try {
                        known = definition.Y(column.A());
                    } catch (Exception) {
                    }
                    // Each column gets a fresh scorer with one counted bucket, so its best type is
                    // the stored one; a stored "long" counts bucket 18. A column missing from the
                    // definition, or whose lookup threw, counts bucket 2, which GetBsonTypeName
                    // names "string".
                    ServerScorer scorer = new ServerScorer(column.A(), false);
                    if (known != null) {
                        int typeCode = GetBsonTypeCode(known.N());
                        scorer.Buckets[typeCode]++;
                    } else {
                        scorer.Buckets[2]++;
                    }
                    result[index] = ColumnFactory.CreateColumnFromValue(index, DatabaseName, schema, column, table, scorer);
                }
                return result;
            }
        }
    }
}
