/*
 * Catalog metadata with matching getter and setter pairs for catalogs, schemas, tables, primary
 * keys, columns, foreign keys and indexes. Each setter repeats its getter's arguments and adds the
 * values. For example, SetColumns(catalog, schema, table, columns) pairs with GetColumns(catalog,
 * schema, table).
 */
namespace QuickBooksAdapter {
    interface IRecordReader {
        FzS[] GetCatalogs();
        EUp[] GetSchemas(string catalog);
        /// <summary>
        /// Unlike GetTables in ColumnFormatContext, this lookup also takes a string array of table
        /// types, and SetTables repeats that array.
        /// </summary>
        EUy[] GetTables(string catalog, string schema, string table, string[] types);
        EUR[] GetPrimaryKeys(string catalog, string schema, string table);
        ColumnInfo[] GetColumns(string catalog, string schema, string table);
        EUX[] GetForeignKeys(string catalog, string schema, string table);
        Fzd[] GetIndexes(string catalog, string schema, string table);
        void SetCatalogs(FzS[] catalogs);
        void SetSchemas(string catalog, EUp[] schemas);
        void SetTables(string catalog, string schema, string table, string[] types, EUy[] tables);
        void SetPrimaryKeys(string catalog, string schema, string table, EUR[] keys);
        void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns);
        void SetForeignKeys(string catalog, string schema, string table, EUX[] keys);
        void SetIndexes(string catalog, string schema, string table, Fzd[] indexes);
    }
}
