/*
 * Wraps a QueryRequest as a query-tree scope. Connection, database name, settings, nesting and
 * output names are forwarded to the inner request. The context keeps its own parameter list, named
 * values, per-relation row limits and merge-join data. The constructor fixes the parameter list,
 * either as given or built from the statement's parameters and those of the outermost enclosing
 * tree, and it reuses the per-relation property store of the nearest ancestor that has one.
 * AnalyzeMergeJoin walks the relation graph of an ordered statement through CollectRelations,
 * CollectConditionRelations and CollectOrderColumns, then records the driving tables that occur
 * more than once. GetRelations, GetCorrelatedSources, GetScalarResult and MaterializeScalarResult
 * read that state, so they only have results after the analysis has run.
 */
namespace Archiving {
    using System;
    using System.Collections.Generic;
    
    
    
    /// <summary>
    /// Query context that wraps an underlying request and keeps per-relation options
    /// and merge join information.
    /// </summary>
    internal sealed class QueryContext2 : QueryTree, QueryRequest, IQueryScope {
        
        /// <summary>
        /// Underlying request wrapped by this context.
        /// </summary>
        private QueryRequest inner;
        
        /// <summary>
        /// Supplies the statement whose parameters BuildParameters merges and is replaceable
        /// through SetEnvironment.
        /// </summary>
        private PlanOwner environment;
        
        /// <summary>
        /// Set and read by callers through SetCurrentRelation and GetCurrentRelation; no member
        /// here reads it for its own logic.
        /// </summary>
        private ObjectName currentRelation;
        
        /// <summary>
        /// Created on the first SetNamedValue call and keyed by lower-cased names, so lookups
        /// ignore case.
        /// </summary>
        private KeyedStore<string, NamedValue> namedValues;
        
        /// <summary>
        /// Parameters fixed at construction; SetPlan does not change them.
        /// </summary>
        private CommandParameterList plan;
        
        /// <summary>
        /// Options stored per relation.
        /// </summary>
        private KeyedStore<object, KeyedStore<string, object>> extraProperties;
        
        /// <summary>
        /// Maps lower-cased driving table names to a ConstantSource holding their occurrence count,
        /// and after MaterializeScalarResult to the row source built from it.
        /// </summary>
        private KeyedStore<string, ISourceOwner> mergeSources;
        
        /// <summary>
        /// Relations that can be used to create a merge join.
        /// </summary>
        private ItemList2<ObjectName> relations;
        
        /// <summary>
        /// Order columns per lower-cased table name, collected by CollectOrderColumns during
        /// AnalyzeMergeJoin.
        /// </summary>
        private KeyedStore<string, ItemList2<Clause>> correlatedSources;
        
        private PlanContext subqueryPlan = null;
        
        /// <summary>
        /// Built on first use by GetLazyHolder so it can chain to the inner request's holder.
        /// </summary>
        private ScopedHashtable lazyHolder = null;
        
        public QueryContext2(QueryRequest inner, PlanOwner environment, CommandParameterList plan, PlanContext subqueryPlan) {
            this.inner = inner;
            this.environment = environment;
            this.subqueryPlan = subqueryPlan;
            // A plan passed in takes priority; only a null plan causes the parameters to be merged
            // from the statement and the enclosing requests.
            this.plan = ((plan != null) ? plan : QueryContext2.BuildParameters(inner, environment));
            this.extraProperties = QueryContext2.FindExtraProperties(inner);
        }
        
        private static KeyedStore<object, KeyedStore<string, object>> FindExtraProperties(QueryRequest request) {
            // Walks up the parent chain and stops at the first query tree that has a property
            // store, or at the first request that is not a query tree, in which case it returns
            // null.
            for (; (request is QueryTree); ) {
                KeyedStore<object, KeyedStore<string, object>> properties = ((QueryTree)(request)).GetExtraProperties();
                if ((properties != null)) {
                    return properties;
                }
                request = ((QueryTree)(request)).GetParentContext();
            }
            return null;
        }
        
