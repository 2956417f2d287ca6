/*
 * Carries the state of one SQL statement inside a chain of parent contexts. Database, schema,
 * level, naming and parameter access are delegated to the parent, while sub-queries, bindings,
 * limits, options and merge-join plans are kept locally. When no command parameters are given,
 * construction resolves them from the outermost session channel, and it inherits the nearest
 * ancestor's scope-value table. PrepareMergeJoin walks the statement's tables recursively,
 * collecting indexed columns from joins and counting repeated tables. It stores per-table plans
 * that GetIndexPlan and ReplaceIndexPlan later read and upgrade.
 */
namespace QueryRewriting {
    using System;
    using System.Collections.Generic;

    internal sealed class StatementContext : ISessionChannel, ISqlContext, IPlanState, IQueryScope {
        private ISqlContext parent;

        private IOptions selectSpec;

        private CommandParameters parameters;

        /// <summary>
        /// May be the very table owned by an ancestor, so limits set here can be visible to that
        /// ancestor and its other descendants.
        /// </summary>
        private LookupTable<object, LookupTable<string, object>> scopeValues;

        private DataStatementConfig options;

        /// <summary>
        /// Created lazily by PrepareMergeJoin and keyed by lowercase table name; null when no
        /// repeated table was found.
        /// </summary>
        private LookupTable<string, ICommandParameters> indexPlans;

        private ValueList<MappingSpec> mergeCandidates;

        /// <summary>
        /// Maps each lowercase join identifier to the indexed columns gathered for it; set only
        /// when PrepareMergeJoin completes.
        /// </summary>
        private LookupTable<string, ValueList<NamedReference>> namedRows;

        private PlannerOptions plannerOptions;

        /// <summary>
        /// Returns the first non-null table found walking up through ISessionChannel parents, or
        /// null when the chain leaves session channels without finding one.
        /// </summary>
        private static LookupTable<object, LookupTable<string, object>> FindScopeValues(ISqlContext context) {
            while (context is ISessionChannel) {
                LookupTable<object, LookupTable<string, object>> values = ((ISessionChannel)context).GetScopeValues();
                if (values != null) {
                    return values;
                }
                context = ((ISessionChannel)context).GetParentContext();
            }
            return null;
        }

        public StatementContext(ISqlContext parent, IOptions selectSpec, CommandParameters parameters, SubQueryHolder subQueries, PlannerOptions plannerOptions) {
            this.parent = parent;
            this.selectSpec = selectSpec;
            this.subQueries = subQueries;
            // An explicit parameter set is used as it is; otherwise parameters are derived from
            // the parent chain and the select's expressions.
            this.parameters = (parameters == null) ? StatementContext.ResolveParameters(parent, selectSpec) : parameters;
            this.scopeValues = StatementContext.FindScopeValues(parent);
            // Kept for the index plans that PrepareMergeJoin and ReplaceIndexPlan build.
            this.plannerOptions = plannerOptions;
        }

