/*
 * Plan nodes for sub-queries used as values. QueryNodeBase binds a node to an optional relation
 * whose alias becomes its display name. SubqueryExpression runs the sub-query through the nearest
 * BaseExecModel in the data-source chain, checks the reader, converts it to a value through
 * abstract hooks and caches that value. MultiSourceSubquery takes ownership of outer table sources
 * that the sub-query depends on: it either inlines their current values through DuplicateRowFilter
 * or passes them along as a plan, and by default yields true when any row exists. ScalarSubquery
 * instead returns the single cell of a one-row result and derives column metadata from it.
 * ExecuteOnce is the entry point for each row, and GetResult decides whether the cached value is
 * reused.
 */
namespace Archiving {
    using System;
    
    
    
    /// <summary>
    /// Query node bound to an optional relation.
    /// </summary>
    internal class QueryNodeBase : global::QueryNodeBase, ISubquery, TableRef, IPlanNode, IOperatorNode, IQueryOperator, IValue {
        
        /// <summary>
        /// Null unless SetRelation was called; the copy constructor carries it over to clones.
        /// </summary>
        private ObjectName relation;
        
        internal QueryNodeBase(ParameterExpression expression, IOperatorNode owner, string name) : 
                this(((Expression)(expression)), owner, name, name) {
        }
        
        /// <summary>
        /// The expression is passed twice to the base and the shared empty-name object is used as
        /// the default relation name.
        /// </summary>
        protected QueryNodeBase(Expression expression, IOperatorNode owner, string name, string alias) : 
                base(expression, expression, name, QueryNodeBase.defaultName, alias, FilterBase.EmptyName, owner) {
        }
        
        protected QueryNodeBase(QueryNodeBase other) : 
                base(((TableRef)(other))) {
            this.relation = other.relation;
        }
        
        protected override FilterBase CloneNode() {
            FilterBase copy = new QueryNodeBase(this);
            return copy;
        }
        
        /// <summary>
        /// Finds the display name: the relation's alias if a relation is set, otherwise the node name.
        /// </summary>
        protected string GetDisplayName() {
            // For example, with a relation aliased "t" the display name is "t"; without a relation
            // it is the node's own name.
            string name = ((this.relation == null) 
                        ? this.GetName() : this.relation.GetAlias());
            return name;
        }
        
        public void SetRelation(ObjectName relation) {
            this.relation = relation;
        }
        
        /// <summary>
        /// Built once from the empty filter name and shared by every node created through the
        /// protected constructor.
        /// </summary>
        private static ObjectName defaultName = ObjectName.FromName(FilterBase.EmptyName).Build();
    }
    
    /// <summary>
    /// Node that evaluates a sub-query and caches its result.
    /// </summary>
    internal abstract class SubqueryExpression : QueryNodeBase {
        
        private ColumnInfoSource source;
        
        private BaseExecModel execModel;
        
        private QueryContext context;
        
        /// <summary>
        /// Cached result of the last evaluation.
        /// </summary>
        private IValue result;
        
        private string displayName;
        
        /// <summary>
        /// When false, ExecuteOnce drops the cached result, so the sub-query runs again for every
        /// row.
        /// </summary>
        private bool cacheResult;
        
        private bool required;
        
        private SqlStatement2 statement;
        
        protected abstract FilterBase CreateOperator(ColumnInfoSource source, string name, IOperatorNode owner, bool required, BaseExecModel execModel, QueryContext context);
        
        protected abstract bool IsValidResult(CacheReader reader);
        
        protected abstract IValue MaterializeResult(CacheReader reader);
        
