/*
 * Pairs each getter with a setter or updater that takes the same key arguments plus the value to
 * store. Records are set with SetRecords and fields by name with SetFields. The catalog, schema
 * and table keyed arrays each have an Update method. GetTables and GetIndexes both return Table[],
 * and GetRelations and GetRoles both return ParameterInfo[], so the array type alone does not say
 * which lookup produced it.
 */
namespace Ado.Email {
    internal interface IDataStore {
        Row[] GetRecords();
        Column[] GetFields(string name);
        /// <summary>
        /// Also takes a column-name array, and UpdateLinks takes the same four arguments before the
        /// links it stores.
        /// </summary>
        TableMetadata[] GetLinks(string catalog, string schema, string table, string[] columns);
        Table[] GetTables(string catalog, string schema, string table);
        Table[] GetIndexes(string catalog, string schema, string table);
        ColumnInfo[] GetEntries(string catalog, string schema, string table);
        ParameterInfo[] GetRelations(string catalog, string schema, string table);
        ParameterInfo[] GetRoles(string catalog, string schema, string table);
        IndexInfo[] GetRules(string catalog, string schema, string table);
        Trigger[] GetPolicies(string catalog, string schema, string table);
        /// <summary>
        /// The count argument matches the one UpdateSamples takes before its samples array.
        /// </summary>
        Sample[] GetSamples(string catalog, string schema, string table, int count);
        void SetRecords(Row[] rows);
        void SetFields(string name, Column[] columns);
        void UpdateLinks(string catalog, string schema, string table, string[] columns, TableMetadata[] links);
        void UpdateTables(string catalog, string schema, string table, Table[] tables);
        void UpdateIndexes(string catalog, string schema, string table, Table[] indexes);
        void UpdateEntries(string catalog, string schema, string table, ColumnInfo[] entries);
        void UpdateRelations(string catalog, string schema, string table, ParameterInfo[] relations);
        void UpdateRoles(string catalog, string schema, string table, ParameterInfo[] roles);
        void UpdateRules(string catalog, string schema, string table, IndexInfo[] rules);
        void UpdatePolicies(string catalog, string schema, string table, Trigger[] policies);
        void UpdateSamples(string catalog, string schema, string table, int count, Sample[] samples);
    }
}
