/*
 * Holds the parts of a query being planned: formula trees per level, statements, subqueries,
 * unions, scope, named sources, aliases, bindings, columns, offset and limit. It binds trees,
 * creates parsers, gathers parameters and rewrites statement sources against a tree.
 */
namespace AccessDataProvider {
    internal interface IObjectStore {
        bool IsEmpty();

        ResultList<IFormulaTree> GetTrees(int level);

        ResultList<IStatementNode> GetStatements();
        ResultList<IStatementNode> GetSubqueries();
        ResultList<IStatementNode> GetUnions();
        int GetCount();
        QueryScope GetScope();

        ResultList<IObjectNode> FindNodes(string name);

        /// <summary>
        /// SetRange takes a start and an end, while paging has its own SetOffset and SetLimit
        /// pairs.
        /// </summary>
        void SetRange(int start, int end);
        TreeBinding Bind(IFormulaTree tree, int level);

        /// <summary>
        /// CreateParsers returns an array of parsers built with a strict flag from one tree and a
        /// build context.
        /// </summary>
        SqlParser[] CreateParsers(bool strict, IFormulaTree tree, BuildContext context);

        IParameterList2 GetParameters(IFormulaTree tree);
        IStatementSource Rewrite(IStatementSource source, IFormulaTree tree, string[] names);
        void SetTrees(int level, ResultList<IFormulaTree> trees);
        void SetOptimized(bool optimized);

        /// <summary>
        /// SetSources takes an ordered name-to-source map and a replace flag for how the new
        /// sources meet existing ones.
        /// </summary>
        void SetSources(OrderedMap<string, NamedSource> sources, bool replace);

        /// <summary>
        /// Configure sets the distinct and grouped flags, trees, columns grouped by table name, a
        /// column array and a level in one call.
        /// </summary>
        void Configure(
            bool distinct, bool grouped, ResultList<IFormulaTree> trees, CodeMap<string, ResultList<ColumnInfo>> columnsByTable, ColumnInfo[] columns,
            int level
        );

        void SetOffset(int offset);
        int GetOffset();
        void SetLimit(int limit);
        int GetLimit();
        /// <summary>
        /// Add, Contains, Remove and SetAlias work on one tree at a time; Remove reports its
        /// outcome as a bool.
        /// </summary>
        void Add(IFormulaTree tree);
        bool Contains(IFormulaTree tree);
        /// <summary>
        /// SetBinding and GetBinding store an AtomBinding keyed by statement source.
        /// </summary>
        void SetBinding(IStatementSource source, AtomBinding binding);
        AtomBinding GetBinding(IStatementSource source);
        void SetAlias(IFormulaTree tree, string alias);
        bool Remove(IFormulaTree tree);
        void SetColumns(IColumnList<IValueRow> columns);
        void Clear();
    }
}