        internal SubqueryExpression(ColumnInfoSource source, string name, IOperatorNode owner, bool required, bool cacheResult, BaseExecModel execModel, QueryContext context) : 
                base(((Expression)(source)), owner, name, name) {
            this.source = source;
            ConnectionCore dataSource = execModel.GetDataSource();
            try {
                // Follows the inner-source chain until a BaseExecModel is reached; if the chain
                // ends or throws, the execution model passed in is used instead.
                for (; ((dataSource != null) 
                            && ((dataSource is BaseExecModel) == false)); ) {
                    dataSource = dataSource.GetInnerSource();
                }
            }
            catch (System.Exception ) {
                dataSource = null;
            }
            this.execModel = ((BaseExecModel)((dataSource == null) 
                        ? execModel : dataSource));
            this.context = context;
            this.displayName = name;
            this.cacheResult = cacheResult;
            this.required = required;
        }
        
        private ColumnMetadata CreateDefaultNode(int ordinal, int flags) {
            ColumnMetadata column = new ColumnMetadata(ordinal, "", "", this.GetDisplayName(), this.GetDisplayName(), this.displayName, this.displayName, flags, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return column;
        }
        
        protected ColumnMetadata BuildNode(int ordinal, ColumnDefinition definition) {
            ColumnMetadata column = ColumnMetadata.CreateFrom(ordinal, this.GetDisplayName(), this.GetDisplayName(), this.displayName, this.displayName, definition);
            return column;
        }
        
        protected virtual ColumnMetadata BuildSubqueryNode(int ordinal, int flags) {
            // The flags argument is not used here; the default column is always built with flags
            // 16, and ScalarSubquery overrides this for non-scalar results.
            ColumnMetadata column = this.CreateDefaultNode(ordinal, 16);
            return column;
        }
        
        protected virtual QueryTree ExecuteSubquery(QueryBlock block, PlanContext plan) {
            // Builds the row source against the request of the stored context, passing the
            // optional plan so outer sources can be bound.
            QueryTree tree = this.execModel.CreateRowSource(this.context.GetRequest(), new SqlStatement(((SqlStatement2)(block))), null, plan);
            QueryTree result = tree;
            return result;
        }
        
        protected virtual bool ShouldRefresh(bool refresh) {
            // Always false here, so a cached result is only recomputed after it has been cleared.
            bool shouldRefresh = false;
            return shouldRefresh;
        }
        
        protected virtual CacheReader RunSubquery(bool refresh, int mode) {
            QueryTree tree = this.CreateSubqueryTree();
            this.statement = tree.GetEnvironment().GetStatement().GetNode();
            ILogger logger = QueryExecModel.GetTracer(this.context.GetRequest());
            // The statement is logged at debug level before execution, and it is also kept so the
            // error below can show it.
            logger.Log(("Preparing to execute correlated or scalar sub-query:\n\t" + this.statement), LogLevel.Debug);
            CacheReader reader = this.execModel.ExecuteRecursiveQuery(tree, mode, false);
            // An invalid reader is turned into an error that contains the formatted statement
            // instead of being converted.
            if ((this.CheckResult(reader) == false)) {
                DriverProvider provider = DriverProvider.GetInstance();
                string text = provider.FormatStatement(this.statement);
                throw ExceptionFactory.CreateDefaultError(new ErrorReport(("Sub-query result is wrong or not supported: " + text)));
            }
            CacheReader result = reader;
            return result;
        }
        
        protected QueryContext GetContext() {
            QueryContext current = this.context;
            return current;
        }
        
        protected IValue GetResult(bool refresh) {
            // Runs the sub-query only when nothing is cached or a refresh is requested; the result
            // is cleared first so a failed run leaves no stale value behind.
            if (((this.result == null) 
                        || this.ShouldRefresh(refresh))) {
                this.result = null;
                CacheReader reader = null;
                try {
                    reader = this.RunSubquery(refresh, this.context.GetExecutionMode());
                    this.result = this.ConvertResult(reader);
                }
                finally {
                    // The reader is closed after conversion when it exists and ShouldCloseResult
                    // is false, which is the default, even if conversion threw.
                    if ((((reader == null) 
                                || this.ShouldCloseResult()) == false)) {
                        reader.Close();
                    }
                }
            }
            IValue value = this.result;
            return value;
        }
        
        public virtual bool ShouldCloseResult() {
            bool shouldClose = false;
            return shouldClose;
        }
        
        public override int GetColumnCount() {
            // Returns -99 until a result has been computed.
            int count = ((this.result != null) 
                        ? this.result.GetColumnCount() : -99);
            return count;
        }
        
        public override bool IsRequiredResult() {
            bool ownerRequired = ((this.GetOwner() != null) 
                        && this.GetOwner().IsRequiredResult());
            // A node counts as required when it was created required or when its owner requires
            // its result.
            return (ownerRequired || this.required);
        }
        
        public override void Relink(IPlanNode oldNode, IPlanNode newNode) {
        }
        
        public override ItemList2<IPlanNode> GetChildren() {
            ItemList2<IPlanNode> children = null;
            return children;
        }
        
        public override bool IsComparable() {
            bool comparable = true;
            return comparable;
        }
        
        public override int CompareResults(IValue other, QueryContext context) {
            try {
                // Two sub-query nodes compare as equal (0) only when they hold the very same
                // expression object; everything else, including failures, gives -1.
                return ((((other is SubqueryExpression) 
                            && (this.GetExpression() == ((SubqueryExpression)(other)).GetExpression())) 
                            == false) 
                            ? -1 : 0);
            }
            catch (System.Exception ) {
                return -1;
            }
        }
        
        public override void ResetResult() {
            this.result = null;
        }
        
        public override void SetContext(QueryContext context) {
        }
        
        public override IValue ExecuteOnce(IRow row) {
            // With caching off the previous value is discarded, so GetResult runs the sub-query
            // again for this row.
            if ((this.cacheResult == false)) {
                this.result = null;
            }
            IValue value;
            value = this.GetResult(false);
            return value;
        }
        
        public override IValue Evaluate(IRow row) {
            IValue value = this.ExecuteOnce(row);
            return value;
        }
        
        protected override FilterBase CloneNode() {
            // A clone is built through the subclass factory with the same source, name, owner,
            // required flag, model and context; no cached result is carried over.
            FilterBase copy = this.CreateOperator(this.source, this.displayName, this.GetOwner(), this.required, this.execModel, this.context);
            return copy;
        }
        
        public override ColumnMetadata BuildNodeSafe(int ordinal, int flags) {
            ColumnMetadata column = null;
            // Any failure while building the specific column is swallowed, and the default column
            // description is used instead.
            try {
                column = this.BuildSubqueryNode(ordinal, flags);
            }
            catch (System.Exception ) {
            }
            ColumnMetadata result = ((column == null) 
                        ? this.CreateDefaultNode(ordinal, 16) : column);
            return result;
        }
        
        private QueryTree CreateSubqueryTree() {
            return this.ExecuteSubquery(this.source.GetQueryBlock(), null);
        }
        
        private bool CheckResult(CacheReader reader) {
            return this.IsValidResult(reader);
        }
        
        private IValue ConvertResult(CacheReader reader) {
            return this.MaterializeResult(reader);
        }
    }
    
