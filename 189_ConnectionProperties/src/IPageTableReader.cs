namespace ConnectionProperties
{
	/// <summary>
	/// Every Get method is paired with a Set method taking the same key arguments plus the array.
	/// An entry stored by a Set method is addressed by exactly those arguments.
	/// </summary>
	interface IPageTableReader
	{
		CatalogInfo[] GetCatalogs();

		SchemaInfo[] GetSchemas(string catalog);

		TableInfo[] GetTables(string catalog, string schema, string table, string[] types);

		ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure);

		ProcedureInfo[] GetFunctions(string catalog, string schema, string function);

		ColumnInfo[] GetColumns(string catalog, string schema, string table);

		ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);

		ProcedureParameterInfo[] GetFunctionParameters(string catalog, string schema, string function);

		ColumnInfo2[] GetColumnDetails(string catalog, string schema, string table);

		PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);

		/// <summary>
		/// The int mode is part of the foreign key lookup, so SetForeignKeys must be given the same
		/// mode.
		/// </summary>
		ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int mode);

		void SetCatalogs(CatalogInfo[] catalogs);

		void SetSchemas(string catalog, SchemaInfo[] schemas);

		/// <summary>
		/// Table lookups include the type filter array among their key arguments.
		/// </summary>
		void SetTables(string catalog, string schema, string table, string[] types, TableInfo[] tables);

		void SetProcedures(string catalog, string schema, string procedure, ProcedureInfo[] procedures);

		void SetFunctions(string catalog, string schema, string function, ProcedureInfo[] functions);

		void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns);

		void SetProcedureParameters(string catalog, string schema, string procedure, ProcedureParameterInfo[] parameters);

		void SetFunctionParameters(string catalog, string schema, string function, ProcedureParameterInfo[] parameters);

		void SetColumnDetails(string catalog, string schema, string table, ColumnInfo2[] columns);

		void SetPrimaryKeys(string catalog, string schema, string table, PrimaryKeyInfo[] keys);

		void SetForeignKeys(string catalog, string schema, string table, int mode, ForeignKeyInfo[] keys);
    }
}