        private static void CollectIndexedColumns(ISessionChannel channel, SourceItem source, SourceItem joined, LookupTable<string, ValueList<NamedReference>> rows, IConnectionFactory factory) {
            // Only joins whose identifier reports z().q as true are examined.
            if (joined.GetIdentifier() == null || joined.GetIdentifier().z() == null || !joined.GetIdentifier().z().q) {
                return;
            }
            TableRef relation = source.GetRelation();
            LookupTable<object, object> metadata = null;
            // The source is compiled and evaluated to obtain metadata; any failure just skips
            // collection for this join.
            try {
                ISqlContext statement = factory.CreateExecutableStatement(channel, new QueryDefinition(source), null, null);
                EvaluationContext evaluation = factory.EvaluateQuery(statement);
                metadata = evaluation.nl();
            } catch (Exception) {
                return;
            }
            // Columns are added only when the relation maps to an IndexDescriptor and the joined
            // item defines at least one column.
            if (metadata != null && metadata.ContainsKey(relation)) {
                object entry = metadata.t(relation);
                if (entry is IndexDescriptor) {
                    ColumnCollection<NamedReference> columns = joined.GetDefinitionColumns();
                    if (columns.j() > 0) {
                        string key = joined.GetIdentifier().M().ToLower();
                        ValueList<NamedReference> list;
                        // Repeated joins under the same lowercase name append to one shared list,
                        // so duplicate columns can accumulate.
                        if (rows.ContainsKey(key)) {
                            list = rows.t(key);
                        } else {
                            list = new ValueList<NamedReference>();
                            rows.j(key, list);
                        }
                        foreach (NamedReference column in columns) {
                            list.Add(column);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Preorder walk: each table is added before its nested parts, so for a non-null start,
        /// tables[0] is the table the walk began from.
        /// </summary>
        private static void CollectTables(ISessionChannel channel, ValueList<MappingSpec> tables, MappingSpec table, LookupTable<string, string> aliases, LookupTable<string, ValueList<NamedReference>> rows, IConnectionFactory factory) {
            if (table == null) {
                return;
            }
            tables.Add(table);
            if (table.wc()) {
                CollectTables(channel, tables, table.k().GetIdentifier(), aliases, rows, factory);
                SourceItem source = table.k();
                TableRef relation = source.GetRelation();
                // A join adds its joined table and that table's indexed columns; any other
                // relation is searched for tables inside its condition tree.
                if (relation is JoinSource) {
                    SourceItem joined = ((JoinSource)relation).q();
                    CollectTables(channel, tables, joined.GetIdentifier(), aliases, rows, factory);
                    CollectIndexedColumns(channel, source, joined, rows, factory);
                } else {
                    CollectConditionTables(channel, tables, table.k().GetRelation(), aliases, rows, factory);
                }
            }
            // The ww and wp parts are walked whether or not the table had a nested source.
            if (table.ww()) {
                CollectTables(channel, tables, table.o(), aliases, rows, factory);
            }
            if (table.wp()) {
                CollectTables(channel, tables, table.q().E(), aliases, rows, factory);
            }
        }

        /// <summary>
        /// Non-TableRef nodes end the walk; comparison and logical nodes are searched on both
        /// sides, and NOT nodes on their operand.
        /// </summary>
        private static void CollectConditionTables(ISessionChannel channel, ValueList<MappingSpec> tables, SchemaNode node, LookupTable<string, string> aliases, LookupTable<string, ValueList<NamedReference>> rows, IConnectionFactory factory) {
            if (!(node is TableRef)) {
                return;
            }
            if (node is JoinSource) {
                CollectTables(channel, tables, ((JoinSource)node).q().GetIdentifier(), aliases, rows, factory);
            } else if (node is ComparisonExpression) {
                CollectConditionTables(channel, tables, ((ComparisonExpression)node).D(), aliases, rows, factory);
                CollectConditionTables(channel, tables, ((ComparisonExpression)node).L(), aliases, rows, factory);
            } else if (node is NotNode) {
                CollectConditionTables(channel, tables, ((NotNode)node).A(), aliases, rows, factory);
            } else if (node is LogicalExpression) {
                CollectConditionTables(channel, tables, ((LogicalExpression)node).o(), aliases, rows, factory);
                CollectConditionTables(channel, tables, ((LogicalExpression)node).s(), aliases, rows, factory);
            }
        }

        private static CommandParameters ResolveParameters(ISqlContext context, IOptions selectSpec) {
            // Climbs to the highest ISessionChannel whose parent is not itself a session channel.
            while (context is ISessionChannel && ((ISessionChannel)context).GetParentContext() is ISessionChannel) {
                context = ((ISessionChannel)context).GetParentContext();
            }
            CommandParameters available = context.GetTableRefs();
            DbObject statement = selectSpec.k().j();
            // With no expressions on the statement, every parameter from that context is passed
            // through unchanged.
            if (statement.GetExpressions() == null || statement.GetExpressions().j() == 0) {
                return available;
            }
            CommandParameters resolved = new CommandParameters();
            foreach (RowMatch expression in statement.GetExpressions()) {
                object value = expression.F();
                int type = expression.P();
                // Expressions without a value borrow value and type from the first parameter with
                // the same name, ignoring one leading @ on either side: for example, expression
                // @id takes the value of a parameter named id. The match is case-sensitive;
                // without a match, the value stays null and the expression keeps its own type.
                if (value == null) {
                    foreach (DbParameter2 parameter in available) {
                        string parameterName = parameter.N();
                        if (parameterName.StartsWith("@")) {
                            parameterName = parameterName.Substring(1);
                        }
                        string expressionName = expression.q();
                        if (expressionName.StartsWith("@")) {
                            expressionName = expressionName.Substring(1);
                        }
                        if (parameterName.Equals(expressionName)) {
                            value = parameter.L();
                            type = parameter.B();
                            break;
                        }
                    }
                }
                // The expression's original name is kept, including any @.
                DbParameter2 item = new DbParameter2(expression.q(), type, value);
                resolved.Add(item);
            }
            return resolved;
        }

        /// <summary>
        /// Sets up merge-join plans only for read-only selects with at most one entry in wT(). The
        /// config value "disable_merge_join" equal to "yes" in any case turns this off.
        /// </summary>
        public void PrepareMergeJoin(DbObject node, IConnectionFactory factory) {
            if (!(node is SelectStatement2)) {
                return;
            }
            SelectStatement2 select = (SelectStatement2)node;
            // The disable setting is read only after this check passes.
            if (select.IsReadOnly() && select.wT().j() <= 1) {
                {
                    object setting = this.GetConfig().GetObject("disable_merge_join");
                    if ((setting is string) && ((string)setting).Equals("yes", StringComparison.OrdinalIgnoreCase)) {
                        return;
                    }
                }
                // rows fills with indexed join columns while tables fills in walk order.
                ValueList<MappingSpec> tables = new ValueList<MappingSpec>();
                LookupTable<string, ValueList<NamedReference>> rows = new LookupTable<string, ValueList<NamedReference>>();
                CollectTables(this, tables, select.GetIdentifier(), null, rows, factory);
                HashSet<string> names = new HashSet<string>();
                foreach (MappingSpec table in tables) {
                    // A qualifying table whose name satisfies IdentifierUtils.j ends preparation
                    // with nothing stored.
                    if (table.z() != null && table.z().q) {
                        string tableName = table.M();
                        if (IdentifierUtils.j(tableName)) {
                            return;
                        }
                        names.Add(tableName.ToLower());
                    }
                }
                LookupTable<string, int> counts = new LookupTable<string, int>();
                foreach (string key in names) {
                    // For every name, the first collected table must be a plain table (neither wc
                    // nor ww) with that name, or preparation stops with nothing stored; after
                    // index 0, non-matching tables are just skipped.
                    for (int index = 0; index < tables.lK(); index++) {
                        MappingSpec candidate = tables.RX(index);
                        if (!candidate.wc() && !candidate.ww() && key.Equals((candidate.M() != null) ? candidate.M().ToLower() : null)) {
                            int count = counts.ContainsKey(key) ? (counts.t(key) + 1) : 1;
                            counts.j(key, count);
                        } else {
                            if (index == 0) {
                                return;
                            }
                        }
                    }
                }
                // Only names counted more than once get a plan, built from the count and the
                // planner options: for example, a name seen on three plain tables gets a plan
                // built from 3, while one seen once gets none.
                foreach (string key in counts.Jg()) {
                    if (counts.t(key) <= 1) {
                        continue;
                    }
                    if (this.indexPlans == null) {
                        this.indexPlans = new LookupTable<string, ICommandParameters>();
                    }
                    this.indexPlans.j(key, snY.N(counts.t(key), this.plannerOptions));
                }
                // Stored even when no plan was built, so callers can read the collected tables and
                // indexed columns.
                this.mergeCandidates = tables;
                this.namedRows = rows;
            }
        }

        public LookupTable<object, LookupTable<string, object>> GetScopeValues() {
            LookupTable<object, LookupTable<string, object>> values = this.scopeValues;
            return values;
        }

        /// <summary>
        /// A null table or limit is ignored; the scope table and the per-table map are created on
        /// first use, and the limit is stored under LIMIT.
        /// </summary>
        public void SetLimit(MappingSpec table, SchemaNode limit) {
            if ((table == null) || (limit == null)) {
                return;
            }
            if (this.scopeValues == null) {
                this.scopeValues = new LookupTable<object, LookupTable<string, object>>();
            }
            LookupTable<string, object> values;
            if (this.scopeValues.ContainsKey(table)) {
                values = this.scopeValues.t(table);
            } else {
                values = new LookupTable<string, object>();
                this.scopeValues.j(table, values);
            }
            values.j("LIMIT", limit);
        }

        public SchemaNode GetLimit(MappingSpec table) {
            // Returns null when no scope table exists, the table has no entry, or no LIMIT was
            // stored.
            if ((this.scopeValues == null) || !this.scopeValues.ContainsKey(table)) {
                return null;
            }
            LookupTable<string, object> values = this.scopeValues.t(table);
            return values.ContainsKey("LIMIT") ? (SchemaNode)values.t("LIMIT") : null;
        }

        public ISqlContext GetParentContext() {
            ISqlContext context = this.parent;
            return context;
        }

        public ConfigReader GetDatabase() {
            ConfigReader database = this.parent.GetDatabase();
            return database;
        }

        public string GetDefaultSchema() {
            string schema = this.parent.GetDefaultSchema();
            return schema;
        }

        public IOptions GetSelectSpec() {
            IOptions spec = this.selectSpec;
            return spec;
        }

        public void SetSelectSpec(IOptions spec) {
            this.selectSpec = spec;
        }

        public CommandParameters GetTableRefs() {
            CommandParameters refs = this.parameters;
            return refs;
        }

        public void SetRowList(CommandParameters rows) {
        }

        public void Reset() {
        }

        public int GetLevel() {
            int level = this.parent.GetLevel();
            return level;
        }

        public void SetLevel(int level) {
            this.parent.SetLevel(level);
        }

        /// <summary>
        /// Read-only status comes from the pass-through flag of the effective options, whether
        /// local or inherited.
        /// </summary>
        public bool IsReadOnly() {
            bool readOnly = this.GetOptions().GetQueryPassThrough();
            return readOnly;
        }

        public ISqlContext GetRootContext() {
            ISqlContext context = this.parent;
            return context;
        }

        private SubQueryHolder subQueries = null;

        public void SetSubQueries(SubQueryHolder holder) {
            this.subQueries = holder;
        }

        public SubQueryHolder GetSubQueries() {
            SubQueryHolder holder = this.subQueries;
            return holder;
        }

        /// <summary>
        /// True whenever a holder is set, even one with no items.
        /// </summary>
        public bool HasSubQueries() {
            bool hasSubQueries = (this.subQueries != null);
            return hasSubQueries;
        }

        private MappingSpec currentNode;

        public void SetCurrentNode(MappingSpec node) {
            this.currentNode = node;
        }

        public MappingSpec GetCurrentNode() {
            MappingSpec node = this.currentNode;
            return node;
        }

        private LookupTable<string, IBatchWriter> bindings;

        /// <summary>
        /// Names are lowercased so that lookups in GetBinding are case-insensitive.
        /// </summary>
        public void AddBinding(string name, IBatchWriter writer) {
            if (this.bindings == null) {
                this.bindings = new LookupTable<string, IBatchWriter>();
            }
            this.bindings.j(name.ToLower(), writer);
        }

        private IBatchWriter GetParentBinding(string name) {
            IBatchWriter binding = (this.parent is ISessionChannel) ? ((ISessionChannel)this.parent).GetBinding(name) : (IBatchWriter)null;
            return binding;
        }

        /// <summary>
        /// Local bindings shadow those of ancestors; an unknown name is looked up through the
        /// parent chain and yields null when the parent is not a session channel.
        /// </summary>
        public IBatchWriter GetBinding(string name) {
            if (this.bindings == null) {
                return this.GetParentBinding(name);
            }
            name = name.ToLower();
            IBatchWriter binding = (this.bindings.ContainsKey(name)) ? this.bindings.t(name) : this.GetParentBinding(name);
            return binding;
        }

        public string[] GetColumnNames() {
            string[] names = this.parent.GetColumnNames();
            return names;
        }

        public string ResolveName(string name) {
            string resolved = this.parent.ResolveName(name);
            return resolved;
        }

        public void SetParameter(string name, string value) {
            this.parent.SetParameter(name, value);
        }

        private ScopedTable config = null;

        public ScopedTable GetConfig() {
            // Wraps the parent's config once on first use and returns the same wrapper afterwards.
            if (this.config == null) {
                this.config = new ScopedTable(this.parent.GetConfig());
            }
            return this.config;
        }

        public DataStatementConfig GetOptions() {
            // A locally set options object overrides the parent's; setting null restores
            // inheritance.
            return (this.options == null) ? this.parent.GetOptions() : this.options;
        }

        public void SetOptions(DataStatementConfig statementOptions) {
            this.options = statementOptions;
        }

        public ValueList<MappingSpec> GetMergeCandidates() {
            return this.mergeCandidates;
        }

        public ValueList<NamedReference> GetNamedRows(string name) {
            // A null name gives null; lookups use the lowercased name.
            return (name == null) ? null : this.namedRows.ContainsKey(name = name.ToLower()) ? this.namedRows.t(name) : null;
        }

        public ICommandParameters GetIndexPlan(string name) {
            // Names for which IdentifierUtils.j holds return null without touching the table.
            if (IdentifierUtils.j(name)) {
                return (ICommandParameters)null;
            }
            name = name.ToLower();
            ICommandParameters plan = (this.indexPlans != null && this.indexPlans.ContainsKey(name)) ? this.indexPlans.t(name) : null;
            return plan;
        }

        /// <summary>
        /// Swaps an snY entry for an snf built from it, the given result, the database encoding and
        /// the planner options, and stores it so later lookups get the replacement. Other entries
        /// come back unchanged, and unknown names give null.
        /// </summary>
        public ICommandParameters ReplaceIndexPlan(string name, DataReaderWrapper result) {
            name = name.ToLower();
            if (!this.indexPlans.ContainsKey(name)) {
                return (ICommandParameters)null;
            }
            ICommandParameters plan = this.indexPlans.t(name);
            if (plan is snY) {
                plan = new snf(((snY)plan).j(), result, new EncodingHelper(((ConfigSource)this.GetDatabase()).Ue()), this.plannerOptions);
                this.indexPlans.j(name, plan);
            }
            return plan;
        }
    }
}