    /// <summary>
    /// Sub-query that depends on a list of table sources.
    /// </summary>
    internal class MultiSourceSubquery : SubqueryExpression {
        
        private ItemList2<IPlanNode> children;
        
        private PlanContext plan;
        
        /// <summary>
        /// The caching flag is true only when there are no sources: a sub-query that does not
        /// depend on the outer row can reuse its value for every row.
        /// </summary>
        public MultiSourceSubquery(ItemList2<TableSource> sources, ColumnInfoSource source, string name, IOperatorNode owner, bool required, BaseExecModel execModel, QueryContext context) : 
                base(source, name, owner, required, ((sources == null) 
                            || (sources.GetLength() == 0)), execModel, context) {
            this.plan = new PlanContext(sources);
            ItemEnumerator<TableSource> enumerator = sources.GetEnumerator();
            try {
                for (; enumerator.MoveNext(); ) {
                    TableRef table = enumerator.Current;
                    // Takes ownership of each source: its previous owner is told to relink it to
                    // this node before the source's owner is switched.
                    IOperatorNode tableOwner = table.GetOwner();
                    if ((tableOwner != null)) {
                        tableOwner.Relink(table, this);
                    }
                    table.SetOwner(this);
                }
            }
            finally {
                if ((enumerator != null)) {
                    enumerator.Dispose();
                }
            }
            // Without sources, a single placeholder reference node named "dummy" becomes the only
            // child, so GetChildren returns a list rather than null.
            if ((sources.GetLength() == 0)) {
                this.children = new ItemList2<IPlanNode>();
                this.children.Add(new ReferenceNode(new FunctionCall("dummy", new BufferList<Expression>()), ((IOperatorNode)(this)), ObjectName.FromName("dummy").Build()));
            }
        }
        