        private static void CollectOrderColumns(QueryTree tree, QueryBlock block, QueryBlock joined, KeyedStore<string, ItemList2<Clause>> sources, BaseExecModel execModel) {
            // Only a joined block whose table is marked as driving can supply order columns for a
            // merge join; every other case adds nothing.
            if (((joined.GetTable() == null) 
                        || ((joined.GetTable().GetOptions() == null) 
                        || (joined.GetTable().GetOptions().IsDriving == false))))
 {
                return;
            }
            else {
                Condition condition = block.GetCondition();
                KeyedStore<object, object> properties = null;
                // Evaluates the block on its own to get the planner's property map; any failure is
                // treated as "no order columns" rather than failing the analysis.
                try {
                    QueryRequest request = execModel.CreateRowSource(tree, new SqlStatement(((SqlStatement2)(block))), null, null);
                    IPlanTree planTree = execModel.EvaluateQuery(request);
                    properties = planTree.GetPropertyMap();
                }
                catch (System.Exception ) {
                    return;
                }
                // The block's condition must map to a SlicingMode in that map before the joined
                // table's order columns are recorded.
                if (((properties != null) 
                            && properties.ContainsKey(condition))) {
                    object mode = properties.Get(condition);
                    if (((mode is SlicingMode) == false)) {
                        return;
                    }
                    BufferList<Clause> columns = joined.GetOrderColumns();
                    if ((columns.GetCount() > 0)) {
                        // Keys are lower-cased so that later lookups through GetCorrelatedSources
                        // ignore case; repeated calls for the same table append to the same list.
                        string tableName = joined.GetTable().GetName().ToLower();
                        ItemList2<Clause> list;
                        if (sources.ContainsKey(tableName)) {
                            list = sources.Get(tableName);
                        }
                        else {
                            list = new ItemList2<Clause>();
                            sources.Set(tableName, list);
                        }
                        BufferEnumerator<Clause> enumerator = columns.GetEnumerator();
                        try {
                            for (; enumerator.MoveNext(); ) {
                                Clause column = enumerator.Current;
                                list.Add(column);
                            }
                        }
                        finally {
                            if ((enumerator != null)) {
                                enumerator.Dispose();
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects the relations reachable from the given relation.
        /// </summary>
        private static void CollectRelations(QueryTree tree, ItemList2<ObjectName> relations, ObjectName relation, KeyedStore<string, string> aliases, KeyedStore<string, ItemList2<Clause>> sources, BaseExecModel execModel) {
            // Depth-first walk: each relation is appended before anything reachable from it, so
            // the relation passed by AnalyzeMergeJoin always ends up at index 0.
            if ((relation == null)) {
                return;
            }
            relations.Add(relation);
            if ((relation.HasQueryBlock() == true)) {
                QueryContext2.CollectRelations(tree, relations, relation.GetQueryBlock().GetTable(), aliases, sources, execModel);
                QueryBlock block = relation.GetQueryBlock();
                Condition condition = block.GetCondition();
                // When the block's condition is aliased, it names a joined block, so that block's
                // table is walked and its order columns are collected. Otherwise the condition
                // tree itself is searched for relations.
                if ((condition is IAliased)) {
                    QueryBlock joined = ((IAliased)(condition)).GetQueryBlock();
                    QueryContext2.CollectRelations(tree, relations, joined.GetTable(), aliases, sources, execModel);
                    QueryContext2.CollectOrderColumns(tree, block, joined, sources, execModel);
                }
                else {
                    QueryContext2.CollectConditionRelations(tree, relations, relation.GetQueryBlock().GetCondition(), aliases, sources, execModel);
                }
            }
            if ((relation.HasTarget() == true)) {
                QueryContext2.CollectRelations(tree, relations, relation.GetTarget(), aliases, sources, execModel);
            }
            if ((relation.IsView() == true)) {
                QueryContext2.CollectRelations(tree, relations, relation.GetView().GetSource(), aliases, sources, execModel);
            }
        }
        
        /// <summary>
        /// Collects the relations referenced by the given condition.
        /// </summary>
        private static void CollectConditionRelations(QueryTree tree, ItemList2<ObjectName> relations, Expression expression, KeyedStore<string, string> aliases, KeyedStore<string, ItemList2<Clause>> sources, BaseExecModel execModel) {
            // Only Condition nodes are examined. Aliased conditions lead to their block's table,
            // while comparisons, NOT and binary nodes are searched operand by operand; any other
            // expression contributes nothing.
            if ((expression is Condition)) {
                if ((expression is IAliased)) {
                    QueryContext2.CollectRelations(tree, relations, ((IAliased)(expression)).GetQueryBlock().GetTable(), aliases, sources, execModel);
                }
                else {
                    if ((expression is Comparison)) {
                        QueryContext2.CollectConditionRelations(tree, relations, ((Comparison)(expression)).GetLeft(), aliases, sources, execModel);
                        QueryContext2.CollectConditionRelations(tree, relations, ((Comparison)(expression)).GetRight(), aliases, sources, execModel);
                    }
                    else {
                        if ((expression is NotCriteriaNode)) {
                            QueryContext2.CollectConditionRelations(tree, relations, ((NotCriteriaNode)(expression)).GetOperand(), aliases, sources, execModel);
                        }
                        else {
                            if ((expression is BinaryExpression)) {
                                QueryContext2.CollectConditionRelations(tree, relations, ((BinaryExpression)(expression)).GetLeft(), aliases, sources, execModel);
                                QueryContext2.CollectConditionRelations(tree, relations, ((BinaryExpression)(expression)).GetRight(), aliases, sources, execModel);
                            }
                        }
                    }
                }
            }
        }
        
        private static CommandParameterList BuildParameters(QueryRequest request, PlanOwner environment) {
            // Climbs while the parent is also a query tree, so it stops at the outermost query
            // tree in an unbroken chain (or at the request itself if it is not a query tree) and
            // takes that request's parameters.
            for (; ((request is QueryTree) 
                        && (((QueryTree)(request)).GetParentContext() is QueryTree)); ) {
                request = ((QueryTree)(request)).GetParentContext();
            }
            CommandParameterList parameters = request.GetPlan();
            SqlStatement2 statement = environment.GetStatement().GetNode();
            // With no statement parameters, the inherited list is returned unchanged instead of a
            // copy.
            if (((statement.GetParameters() == null) 
                        || (statement.GetParameters().GetCount() == 0))) {
                return parameters;
            }
            CommandParameterList result = new CommandParameterList();
            BufferEnumerator<ParameterExpression> parameterEnumerator = statement.GetParameters().GetEnumerator();
            try {
                for (; parameterEnumerator.MoveNext(); ) {
                    ParameterExpression parameter = parameterEnumerator.Current;
                    object value = parameter.GetValue();
                    int dataType = parameter.GetDataType();
                    // A parameter without its own value takes the value and data type of the first
                    // inherited parameter with the same name. The comparison ignores case and a
                    // leading "@", so "@Id" matches "id". If none matches, the parameter is added
                    // with a null value and its own type.
                    if ((value == null)) {
                        BufferEnumerator<CommandParameter> existingEnumerator = parameters.GetEnumerator();
                        try {
                            for (; existingEnumerator.MoveNext(); ) {
                                CommandParameter existing = existingEnumerator.Current;
                                string existingName = existing.GetName();
                                if (existingName.StartsWith("@")) {
                                    existingName = StringHelper.Substring(existingName, 1);
                                }
                                string parameterName = parameter.GetName();
                                if (parameterName.StartsWith("@")) {
                                    parameterName = StringHelper.Substring(parameterName, 1);
                                }
                                if (NameUtil.EqualsIgnoreCase(existingName, parameterName)) {
                                    value = existing.GetValue();
                                    dataType = existing.GetDataType();
                                    break;
                                }
                            }
                        }
                        finally {
                            if ((existingEnumerator != null)) {
                                existingEnumerator.Dispose();
                            }
                        }
                    }
                    // The new entry keeps the statement parameter's own name, including any "@",
                    // even when its value came from an inherited entry with a different spelling.
                    CommandParameter added = new CommandParameter(parameter.GetName(), dataType, value);
                    result.Add(added);
                }
            }
            finally {
                if ((parameterEnumerator != null)) {
                    parameterEnumerator.Dispose();
                }
            }
            return result;
        }
        
        /// <summary>
        /// Collects merge join information for the given statement.
        /// </summary>
        /// <param name="statement">
        /// Statement to analyze.
        /// </param>
        /// <param name="execModel">
        /// Execution model used to evaluate joined blocks.
        /// </param>
        public void AnalyzeMergeJoin(SqlStatement2 statement, BaseExecModel execModel) {
            // Only ordered column nodes with at most one join are analyzed. The analysis is also
            // skipped when the disable_merge_join setting is "yes", compared without regard to
            // case.
            if ((statement is ColumnNode)) {
                ColumnNode node = ((ColumnNode)(statement));
                if (((node.IsOrdered() == false) 
                            || ((node.GetJoins().GetCount() > 1) 
                            || (NameUtil.EqualsIgnoreCase(this.GetSetting("disable_merge_join"), "yes") == true))))
 {
                    return;
                }
                else {
                    ItemList2<ObjectName> relations = new ItemList2<ObjectName>();
                    KeyedStore<string, ItemList2<Clause>> sources = new KeyedStore<string, ItemList2<Clause>>();
                    QueryContext2.CollectRelations(this, relations, node.GetTable(), null, sources, execModel);
                    System.Collections.Generic.HashSet<string> drivingTables = new System.Collections.Generic.HashSet<string>();
                    ItemEnumerator<ObjectName> relationEnumerator = relations.GetEnumerator();
                    try {
                        for (; relationEnumerator.MoveNext(); ) {
                            ObjectName relation = relationEnumerator.Current;
                            // Collects the lower-cased names of every driving relation. A driving
                            // relation without a name stops the whole analysis, leaving the
                            // merge-join state untouched.
                            if (((relation.GetOptions() != null) 
                                        && (relation.GetOptions().IsDriving == true))) {
                                string name = relation.GetName();
                                if (NameUtil.IsNullOrEmpty(name)) {
                                    return;
                                }
                                else {
                                    drivingTables.Add(name.ToLower());
                                }
                            }
                        }
                    }
                    finally {
                        if ((relationEnumerator != null)) {
                            relationEnumerator.Dispose();
                        }
                    }
                    KeyedStore<string, int> counts = new KeyedStore<string, int>();
                    // Counts, for each driving name, the plain relations (no query block, no
                    // target) that carry that name. If the first relation is not such a match, the
                    // analysis stops: the root relation must itself be a plain table with the
                    // driving name.
                    foreach (string tableName in drivingTables) {
                        for (int index = 0; index < relations.GetLength(); index++) {
                            ObjectName relation = relations.GetItem(index);
                            if (((relation.HasQueryBlock() == false) 
                                        && ((relation.HasTarget() == false) 
                                        && (NameUtil.EqualsIgnoreCase(tableName, relation.GetName()) == true))))
 {
                                // The first match stores 1 and later matches add one; for example,
                                // "orders" appearing as plain relations at index 0 and 3 ends with
                                // a count of 2.
                                int count = ((counts.ContainsKey(tableName) == true) 
                                            ? (counts.Get(tableName) + 1) : 1);
                                counts.Set(tableName, count);
                            }
                            else {
                                if ((index == 0)) {
                                    return;
                                }
                            }
                        }
                    }
                    System.Collections.Generic.IEnumerator<string> keyEnumerator = counts.GetKeys().GetEnumerator();
                    try {
                        for (; keyEnumerator.MoveNext(); ) {
                            string key = keyEnumerator.Current;
                            // Only tables seen more than once get a merge source, and it holds the
                            // count as a constant until MaterializeScalarResult replaces it.
                            if ((counts.Get(key) > 1)) {
                                if ((this.mergeSources == null)) {
                                    this.mergeSources = new KeyedStore<string, ISourceOwner>();
                                }
                                this.mergeSources.Set(key, ((ISourceOwner)(ConstantSource.Of(counts.Get(key)))));
                            }
                        }
                    }
                    finally {
                        if ((keyEnumerator != null)) {
                            keyEnumerator.Dispose();
                        }
                    }
                    // Reached only when no early return happened, so the relation list and order
                    // columns are published only for a completed analysis.
                    this.relations = relations;
                    this.correlatedSources = sources;
                }
            }
        }
        
        public KeyedStore<object, KeyedStore<string, object>> GetExtraProperties() {
            KeyedStore<object, KeyedStore<string, object>> properties = this.extraProperties;
            return properties;
        }
        
        public void SetRowLimit(ObjectName relation, Expression limit) {
            // A null relation or limit is ignored. Otherwise the limit is stored under the "LIMIT"
            // key of that relation's option store, which is created on first use.
            if (((relation != null) 
                        && (limit != null))) {
                if ((this.extraProperties == null)) {
                    this.extraProperties = new KeyedStore<object, KeyedStore<string, object>>();
                }
                KeyedStore<string, object> options;
                if (this.extraProperties.ContainsKey(relation)) {
                    options = this.extraProperties.Get(relation);
                }
                else {
                    options = new KeyedStore<string, object>();
                    this.extraProperties.Set(relation, options);
                }
                options.Set("LIMIT", limit);
            }
        }
        
        public Expression GetRowLimit(ObjectName relation) {
            // Returns null when there is no property store, no entry for the relation, or no
            // "LIMIT" key.
            if (((this.extraProperties == null) 
                        || (this.extraProperties.ContainsKey(relation) == false)))
 {
                return null;
            }
            KeyedStore<string, object> options = this.extraProperties.Get(relation);
            Expression limit = ((options.ContainsKey("LIMIT") == true) 
                        ? ((Expression)(options.Get("LIMIT"))) : null);
            return limit;
        }
        
        /// <summary>
        /// Fetch underlying request
        /// </summary>
        public QueryRequest GetParentContext() {
            QueryRequest request = this.inner;
            return request;
        }
        
        /// <summary>
        /// Fetch connection information of the underlying request
        /// </summary>
        public DbConnection2 GetConnectionInfo() {
            DbConnection2 connection = this.inner.GetConnectionInfo();
            return connection;
        }
        
        public string GetDatabaseName() {
            string name = this.inner.GetDatabaseName();
            return name;
        }
        
        public PlanOwner GetEnvironment() {
            PlanOwner owner = this.environment;
            return owner;
        }
        
        public void SetEnvironment(PlanOwner environment) {
            this.environment = environment;
        }
        
        public CommandParameterList GetPlan() {
            CommandParameterList parameters = this.plan;
            return parameters;
        }
        
        public void SetPlan(CommandParameterList plan) {
        }
        
        public void ClearState() {
        }
        
        public int GetNestingLevel() {
            int level = this.inner.GetNestingLevel();
            return level;
        }
        
        public void SetNestingLevel(int level) {
            this.inner.SetNestingLevel(level);
        }
        
        public bool IsNested() {
            bool nested = this.inner.IsNested();
            return nested;
        }
        
        public void SetNested(bool nested) {
            this.inner.SetNested(nested);
        }
        
        /// <summary>
        /// Fetch underlying request directly.
        /// </summary>
        public QueryRequest GetInnerContext() {
            QueryRequest request = this.inner;
            return request;
        }
        
        /// <summary>
        /// Assigns the plan used by sub-queries.
        /// </summary>
        public void SetSubqueryPlan(PlanContext plan) {
            this.subqueryPlan = plan;
        }
        
        public PlanContext GetSubqueryPlan() {
            PlanContext plan = this.subqueryPlan;
            return plan;
        }
        
        public bool HasSubqueryPlan() {
            bool hasPlan = !((this.subqueryPlan == null));
            return hasPlan;
        }
        
        public void SetCurrentRelation(ObjectName relation) {
            this.currentRelation = relation;
        }
        
        public ObjectName GetCurrentRelation() {
            ObjectName relation = this.currentRelation;
            return relation;
        }
        
        public void SetNamedValue(string name, NamedValue value) {
            if ((this.namedValues == null)) {
                this.namedValues = new KeyedStore<string, NamedValue>();
            }
            // Names are lower-cased on storage, so "Total" and "total" refer to the same value and
            // the later call wins.
            this.namedValues.Set(name.ToLower(), value);
        }
        
        private NamedValue ResolveInnerNamedValue(string name) {
            NamedValue value = ((this.inner is QueryTree) 
                        ? ((QueryTree)(this.inner)).ResolveNamedValue(name) : null);
            return value;
        }
        
        public NamedValue ResolveNamedValue(string name) {
            // Values set on this context hide those of the inner request; unknown names fall
            // through to the inner request when it is a query tree, and resolve to null otherwise.
            if ((this.namedValues == null)) {
                return this.ResolveInnerNamedValue(name);
            }
            name = name.ToLower();
            NamedValue value = ((this.namedValues.ContainsKey(name) == true) 
                        ? this.namedValues.Get(name) : this.ResolveInnerNamedValue(name));
            return value;
        }
        
        public string[] GetOutputNames() {
            string[] names = this.inner.GetOutputNames();
            return names;
        }
        
        public string GetSetting(string name) {
            string value = this.inner.GetSetting(name);
            return value;
        }
        
        public void SetSetting(string name, string value) {
            this.inner.SetSetting(name, value);
        }
        
        public ScopedHashtable GetLazyHolder() {
            ScopedHashtable holder;
            if ((this.lazyHolder == null)) {
                // Created once and cached, so every call returns the same holder, which is scoped
                // over the inner request's holder.
                this.lazyHolder = new ScopedHashtable(this.inner.GetLazyHolder());
            }
            holder = this.lazyHolder;
            return holder;
        }
        
        /// <summary>
        /// Get list of relations that we can use to perform merge join
        /// </summary>
        /// Return NULL if no merge join required
        public ItemList2<ObjectName> GetRelations() {
            ItemList2<ObjectName> list = this.relations;
            return list;
        }
        
        /// <summary>
        /// Get order columns collected for the given table
        /// </summary>
        public ItemList2<Clause> GetCorrelatedSources(string tableName) {
            // Looks up the order columns that AnalyzeMergeJoin collected for this table, ignoring
            // case; a null name or a table without collected columns yields null.
            if ((tableName == null)) {
                return null;
            }
            string key = tableName.ToLower();
            ItemList2<Clause> list = ((this.correlatedSources.ContainsKey(key) == true) 
                        ? this.correlatedSources.Get(key) : null);
            return list;
        }
        
        /// <summary>
        /// Get Merge join descriptor
        /// </summary>
        /// Return NULL if no merge join required
        public ISourceOwner GetScalarResult(string tableName) {
            // Returns null for a null or empty name, before AnalyzeMergeJoin has registered any
            // source, or for a table that was not counted more than once.
            if ((NameUtil.IsNullOrEmpty(tableName) == true)) {
                return null;
            }
            string key = tableName.ToLower();
            ISourceOwner source = (((this.mergeSources != null) 
                        && (this.mergeSources.ContainsKey(key) == true)) 
                        ? this.mergeSources.Get(key) : null);
            return source;
        }
        
        /// <summary>
        /// Get Merge join descriptor, creating the row source from the given reader on first use.
        /// </summary>
        public ISourceOwner MaterializeScalarResult(string tableName, CacheReader reader) {
            // Returns null for tables without a registered merge source; the name is matched
            // without regard to case.
            string key = tableName.ToLower();
            if ((this.mergeSources.ContainsKey(key) == false)) {
                return null;
            }
            ISourceOwner source = this.mergeSources.Get(key);
            // On the first call for a table, the stored count is turned into an AggregateRowSource
            // over the given reader and the connection's settings. That source replaces the count,
            // so later calls return it and ignore their reader.
            if ((source is ConstantSource)) {
                source = new AggregateRowSource(((ConstantSource)(source)).GetValue(), reader, new ValueAccessor(((ConnectionBase2)(this.GetConnectionInfo())).GetSettings()));
                this.mergeSources.Set(key, source);
            }
            return source;
        }
    }
}
