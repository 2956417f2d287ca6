/*
 * Pairs a getter with a setter for each kind of database metadata: catalogs, schemas, tables,
 * procedures, columns, procedure parameters and indexes. Each setter takes the same leading key
 * arguments as its matching getter, followed by the array to store.
 */
namespace DataProviderSettings {
    internal interface IBatchStore {
        CatalogInfo[] GetCatalogs();
        SchemaInfo2[] GetSchemas(string catalog);
        /// <summary>
        /// The table lookup is keyed by a table type as well as catalog, schema and name, unlike
        /// the column, procedure and index lookups, so SetTables also takes that fourth string.
        /// </summary>
        TableInfo[] GetTables(string catalog, string schema, string table, string tableType);
        ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure);
        ColumnInfo[] GetColumns(string catalog, string schema, string table);
        ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
        IndexInfo[] GetIndexes(string catalog, string schema, string table);
        void SetCatalogs(CatalogInfo[] catalogs);
        void SetSchemas(string catalog, SchemaInfo2[] schemas);
        void SetTables(string catalog, string schema, string table, string tableType, TableInfo[] tables);
        void SetProcedures(string catalog, string schema, string procedure, ProcedureInfo[] procedures);
        void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns);
        void SetProcedureParameters(string catalog, string schema, string procedure, ProcedureParameterInfo[] parameters);
        void SetIndexes(string catalog, string schema, string table, IndexInfo[] indexes);
    }
}