        /// <summary>
        /// Copies the list of table sources of this sub-query.
        /// </summary>
        protected ItemList2<TableSource> CopyPlanList() {
            // Creates a new list holding the same source objects, so clones share the sources but
            // not the list.
            ItemList2<TableSource> copy = new ItemList2<TableSource>();
            ItemEnumerator<TableSource> enumerator = this.plan.GetSources().GetEnumerator();
            try {
                for (; enumerator.MoveNext(); ) {
                    TableSource source = enumerator.Current;
                    copy.Add(source);
                }
            }
            finally {
                if ((enumerator != null)) {
                    enumerator.Dispose();
                }
            }
            ItemList2<TableSource> result = copy;
            return result;
        }
        
        public override void Relink(IPlanNode oldNode, IPlanNode newNode) {
            // Only replacements that are table references are applied. Each source relinks itself,
            // and the first placeholder child equal to the old node is swapped.
            if ((newNode is TableRef)) {
                ItemList2<TableSource> sources = this.plan.GetSources();
                for (int index = 0; index < sources.GetLength(); index++) {
                    TableSource source = sources.GetItem(index);
                    source.Relink(oldNode, newNode);
                }
                if ((this.children != null)) {
                    for (int childIndex = 0; childIndex < this.children.GetLength(); childIndex++) {
                        if ((oldNode == this.children.GetItem(childIndex))) {
                            this.children.SetItem(childIndex, newNode);
                            break;
                        }
                    }
                }
            }
        }
        
        public override ItemList2<IPlanNode> GetChildren() {
            ItemList2<IPlanNode> list;
            ItemList2<IPlanNode> result;
            // Sources are reported as children when present; otherwise the placeholder list from
            // the constructor is returned.
            if ((this.plan.GetSources().GetLength() > 0)) {
                list = new ItemList2<IPlanNode>();
                ItemEnumerator<TableSource> enumerator = this.plan.GetSources().GetEnumerator();
                try {
                    for (; enumerator.MoveNext(); ) {
                        IOperatorNode node = enumerator.Current;
                        list.Add(((TableRef)(node)));
                    }
                }
                finally {
                    if ((enumerator != null)) {
                        enumerator.Dispose();
                    }
                }
                result = list;
            }
            else {
                result = this.children;
            }
            return result;
        }
        
        protected override FilterBase CreateOperator(ColumnInfoSource source, string name, IOperatorNode owner, bool required, BaseExecModel execModel, QueryContext context) {
            FilterBase copy = new MultiSourceSubquery(this.CopyPlanList(), source, name, owner, required, execModel, context);
            return copy;
        }
        
        public override bool IsScalar() {
            bool scalar = true;
            return scalar;
        }
        
        public override void SetContext(QueryContext context) {
            base.SetContext(context);
            // The plan receives the same context so its sources can evaluate against it.
            this.plan.SetContext(context);
        }
        
        public override IValue ExecuteOnce(IRow row) {
            // The plan is given the current outer row before evaluation, so source values come
            // from this row.
            this.plan.SetRow(row);
            IValue value = base.ExecuteOnce(row);
            return value;
        }
        
