/*
 * Metadata source with a current catalog and schema that returns table rows, procedures, procedure
 * parameters and indexes, each addressed by catalog, schema and object name.
 */
namespace QueryEngine {
	internal interface IConnectionSource {
		QueryEngine.IColumnInfo[] GetTableRows(string catalog, string schema, string table);
		QueryEngine.ITableEntry[] GetProcedures(string catalog, string schema, string procedure);
		QueryEngine.ITableEntry[] GetProcedureParameters(string catalog, string schema, string procedure);
		QueryEngine.IProcedureParameter[] GetIndexes(string catalog, string schema, string table);
		string GetCatalog();
		string GetSchema();
	}

}
