/*
 * Serves column and table metadata from a schema cache and falls back to the next provider in the
 * chain. For a table name that vO does not accept, catalog and schema pass through tQ with the
 * server and database names, and those values also go to Next on a miss. With no Next, an empty
 * array is returned.
 */
namespace DataProvider {
	internal class CachedMetadataProvider2 : DelegatingConnection {
		private IDatabaseEx database;
		private IFormatProvider2 schemaCache;
		private bool filterTables;
		public CachedMetadataProvider2(IDatabaseEx database, IStatementBuilder next, IFormatProvider2 cache) : base(database, next) {
			this.database = database;
			schemaCache = cache;
			// Read once at construction; when false, GetTables asks Next for every table rather
			// than for the named one.
			filterTables = OperationRegistry.FormatOptions.GetBoolOr(ConnectionOption.FilterTablesByName, false);
		}
		public override ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column) {
			if (!StringUtil.vO(table)) {
				catalog = StringUtil.tQ(catalog, database.GetServerName());
				schema = StringUtil.tQ(schema, database.GetDatabaseName());
				ConnectionSettings5[] cached = schemaCache.A(catalog, schema, table);
				if (cached != null) {
					return cached;
				}
			}
			ConnectionSettings5[] result;
			if (Next != null) {
				result = Next.GetColumns(catalog, schema, table, column);
			} else {
				result = new ConnectionSettings5[0];
			}
			return result;
		}
		public override ColumnKey[] GetTables(string catalog, string schema, string table, string[] tableTypes) {
			if (!StringUtil.vO(table)) {
				catalog = StringUtil.tQ(catalog, database.GetServerName());
				schema = StringUtil.tQ(schema, database.GetDatabaseName());
				ColumnKey cached = schemaCache.U(catalog, schema, table);
				if (cached != null) {
					// A cached table counts only if no type filter is given or tm accepts its
					// GetColumn value; otherwise the lookup falls through to Next.
					if (tableTypes == null || StringUtil.tm(tableTypes, cached.GetColumn())) {
						ColumnKey[] found = new ColumnKey[1] { cached };
						return found;
					}
				}
			}
			ColumnKey[] result;
			if (Next != null) {
				result = Next.GetTables(catalog, schema, filterTables ? table : null, tableTypes);
			} else {
				result = new ColumnKey[0];
			}
			return result;
		}
	}
}
