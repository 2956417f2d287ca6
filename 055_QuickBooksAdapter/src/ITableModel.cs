/*
 * Query model over tables and nodes. It keeps tables grouped by an integer kind, node, input and
 * output lists, and field lookup by name. It also has row and column counts with a settable
 * maximum row count, a range, aliases, join flags, a definition and schema, and request creation.
 */
namespace QuickBooksAdapter {
    interface ITableModel {
        bool IsReadOnly();
        JsonFragmentList<TableMeta> GetTables(int kind);
        JsonFragmentList<INodeBase> GetNodes();
        JsonFragmentList<INodeBase> GetInputs();
        JsonFragmentList<INodeBase> GetOutputs();
        int RowCount();
        Eid GetDefinition();
        JsonFragmentList<IFieldItem> FindFields(string name);
        void SetRange(int first, int last);
        Etp GetTableInfo(TableMeta table, int mode);
        /// <summary>
        /// CreateRequests returns QuerySource values, the same type that IRequestQueue.Enqueue and
        /// IDocumentBuilder.OpenSession accept.
        /// </summary>
        QuerySource[] CreateRequests(bool all, TableMeta table, KOn options);
        EUE GetEntity(TableMeta table);
        void SetTables(int kind, JsonFragmentList<TableMeta> tables);
        void SetJoined(bool joined);
        void Define(Eid definition, Ejl schema);
        void SetAliases(Ejy<string,EiO> aliases, bool replace);
        /// <summary>
        /// Build takes distinct and grouped flags, the table list, column lists keyed by a string,
        /// a flat column array and a mode.
        /// </summary>
        void Build(bool distinct, bool grouped, JsonFragmentList<TableMeta> tables, KeyValueMap<string,JsonFragmentList<ColumnInfo>> columnsByTable, ColumnInfo[] columns, int mode);
        void SetMaxRows(int maxRows);
        int GetMaxRows();
        void SetColumnCount(int count);
        int ColumnCount();
        bool HasColumn(TableMeta table);
        Ejl GetSchema();
        void SetAlias(TableMeta table, string alias);
        bool IsJoined(TableMeta table);
        void LoadFrom(ColumnList<ColumnDef> columns);
    }
}
