/*
 * Holds a table's or view's name, description, schema name, catalog name and an ElementMap of
 * extra attributes. Only the schema and catalog names have setters, which the schema sources use
 * to fill blanks from the connection before emitting.
 */
namespace ProviderMetadata {
	internal class TableInfo {
		private string tableName;
		private string description;
		private string schemaName;
		private string catalogName;
		private ElementMap columns;
		public string GetTableName() {
			return this.tableName;
		}

		public string GetDescription() {
			return description;
		}
		public string GetSchemaName() {
			return this.schemaName;
		}

		public void SetSchemaName(string baseSchemaName) {
			this.schemaName = baseSchemaName;
		}

		public string GetCatalogName() {
			return catalogName;
		}

		public void SetCatalogName(string baseCatalogName) {
			catalogName = baseCatalogName;
		}

		public ElementMap GetColumns() {
			return columns;
		}
	}
}
