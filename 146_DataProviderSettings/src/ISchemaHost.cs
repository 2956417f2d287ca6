/*
 * Holds the table layout for a query: tables per level, join, filter and projection nodes, tree
 * nodes by alias, and per-table bindings, statements and binders. Configure sets distinct and
 * ordered flags, tables, column groups, selected columns and a limit in one call, while SetLimit,
 * SetOffset, SetRange and SetAlias each set a single part. Initialize takes the session state and
 * plan, and a resolved flag is set and read through SetResolved and IsResolved.
 */
namespace DataProviderSettings {
    internal interface ISchemaHost {
        bool IsResolved();
        RowList<ClientInfo> GetTables(int level);
        RowList<IParentNode> GetJoinNodes();
        RowList<IParentNode> GetFilterNodes();
        RowList<IParentNode> GetProjectionNodes();
        int GetNodeCount();
        ISessionState GetState();
        RowList<ITreeNode> GetTreeNodes(string alias);
        void SetRange(int start, int end);
        TableBinding GetBinding(ClientInfo dt, int index);
        ParsedStatement[] BuildStatements(bool prepare, ClientInfo dt, ISession session);
        ColumnBinder GetBinder(ClientInfo dt);
        void SetTables(int level, RowList<ClientInfo> tables);
        void SetResolved(bool resolved);
        void Initialize(ISessionState state, PlanContext plan);
        /// <summary>
        /// The replace flag chooses between replacing and keeping existing links.
        /// </summary>
        void SetLinks(SortedColumnGroups<string, ILinkIndex> links, bool replace);
        void Configure(bool distinct, bool ordered, RowList<ClientInfo> tables, ColumnMap<string, RowList<ColumnInfo>> columns, ColumnInfo[] selected, int limit);
        void SetLimit(int limit);
        int GetLimit();
        void SetOffset(int offset);
        int GetOffset();
        bool HasTable(ClientInfo dt);
        PlanContext GetPlan();
        void SetAlias(ClientInfo dt, string alias);
        bool IsPushedDown(ClientInfo dt);
        void SetColumns(ColumnList<CommandNode> columns);
    }
}