        protected override QueryTree ExecuteSubquery(QueryBlock block, PlanContext sourcePlan) {
            QueryTree tree;
            // With no sources the block runs unchanged and without a plan.
            if (((((this.plan == null) 
                        || (this.plan.GetSources() == null)) 
                        || (this.plan.GetSources().GetLength() == 0)) 
                        == false)) {
                // The sources' columns are rewritten in a clone of the block so the original block
                // stays intact for the fallback below.
                DuplicateRowFilter filter = new DuplicateRowFilter(this.plan);
                QueryBlock copy = ((QueryBlock)(block.Clone()));
                filter.ShouldInclude(new SqlStatement(((SqlStatement2)(copy))));
                // If every source column was replaced with its current value, the rewritten copy
                // no longer needs the plan. Otherwise the original block runs with the plan, which
                // supplies the outer sources.
                if ((filter.AllMatched() == true)) {
                    tree = base.ExecuteSubquery(copy, null);
                }
                else {
                    tree = base.ExecuteSubquery(block, this.plan);
                }
            }
            else {
                tree = base.ExecuteSubquery(block, null);
            }
            QueryTree result = tree;
            return result;
        }
        
        protected override bool IsValidResult(CacheReader reader) {
            bool valid = (reader != null);
            return valid;
        }
        
        protected override IValue MaterializeResult(CacheReader reader) {
            // Existence test: one row or more gives the shared true value, and an empty result
            // gives false.
            IValue value = ((reader.MoveNext() == true) 
                        ? Comparers.TrueValue : Comparers.FalseValue);
            return value;
        }
    }

    /// <summary>
    /// Sub-query that returns a single cell.
    /// </summary>
    internal sealed class ScalarSubquery : MultiSourceSubquery {
        
        /// <summary>
        /// Returned by IsScalar and decides whether BuildSubqueryNode uses the default column or
        /// the metadata of the first result.
        /// </summary>
        private bool scalar;
        
        /// <summary>
        /// Column description built from the first result.
        /// </summary>
        private ColumnMetadata column;
        
        /// <summary>
        /// Execution mode used when this sub-query runs.
        /// </summary>
        private int executionMode;
        
        public ScalarSubquery(bool scalar, ItemList2<TableSource> sources, ColumnInfoSource source, string name, IOperatorNode owner, bool required, BaseExecModel execModel, QueryContext context) : 
                base(sources, source, name, owner, required, execModel, context) {
            this.scalar = scalar;
            // Starts from the context's mode; BuildSubqueryNode changes it only for the time it
            // runs the sub-query.
            this.executionMode = context.GetExecutionMode();
        }
        
        protected override FilterBase CreateOperator(ColumnInfoSource source, string name, IOperatorNode owner, bool required, BaseExecModel execModel, QueryContext context) {
            FilterBase copy = new ScalarSubquery(this.scalar, this.CopyPlanList(), source, name, owner, required, execModel, context);
            return copy;
        }
        
        protected override IValue MaterializeResult(CacheReader reader) {
            ColumnDefinition firstColumn = reader.GetColumns()[0];
            // The first row's first cell becomes a constant with the column's precision and the
            // context's collation; an empty result gives EmptyKey.Instance.
            IValue value = ((reader.MoveNext() == true) 
                        ? ((IValue)(new ConstantValue(reader.GetRowValue(0), firstColumn.Precision(), this.GetContext().GetCollation()))) : EmptyKey.Instance);
            // A second row is an error, so one row at most is accepted.
            if ((reader.MoveNext() == true)) {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport(("Sub-query result cannot be a set of rows: " + DriverProvider.GetInstance().FormatExpression(this.GetExpression()))));
            }
            // The column description is taken from the first materialized result and kept for
            // later calls.
            if ((this.column == null)) {
                this.column = this.BuildNode(-1, firstColumn);
            }
            IValue result = value;
            return result;
        }
        
