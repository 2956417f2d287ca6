namespace QueryEngine {
    /// <summary>
    /// Owned component that looks up a table entry and its columns by catalog, schema and name.
    /// </summary>
    internal interface ITableMetadataSource : QueryEngine.IOwnedComponent {
		QueryEngine.ITableEntry GetTable(string catalog, string schema, string table);
		QueryEngine.IColumnInfo[] GetColumns(string catalog, string schema, string table);
	}
}
