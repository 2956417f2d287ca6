/*
 * Holds provider settings in plain fields with matching get and set methods: an enabled flag,
 * database, schema and table names, and a column-name array that is stored and returned as the
 * same reference.
 */
namespace QueryEngine {
	internal class ProviderOptions {
		/// <summary>
		/// enabled starts false, and every name field and the column array start null until they
		/// are set.
		/// </summary>
		private bool enabled = false;
		private string databaseName, schemaName, tableName;
		private string[] columnNames;
		public bool GetEnabled() {
			return enabled;
		}
		public string GetDatabaseName() {
			return databaseName;
		}
		public string GetSchemaName() {
			return schemaName;
		}
		public string GetTableName() {
			return tableName;
		}
		public string[] GetColumnNames() {
			return columnNames;
		}


		public void SetEnabled(bool  value) {
			enabled = value;
		}
		public void SetDatabaseName(string  value) {
			databaseName = value;
		}
		public void SetSchemaName(string  value) {
			schemaName = value;
		}
		public void SetTableName(string  value) {
			tableName = value;
		}
		public void SetColumnNames(string[]  value) {
			columnNames = value;
		}
	}
}