        public override bool IsScalar() {
            bool isScalar = this.scalar;
            return isScalar;
        }
        
        protected override ColumnMetadata BuildSubqueryNode(int ordinal, int flags) {
            // A non-scalar node has to run the sub-query once to learn its column, using execution
            // mode 2 for that run. The node's mode is then restored from the context, even if the
            // run fails.
            if ((this.IsScalar() == false)) {
                if ((this.column == null)) {
                    try {
                        this.executionMode = 2;
                        this.GetResult(false);
                    }
                    finally {
                        this.executionMode = this.GetContext().GetExecutionMode();
                    }
                }
                return this.BuildNode(ordinal, ((ColumnDefinition)(this.column)));
            }
            else {
                return base.BuildSubqueryNode(ordinal, flags);
            }
        }
        
        protected override CacheReader RunSubquery(bool refresh, int mode) {
            // The mode argument is replaced by this node's own mode, so the override set in
            // BuildSubqueryNode reaches the execution.
            CacheReader reader = base.RunSubquery(refresh, this.executionMode);
            return reader;
        }
    }

    /// <summary>
    /// Rewriter that replaces columns of the given table sources with their current values.
    /// </summary>
    internal sealed class DuplicateRowFilter : ExpressionRewriter2 {
        
        /// <summary>
        /// Table sources whose columns are replaced.
        /// </summary>
        private ItemList2<TableSource> sources;
        
        /// <summary>
        /// Marks which sources have been replaced; replaced entries are set to 1.
        /// </summary>
        private int[] replaced;
        
        /// <summary>
        /// Keeps one flag per source, in the same order as the plan's sources, starting at 0.
        /// </summary>
        public DuplicateRowFilter(PlanContext plan) {
            this.sources = plan.GetSources();
            this.replaced = new int[this.sources.GetLength()];
        }
        
        protected override Expression RewriteFilter(Expression expression) {
            if ((expression is Clause)) {
                Clause column = ((Clause)(expression));
                // Only columns that have an owner table can match a source, and they are compared
                // with each source column by table alias and column name, ignoring case.
                if ((column.GetOwnerTable() != null)) {
                    for (int index = 0; index < this.sources.GetLength(); index++) {
                        TableSource source = this.sources.GetItem(index);
                        Expression sourceExpression = source.GetNode().GetExpression();
                        if ((sourceExpression is Clause)) {
                            Clause sourceColumn = ((Clause)(sourceExpression));
                            if ((sourceColumn.GetOwnerTable() == null)) {
                                continue;
                            }
                            string tableAlias = sourceColumn.GetOwnerTable().GetAlias();
                            string columnName = sourceColumn.GetName();
                            if (((NameUtil.EqualsIgnoreCase(tableAlias, column.GetOwnerTable().GetAlias()) == true) 
                                        && (NameUtil.EqualsIgnoreCase(columnName, column.GetName()) == true))) {
                                // The source is evaluated with no row, so it returns its current
                                // value, which becomes a parameter expression in place of the
                                // column.
                                IValue value = source.ExecuteOnce(null);
                                ParameterExpression replacement = new ParameterExpression(new AggregateCall(value.GetColumnCount(), value.GetValueType(), ((Settings)(null))));
                                // Marks the source as matched; the first matching source wins, and
                                // columns with no match are left to the base rewriter.
                                this.replaced[index] = 1;
                                return replacement;
                            }
                        }
                    }
                }
            }
            Expression result = base.RewriteFilter(expression);
            return result;
        }
        
        /// <summary>
        /// Check status of this rewriter
        /// </summary>
        /// @return true if all entries have been replaced.
        public bool AllMatched() {
            // A single source that never matched makes this false, so the caller runs the original
            // block with the plan instead of the rewritten copy.
            for (int index = 0; index < this.replaced.Length; index++) {
                if ((this.replaced[index] == 0)) {
                    return false;
                }
            }
            return true;
        }
    }
}
