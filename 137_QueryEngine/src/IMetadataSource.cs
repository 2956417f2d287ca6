/*
 * Metadata store in which each getter has a Save partner that takes the same address arguments
 * plus an array of the same element type the getter returns, so a result can be fetched and stored
 * under one catalog, schema, table and extra key.
 */
namespace QueryEngine {
	internal interface IMetadataSource {
		QueryEngine.DataTypeEntry[] GetCatalogs();

		QueryEngine.IIndexInfo[] GetSchemas(string catalog);

		/// <summary>
		/// Here and in SaveIndexes the types array is part of the address, next to catalog, schema
		/// and table.
		/// </summary>
		QueryEngine.ITableEntry[] GetIndexList(string catalog, string schema, string table, string[] types);

		QueryEngine.IProcedureInfo[] GetKeyList(string catalog, string schema, string table);

		QueryEngine.IColumnInfo[] GetProcedureList(string catalog, string schema, string table);

		QueryEngine.IProcedureParameter[] GetConstraintList(string catalog, string schema, string table);

		QueryEngine.IIndexEntry[] GetViewList(string catalog, string schema, string table);

		QueryEngine.ColumnRef[] GetSequenceList(string catalog, string schema, string table);

        /// <summary>
        /// kind joins catalog, schema and table as part of the address in this getter and in
        /// SaveSequenceValues.
        /// </summary>
        QueryEngine.IForeignKeyInfo[] GetSequenceValueList(string catalog, string schema, string table, int kind);

		void SaveCatalogs(QueryEngine.DataTypeEntry[] catalogs);

		/// <summary>
		/// Takes only a catalog and an IIndexInfo array, the same shape that GetSchemas(catalog)
		/// returns.
		/// </summary>
		void SaveColumns(string catalog, QueryEngine.IIndexInfo[] schemas);

		void SaveIndexes(string catalog, string schema, string table, string[] types, QueryEngine.ITableEntry[] tables);

		void SaveKeys(string catalog, string schema, string table, QueryEngine.IProcedureInfo[] procedures);

		void SaveProcedures(string catalog, string schema, string table, QueryEngine.IColumnInfo[] columns);

		void SaveConstraints(string catalog, string schema, string table, QueryEngine.IProcedureParameter[] parameters);

		void SaveViews(string catalog, string schema, string table, QueryEngine.IIndexEntry[] indexes);

		void SaveSequences(string catalog, string schema, string table, QueryEngine.ColumnRef[] keys);
		void SaveSequenceValues(string catalog, string schema, string table, int kind, QueryEngine.IForeignKeyInfo[] foreignKeys);
	}

}
