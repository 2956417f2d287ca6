/*
 * Answers each schema lookup by calling the ConnectionContext directly, with no caching. Every
 * method is virtual, so a subclass can intercept individual lookups.
 */
namespace DataProvider
{
    internal class SchemaReader3 : ILookupProvider
    {
		private readonly ConnectionContext connection;

		public SchemaReader3(ConnectionContext connection) {
			this.connection = connection;
		}

		public virtual ConnectionSettings5[] GetPrimaryRows(string catalog, string schema, string tableName)
		{
			return connection.GetIndexes(catalog, schema, tableName);
		}

		public virtual ColumnInfo2[] GetQuaternaryRows(string catalog, string schema, string tableName)
		{
			ProcedureOptions options = new ProcedureOptions();
			options.t = false;
			options.r = true;
			options.w = true;
			options.y = true;
			options.C = false;
			return connection.GetProcedureParameters(catalog, schema, tableName, options);
		}

		public virtual ColumnKey[] GetSecondaryRows(string catalog, string schema, string tableName) {
			return connection.QueryCore(catalog, schema, tableName, false).Y();
		}

		public virtual ColumnKey[] GetTertiaryRows(string catalog, string schema, string tableName) {
			return connection.QueryOnceCore(catalog, schema, tableName, false).Y();
		}

		/// <summary>
		/// Returns the connection's server name.
		/// </summary>
		public virtual string GetPrimaryKey() {
			return connection.GetServerName();
		}

		/// <summary>
		/// Returns the connection's database name.
		/// </summary>
		public virtual string GetAlternateKey() {
			return connection.GetDatabaseName();
		}
    }
}
