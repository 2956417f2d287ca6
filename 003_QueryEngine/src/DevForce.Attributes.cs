/*
 * Evaluates query expressions in memory and routes queries between an inner data source and
 * locally built cursors. Column nodes (ResultColumn and its subclasses) get their value either
 * from a constant or parameter expression, evaluated once in Bind(batch), or from the row list at
 * a stored row index on each GetValue. Wrapper nodes (DistinctNode, NotNode) pass a single
 * operand's value through a transform, and GroupNode hands its work to an IRowKey.
 * ConnectionAdapter wraps an inner IExecutionContext, registers aggregate function descriptors
 * with the table store, and either delegates a query or builds a cursor over that store. The nodes
 * expect Bind(parent, operand) first, then Bind(batch), then GetValue or GetOtherValue for each
 * row list.
 */
#pragma warning disable
namespace QueryEngine {
    using System;


    /// <summary>
    /// Base for nodes that wrap exactly one operand: value, alternate value, alias, source check
    /// and batch binding all go to that operand, and values come back through the two abstract
    /// transforms.
    /// </summary>
    internal abstract class ExpressionWrapper
        : QueryColumnBase {

        /// <summary>
        /// Storing a new operand clears the cached children list, so the next GetChildren call
        /// rebuilds it around the new operand instead of returning the old one.
        /// </summary>
        public override void Bind(IContainerNode parent, IContainerNode operand) {
            this.operand = operand;
            this.children = null;
            return ;
        }

        protected ExpressionWrapper(System.String name, INodeBase parent)
            : 
                base(name, parent) {
        }

        /// <summary>
        /// Builds the children list lazily as a one-element list holding the operand. If no operand
        /// is bound yet it returns null and leaves the cache empty, so a later call after binding
        /// still builds the list.
        /// </summary>
        public override ResultList<IContainerNode> GetChildren() {
            ResultList<IContainerNode> result;
            System.Boolean flag = this.children == null;
            if (flag) {
                flag = this.operand != null;
                if (flag) {
                    this.children = new ResultList<IContainerNode>();
                    this.children.Add(this.operand);
                }
                result = this.children;
            }
            else {
                result = this.children;
            }
            return result;
        }

        /// <summary>
        /// HasSource, GetAlias, Bind(batch), GetValue and GetOtherValue all dereference the
        /// operand, so Bind(parent, operand) with a non-null operand has to come before any of
        /// them.
        /// </summary>
        public override System.Boolean HasSource() {
            System.Boolean result = this.operand.HasSource();
            return result;
        }

        public override System.String GetAlias() {
            System.String result = this.operand.GetAlias();
            return result;
        }

        public override void Bind(IResultBatch batch) {
            this.operand.Bind(batch);
            return ;
        }

        /// <summary>
        /// Fetches the operand's value for the same row list, then lets the subclass transform it;
        /// the wrapper itself never reads the rows.
        /// </summary>
        public override INodeItem GetValue(INodeList rows) {
            INodeItem result = this.TransformValue(this.operand.GetValue(rows));
            return result;
        }

        public override INodeItem GetOtherValue(INodeList rows) {
            INodeItem result = this.TransformAlternate(this.operand.GetOtherValue(rows));
            return result;
        }
        /// <summary>
        /// Subclasses map the operand's per-row value to this node's value; the alternate variant
        /// below does the same for GetOtherValue.
        /// </summary>
        protected abstract INodeItem TransformValue(INodeItem value);

        protected abstract INodeItem TransformAlternate(INodeItem value);

        private IContainerNode operand;

        private ResultList<IContainerNode> children;
    }

    /// <summary>
    /// Passes each non-null value through the first time its key appears within a batch and returns
    /// NullMarker.Null for repeats and for null values.
    /// </summary>
    internal class DistinctNode
        : ExpressionWrapper {

        protected override ColumnInfo CreateColumnInfo() {
            // Column metadata is cloned from the single child with ordinal -1. The operand must
            // already be bound, because GetChildren returns null before that.
            ColumnInfo result = this.GetChildren().GetAt(0).CloneColumnInfo(-1);
            return result;
        }

        public override void Bind(IContainerNode parent, IContainerNode operand) {
            // A row item named "*" is rejected as the operand, so DISTINCT over a star raises a
            // syntax error naming this node. Other operands, including null, go straight to the
            // base binding.
            if ((false == (operand == null))
                        && (operand is IRowItem)) {
                if (StringUtil.EqualsIgnoreCase(((IRowItem)(operand)).GetName(), "*")) {
                    throw new System.Exception(("Incorrect syntax near \'*\': " + this.GetDisplayName()));
                }
            }
            base.Bind(parent, operand);
            return ;
        }

        /// <summary>
        /// The operand is bound first, then the seen-key set is cleared, so duplicate detection
        /// starts again for every batch rather than across batches.
        /// </summary>
        public override void Bind(IResultBatch batch) {
            base.Bind(batch);
            this.seen.Clear();
            return ;
        }
        /// <summary>
        /// Uses value.GetKey() as identity. Example: values A, A, B in one batch give A, Null, B.
        /// Only the presence of a key in the map matters; the stored value is just the null marker.
        /// </summary>
        protected override INodeItem TransformValue(INodeItem value) {
            INodeItem result;
            System.Boolean flag = (false == (value == null))
                        && (false == value.IsNullValue());
            if (flag) {
                flag = false == this.seen.ContainsKey(value.GetKey());
                if (flag) {
                    this.seen.Set(value.GetKey(), DistinctNode.nullValue);
                    result = value;
                }
                else {
                    result = DistinctNode.nullValue;
                }
            }
            else {
                result = DistinctNode.nullValue;
            }
            return result;
        }
        /// <summary>
        /// Alternate values are returned unchanged and do not take part in duplicate detection.
        /// </summary>
        protected override INodeItem TransformAlternate(INodeItem value) {
            INodeItem result = value;
            return result;
        }

        /// <summary>
        /// The function call is recorded as this node's source through AttachSource.
        /// </summary>
        public DistinctNode(FunctionCall2 call, INodeBase parent)
            : 
                base("DISTINCT", parent) {
            this.AttachSource(call);
        }

        /// <summary>
        /// Keys seen since the last Bind(batch); cleared there.
        /// </summary>
        private TypedHashtable<System.Object, System.Object> seen = new TypedHashtable<System.Object, System.Object>();

        private static INodeItem nullValue = NullMarker.Null;
    }

    /// <summary>
    /// Descriptor for a one-argument function: both constructors pass 1 and 1 as the arity bounds
    /// to FixedArityFunction and report the result as nullable.
    /// </summary>
    internal class SqlFunction
        : FixedArityFunction {

        public override System.Object Invoke(System.Object[] arguments) {
            System.Object result = default(System.Object);
            return result;
        }

        public override System.Boolean IsNullable() {
            System.Boolean result = true;
            return result;
        }

        /// <summary>
        /// The result type code is passed through to the base. The overload below passes -1 when no
        /// type is given, which SUM, MIN and MAX use.
        /// </summary>
        protected SqlFunction(System.String name, System.Int32 resultType)
            : 
                base(name, resultType, 1, 1) {
        }

        protected SqlFunction(System.String name)
            : 
                base(name, (-1), 1, 1) {
        }
    }

    internal sealed class CountFunction2
        : SqlFunction {

        /// <summary>
        /// COUNT and AVG (below) are the only descriptors here that pass an explicit result type
        /// code.
        /// </summary>
        public CountFunction2()
            : 
                base("COUNT", 11) {
        }
    }

    internal sealed class SumFunction2
        : SqlFunction {

        public SumFunction2()
            : 
                base("SUM") {
        }
    }

    internal sealed class AverageFunction2
        : SqlFunction {

        public AverageFunction2()
            : 
                base("AVG", 8) {
        }
    }

    internal sealed class MinFunction2
        : SqlFunction {

        public MinFunction2()
            : 
                base("MIN") {
        }
    }

    internal sealed class MaxFunction2
        : SqlFunction {

        public MaxFunction2()
            : 
                base("MAX") {
        }
    }

    /// <summary>
    /// One link in a chain of transform visitors: Chain ignores a null transform and sends any
    /// other to the subclass's VisitTyped, and Next returns the link supplied at construction.
    /// </summary>
    internal abstract class DelegatingVisitor<TValue>
        : IChainable<TValue> {

        public void Chain<TSource>(ITransform<TSource, TValue> transform) {
            try {
                if ((false == (transform == null))) {
                    this.VisitTyped<TSource>(transform);
                }
                return ;
            }
            catch(System.Exception exception) {
                throw exception;
            }
        }

        public IChainable<TValue> Next() {
            IChainable<TValue> result = this.next;
            return result;
        }

        protected abstract void VisitTyped<TSource>(ITransform<TSource, TValue> transform);

        public DelegatingVisitor(IChainable<TValue> next) {
            this.next = next;
        }

        private IChainable<TValue> next;
    }

    /// <summary>
    /// Wraps an inner IExecutionContext. Each public interface member forwards to an overridable
    /// hook, and the hooks forward to the inner context by default. A subclass built with the
    /// protected constructor has no inner context and has to override the hooks it needs. Queries
    /// go to the inner context when it can execute them and otherwise run on local cursors over the
    /// table store.
    /// </summary>
    internal class ConnectionAdapter
        : IQueryExecutor
            , IExecutionContext
            , INode {

        /// <summary>
        /// Example: with an inner IQueryExecutor, a plain select goes to the inner executor
        /// unchanged, while a JoinQuery always falls to CreateCursor.
        /// </summary>
        public virtual IBatchProcessor Execute(ISqlExpression query, System.Boolean flag, System.Int32 offset, System.Int32 limit, System.Int32 start, System.Int32 count, TableReference2 table, System.Int32 mode, CursorOptions options) {
            IBatchProcessor result =  (this.CanDelegate(query) ?((IQueryExecutor)(this.inner)).Execute(query, flag, offset, limit, start, count, table, mode, options) :( this.CreateCursor(query, flag, offset, limit, start, count, table, mode, options)));
            return result;
        }

        /// <summary>
        /// JoinQuery gets a ColumnMapper and every other query a SelectQueryBuilder. Both receive
        /// the table store, so SetConnection should have run first or they get a null store.
        /// </summary>
        private IBatchProcessor CreateCursor(ISqlExpression query, System.Boolean flag, System.Int32 offset, System.Int32 limit, System.Int32 start, System.Int32 count, TableReference2 table, System.Int32 mode, CursorOptions options) {
            IBatchProcessor result;
            if (query is JoinQuery) {
                JoinQuery join = (JoinQuery)query;
                result = new ColumnMapper(this.tableStore, this.inner, this, flag, offset, limit, start, count, join, mode, options);
            }
            else {
                result = new SelectQueryBuilder(this.tableStore, this.inner, this, flag, offset, limit, start, count, table, mode, options);
            }
            return result;
        }

        /// <summary>
        /// Filled in by the constructor of an adapter that wraps this one, which calls SetSuccessor
        /// on its inner context.
        /// </summary>
        public void SetSuccessor(INode successor) {
            this.successor = successor;
            return ;
        }

        public INode GetSuccessor() {
            INode result = this.successor;
            return result;
        }

        /// <summary>
        /// The store is passed down to the inner context before this adapter keeps it. Fresh COUNT,
        /// AVG, SUM, MIN and MAX descriptors are then registered on every call. A null store fails
        /// at the first registration.
        /// </summary>
        public virtual void SetConnection(ITableStore store) {
            if ((false == (this.inner == null))) {
                this.inner.SetConnection(store);
            }
            this.tableStore = store;
            this.tableStore.RegisterFunction(new CountFunction2());
            this.tableStore.RegisterFunction(new AverageFunction2());
            this.tableStore.RegisterFunction(new SumFunction2());
            this.tableStore.RegisterFunction(new MinFunction2());
            this.tableStore.RegisterFunction(new MaxFunction2());
            return ;
        }

        /// <summary>
        /// Close and Dispose2 call the inner context without a null check, so an adapter built with
        /// the protected constructor has to override them.
        /// </summary>
        public virtual void Close() {
            this.inner.Close();
            return ;
        }

        public virtual void Dispose2() {
            this.inner.Dispose2();
            return ;
        }

        /// <summary>
        /// Returns the inner context itself, not a new adapter.
        /// </summary>
        public virtual IExecutionContext Clone() {
            IExecutionContext result = this.inner;
            return result;
        }

        /// <summary>
        /// Only SelectQuery and JoinQuery targets pass; any other target raises an error showing
        /// the query as formatted by the current dialect. The cursor is built over the table store
        /// with this adapter as its context, and Prepare binds it to the target and classifier.
        /// </summary>
        public IRowSet Run(IQueryTarget target, ResultList<QueryParameter> parameters, System.Int32 maxRows, ExpressionClassifier classifier) {
            if ((false ==  ConnectionAdapter.SupportChecks.IsSupportedTerm(target))) {
                throw new System.Exception(("Provider doesn\'t support query: " + IDialect.GetInstance().FormatQuery(target)));
            }
            QueryCursor cursor = new QueryCursor(this.tableStore, this, parameters);
            cursor.Prepare(target, classifier);
            IRowSet result = cursor;
            return result;
        }

        /// <summary>
        /// Runs locally only when the operator is Select and the query cannot be delegated.
        /// Anything else goes to the inner context's CreateWriter, or raises an error if there is
        /// none. On the local path an inner IConnectionProvider can claim the work: in Native mode
        /// the inner context handles it anyway, in Partial mode its values and schema prime the
        /// classifier, and any other mode runs locally with the classifier as constructed.
        /// </summary>
        public IRowSet CreateWriter(ExpressionContext context, ResultList<QueryParameter> parameters, System.Int32 maxRows) {
            if ((false ==  ( ConnectionAdapter.SupportChecks.IsSetQuery(context) && (false == this.CanDelegate(context.GetContext().GetQuery())))) ) {
                if ((false == (this.inner == null))) {
                    IRowSet delegated = this.inner.CreateWriter(context, parameters, maxRows);
                    return delegated;
                }
                throw new System.Exception(("Provider doesn\'t support query: " + context.GetContext().GetText()));
            }
            else {
                IQueryTarget target = context.GetContext().GetTarget();
                ExpressionClassifier classifier = new ExpressionClassifier(context.GetContext().GetQuery());
                if ((false == (this.inner == null))
                            && (this.inner is IConnectionProvider)) {
                    IConnectionProvider provider = ((IConnectionProvider)(this.inner));
                    IRowSource rowSource = provider.GetSession(context);
                    QueryMode queryMode = rowSource.GetRows();
                    switch (queryMode) {
                    case QueryMode.Native:
                        return this.inner.CreateWriter(context, parameters, maxRows);
                    case QueryMode.Partial:
                        classifier.Initialize(rowSource.GetValues(), rowSource.GetSchema());
                        break;
                    }
                }
                IRowSet result = this.Run(target, parameters, maxRows, classifier);
                return result;
            }
        }

        /// <summary>
        /// innerIsExecutor is fixed at construction, so delegation depends only on the type of the
        /// inner context and on whether the query is a join.
        /// </summary>
        private System.Boolean CanDelegate(ISqlExpression query) {
            System.Boolean result =  (this.innerIsExecutor && (false == (query is JoinQuery)));
            return result;
        }

        public IRowSet CreateReader(ExpressionContext context) {
            IRowSet result = null;
            return result;
        }

        /// <summary>
        /// This and the following public members each forward to one hook, for example GetRowCount
        /// to GetIsolationLevel and IsReady to GetAutoCommit. A subclass therefore changes
        /// behaviour by overriding the hook, not the interface member.
        /// </summary>
        public ConnectionInfo GetState() {
            ConnectionInfo result = this.GetDbOption();
            return result;
        }

        public SchemaObject[] GetViews(System.String catalog, System.String schema) {
            SchemaObject[] result = this.GetViews2(catalog, schema);
            return result;
        }

        public System.String[] GetColumnNames() {
            System.String[] result = this.GetCatalogNames();
            return result;
        }

        public AttributeSet[] GetFields(System.String name) {
            AttributeSet[] result = this.GetSequences(name);
            return result;
        }

        public void Open() {
            this.ReloadMetadata();
            return ;
        }

        public System.Boolean IsReady() {
            System.Boolean result = this.GetAutoCommit();
            return result;
        }

        public void SetReady(System.Boolean value) {
            this.SetAutoCommit(value);
            return ;
        }

        public void Begin() {
            this.BeginTransaction();
            return ;
        }

        public void Commit() {
            this.CommitTransaction();
            return ;
        }

        public void Rollback() {
            this.RollbackTransaction();
            return ;
        }

        /// <summary>
        /// Example of the round trip: GetRowCount calls GetIsolationLevel, which by default returns
        /// the inner context's GetRowCount.
        /// </summary>
        public System.Int32 GetRowCount() {
            System.Int32 result = this.GetIsolationLevel();
            return result;
        }

        public void SetRowCount(System.Int32 value) {
            this.SetIsolationLevel(value);
            return ;
        }

        public SchemaObject[] GetTables(System.String catalog, System.String schema) {
            SchemaObject[] result = this.GetTables2(catalog, schema);
            return result;
        }

        public ColumnInfo[] GetRows(System.String catalog, System.String schema, System.String table) {
            ColumnInfo[] result = this.GetColumns(catalog, schema, table);
            return result;
        }

        public TableReference[] GetProcedures(System.String catalog, System.String schema) {
            TableReference[] result = this.GetProcedures2(catalog, schema);
            return result;
        }

        public ColumnSpec[] GetParameters(System.String catalog, System.String schema, System.String procedure) {
            ColumnSpec[] result = this.GetProcedureParameters(catalog, schema, procedure);
            return result;
        }

        /// <summary>
        /// Every hook from here to GetViews2 first asserts through END.Check that an inner context
        /// exists, with a message naming the hook to override, and then calls the same-role member
        /// on the inner context.
        /// </summary>
        protected virtual ConnectionInfo GetDbOption() {
            END.Check(!(true == (this.inner == null)),"You should override the method: onGetDbOption");
            ConnectionInfo result = this.inner.GetState();
            return result;
        }

        protected virtual System.Boolean GetAutoCommit() {
            END.Check(!(true == (this.inner == null)),"You should override the method: onGetAutoCommit");
            System.Boolean result = this.inner.IsReady();
            return result;
        }

        protected virtual void SetAutoCommit(System.Boolean value) {
            END.Check(!(true == (this.inner == null)),"You should override the method: onSetAutoCommit");
            this.inner.SetReady(value);
            return ;
        }

        protected virtual void BeginTransaction() {
            END.Check(!(true == (this.inner == null)),"You should override the method: onBeginTransaction");
            this.inner.Begin();
            return ;
        }

        protected virtual void CommitTransaction() {
            END.Check(!(true == (this.inner == null)),"You should override the method: onCommitTransaction");
            this.inner.Commit();
            return ;
        }

        protected virtual void RollbackTransaction() {
            END.Check(!(true == (this.inner == null)),"You should override the method: onRollbackTransaction");
            this.inner.Rollback();
            return ;
        }

        protected virtual System.Int32 GetIsolationLevel() {
            END.Check(!(true == (this.inner == null)),"You should override the method: onGetIsolationLevel");
            System.Int32 result = this.inner.GetRowCount();
            return result;
        }

        protected virtual void SetIsolationLevel(System.Int32 level) {
            END.Check(!(true == (this.inner == null)),"You should override the method: onSetIsolationLevel");
            this.inner.SetRowCount(level);
            return ;
        }

        protected virtual SchemaObject[] GetTables2(System.String catalog, System.String schema) {
            END.Check(!(true == (this.inner == null)),"You should override the method: onGetTables");
            SchemaObject[] result = this.inner.GetTables(catalog, schema);
            return result;
        }

        protected virtual ColumnInfo[] GetColumns(System.String catalog, System.String schema, System.String table) {
            END.Check(!(true == (this.inner == null)),"You should override the method: onGetColumns");
            ColumnInfo[] result = this.inner.GetRows(catalog, schema, table);
            return result;
        }

        protected virtual TableReference[] GetProcedures2(System.String catalog, System.String schema) {
            END.Check(!(true == (this.inner == null)),"You should override the method: onGetProcedures");
            TableReference[] result = this.inner.GetProcedures(catalog, schema);
            return result;
        }

        protected virtual ColumnSpec[] GetProcedureParameters(System.String catalog, System.String schema, System.String procedure) {
            END.Check(!(true == (this.inner == null)),"You should override the method: onGetProcedureParameters");
            ColumnSpec[] result = this.inner.GetParameters(catalog, schema, procedure);
            return result;
        }

        public virtual SchemaObject[] GetViews2(System.String catalog, System.String schema) {
            END.Check(!(true == (this.inner == null)),"You should override the method: onGetViews");
            SchemaObject[] result = this.inner.GetViews(catalog, schema);
            return result;
        }

        /// <summary>
        /// GetCatalogNames, GetSequences and ReloadMetadata call the inner context directly without
        /// the END.Check guard used by the hooks above.
        /// </summary>
        public virtual System.String[] GetCatalogNames() {
            System.String[] result = this.inner.GetColumnNames();
            return result;
        }

        public virtual AttributeSet[] GetSequences(System.String name) {
            AttributeSet[] result = this.inner.GetFields(name);
            return result;
        }

        public virtual void ReloadMetadata() {
            this.inner.Open();
            return ;
        }

        /// <summary>
        /// For subclasses that supply behaviour by overriding hooks. innerIsExecutor stays false,
        /// so Execute always builds local cursors.
        /// </summary>
        protected ConnectionAdapter() {
            this.inner = null;
            return ;
        }

        /// <summary>
        /// Links the inner context back to this adapter as its successor and rejects an adapter
        /// passed as its own inner context. It also records once whether the inner context can
        /// execute queries directly.
        /// </summary>
        public ConnectionAdapter(IExecutionContext inner) {
            this.inner = inner;
            this.inner.SetSuccessor(this);
            END.Check((!(true == (this.inner == null))), "You should pass data source instance to ExecModel c-tor");
            END.Check((!(true == (object.ReferenceEquals(this.inner, this)))), "When class is inherited, you cannot use \'this\' instance as argument value in c-tor. You should override ExecModel methods instead.");
            this.innerIsExecutor =  (this.inner is IQueryExecutor);
            return ;
        }

        private IExecutionContext inner;

        private ITableStore tableStore;

        private System.Boolean innerIsExecutor;

        private INode successor;

        /// <summary>
        /// Static checks for which statements this adapter can run locally.
        /// </summary>
        private sealed class SupportChecks {

            /// <summary>
            /// True only when the statement's operator compares equal to QueryOperator.Select.
            /// </summary>
            public static System.Boolean IsSetQuery(ExpressionContext context)
            {
                System.Boolean result = 0
                            == ((System.Enum)(context.GetContext().GetOperator())).CompareTo(QueryOperator.Select);
                return result;
            }

            /// <summary>
            /// Only plain selects and joins are accepted by Run.
            /// </summary>
            public static System.Boolean IsSupportedTerm(ISqlExpression query)
            {
                System.Boolean result = (query is SelectQuery)
                            || (query is JoinQuery);
                return result;
            }
        }
    }

    /// <summary>
    /// Leaf column node. When it has an expression (a constant or a parameter), Bind(batch)
    /// evaluates it once into a cached value. When it has none, GetValue reads the row list at
    /// rowIndex. The fixed, flagged, alias, group-by, order-by and modifier checks all ask the
    /// parent.
    /// </summary>
    internal abstract class ResultColumn
        : IRowItem
            , IContainerNode
            , INodeBase
            , IItemMatcher
            , INodeItem {

        protected ResultColumn(SqlExpression source, SqlExpression expression, System.String name, TableReference2 table, System.String label, System.String alias, INodeBase parent) {
            this.expression = expression;
            this.source = source;
            this.name = name;
            this.table = table;
            this.label = label;
            // Without an explicit alias the column takes its table's alias; with neither, the
            // alias is null.
            this.alias = (alias == null) ? ((table == null) ? null : table.GetAlias()) : alias;
            this.parent = parent;
        }

        public abstract System.Int32 GetFlags();

        public abstract void CopyFrom(IRowItem item);

        public abstract ERR.ColumnMap.ColumnEntry GetFunction();

        public abstract System.String GetAlias3();

        protected abstract ResultColumn CreateClone(System.Int32 flags, ERR.ColumnMap.ColumnEntry function);

        /// <summary>
        /// The subclass builds the clone with the new flags and function, then the cached value,
        /// both indexes, group index and source expression are copied over. The bound flag and
        /// column info are not copied, so the clone evaluates its expression again on its own
        /// Bind(batch).
        /// </summary>
        public IRowItem WithFunction(System.Int32 flags, ERR.ColumnMap.ColumnEntry function) {
            ResultColumn clone = this.CreateClone(flags, function);
            clone.value = this.value;
            clone.index = this.index;
            clone.groupIndex = this.groupIndex;
            clone.rowIndex = this.rowIndex;
            clone.source = this.source;
            IRowItem result = clone;
            return result;
        }

        /// <summary>
        /// Built with two empty strings, the given name, this column's label, and the type code and
        /// size supplied by Bind.
        /// </summary>
        private ColumnInfo CreateInfo(System.String columnName, System.Int32 typeCode, System.Int32 size) {
            ColumnInfo result = new ColumnInfo("", "", columnName, this.GetAlias2(), typeCode, size);
            return result;
        }

        /// <summary>
        /// Leaf columns keep no attached sources; the source is only set through the constructor,
        /// and DetachSource and ReleaseSource do nothing either.
        /// </summary>
        public void AttachSource(System.Object source) {
        }

        /// <summary>
        /// Matching is by reference to the source expression, so an equal but separate expression
        /// does not match, and null never matches.
        /// </summary>
        public System.Boolean MatchesSource(System.Object source) {
            System.Boolean result =  ((false == (source == null)) && (object.ReferenceEquals(this.source, source)));
            return result;
        }

        /// <summary>
        /// Stops at the first matching source; a null list gives false. The cursor is disposed on
        /// both exit paths.
        /// </summary>
        public System.Boolean MatchesAnySource(ResultList<System.Object> sources) {
            System.Object item = default(System.Object);
            System.Boolean result;
            if ((sources == null)) {
                result = false;
            }
            else {
                Cursor<System.Object> cursor = sources.GetCursor();
                try {
                    while (cursor.MoveNext()) {
                        item = cursor.Current;
                        if (this.MatchesSource(item)) {
                            result = true;
                            return result;
                        }
                    }
                }
                finally {
                    if ((false == (cursor == null))) {
                        ((System.IDisposable)cursor).Dispose();
                    }
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// True when the expression is a parameter reference; Bind uses this to choose between
        /// parameter lookup and evaluating a constant.
        /// </summary>
        public System.Boolean IsNull() {
            System.Boolean result = ParameterKind.IsParameter(this.expression);
            return result;
        }

        public SqlExpression GetRawValue() {
            SqlExpression result = this.source;
            return result;
        }

        protected void SetName(System.String name) {
            this.name = name;
            return ;
        }

        /// <summary>
        /// The table is always replaced, but the alias changes only when the new table has a
        /// non-empty alias. Example: alias "t1" and a new table with alias "" keeps "t1".
        /// </summary>
        public void SetBinding(TableReference2 table) {
            this.table = table;
            if ((true == (table == null))
                        || ((null == table.GetAlias())
                        || ((false == (table.GetAlias().Length > 0))))) {
            }
            else {
                this.alias = table.GetAlias();
            }
            return ;
        }

        public System.String GetName() {
            System.String result = this.name;
            return result;
        }

        public TableReference2 GetPosition() {
            TableReference2 result = this.table;
            return result;
        }

        public System.String GetAlias2() {
            System.String result = this.label;
            return result;
        }

        public System.String GetAlias() {
            System.String result = this.alias;
            return result;
        }

        /// <summary>
        /// With no parent, this and the other parent-based checks below return false.
        /// </summary>
        public System.Boolean IsFixed() {
            System.Boolean result = (false == (this.GetParent() == null))
                        && this.GetParent().IsFixed();
            return result;
        }

        public System.Boolean IsFlagged() {
            System.Boolean result = (false == (this.GetParent() == null))
                        && this.GetParent().IsFlagged();
            return result;
        }

        public System.Boolean HasAlias() {
            System.Boolean result = (false == (this.GetParent() == null))
                        && this.GetParent().HasAlias();
            return result;
        }

        /// <summary>
        /// True means the value comes from the expression rather than from the rows.
        /// </summary>
        public virtual System.Boolean HasSource() {
            System.Boolean result = false == (this.expression == null);
            return result;
        }

        public System.Boolean HasGroupBy() {
            System.Boolean result = (false == (this.GetParent() == null))
                        && this.GetParent().HasGroupBy();
            return result;
        }

        public System.Boolean HasOrderBy() {
            System.Boolean result = (false == (this.GetParent() == null))
                        && this.GetParent().HasOrderBy();
            return result;
        }

        public System.Boolean HasModifier() {
            System.Boolean result = (false == (this.GetParent() == null))
                        && this.GetParent().HasModifier();
            return result;
        }

        public INodeBase GetParent() {
            INodeBase result = this.parent;
            return result;
        }

        /// <summary>
        /// Needs a cached value from Bind or GetValue first; before that, value is null.
        /// </summary>
        public System.Object GetKey() {
            System.Object result = this.value.GetKey();
            return result;
        }

        public void ReleaseSource(System.Object source) {
        }

        private QueryParameter FindParameter(System.String parameterName, IResultBatch batch) {
            System.Collections.Generic.IList<QueryParameter> parameters = batch.GetRows();
            if ((true == (parameters == null))
                        || (0 == parameters.Count)) {
                throw new System.Exception("Parameters not assigned");
            }
            if ((true == (parameterName[0] == '@'))
                        || ((true == (parameterName[0] == '?'))
                        && ((true == (parameterName.Length > 1))))) {
                parameterName = StringUtil2.Substring(parameterName, 1);
            }
            foreach (QueryParameter parameter in parameters) {
                System.String candidate = parameter.GetName();
                if ((true == (candidate[0] == '@'))
                            || ((true == (candidate[0] == '?'))
                            && ((true == (candidate.Length > 1))))) {
                    candidate = StringUtil2.Substring(candidate, 1);
                }
                if (StringUtil.EqualsIgnoreCase(parameterName, candidate)) {
                    QueryParameter result = parameter;
                    return result;
                }
            }
            throw new System.Exception(("Parameter \'" + (parameterName + "\' not found")));
        }

        public void DetachSource(System.Object source) {
        }

        /// <summary>
        /// Runs its body only on the first call for an instance, so a column evaluates its
        /// expression or parameter once and later batches reuse that value. For a parameter, the
        /// expression is treated as a ColumnDefinition2, and the parameter's value and text become
        /// the cached marker. The column info takes the parameter's name and type and the length of
        /// the marker's text as its size.
        /// </summary>
        public virtual void Bind(IResultBatch batch) {
            if ((false == this.bound)) {
                if ((true == this.HasSource())) {
                    if ((true == this.IsNull())) {
                        ColumnDefinition2 definition = ((ColumnDefinition2)(this.expression));
                        System.String parameterName = definition.GetParameterName();
                        QueryParameter parameter = this.FindParameter(parameterName, batch);
                        NullMarker marker = new NullMarker(parameter.GetValue(), parameter.GetText());
                        this.value = marker;
                        System.String text = marker.ToString();
                        this.columnInfo = this.CreateInfo(parameter.GetName(), parameter.GetTypeCode(), text.Length);
                    }
                    else {
                        // A constant is wrapped according to its data type: Boolean as bool,
                        // DateTime as cached text, Double as double, String as text, Null as the
                        // shared null marker, and anything else as the raw value. A null raw value
                        // stays null inside the marker.
                        DataValue data = this.expression.Evaluate();
                        System.String text = data.GetText("<null>");
                        if ((true == (data.GetDataType() == ParameterDirection2.Boolean))) {
                            this.value = new NullMarker(( (true == (null == data.GetRawValue())) ?((System.Object)(null)) :data.GetBool(false)), text);
                        }
                        else if ((true == (data.GetDataType() == ParameterDirection2.DateTime))) {
                            this.value = new NullMarker(( (true == (null == data.GetRawValue())) ?((System.Object)(null)) :data.GetCachedText(null)), text);
                        }
                        else if ((true == (data.GetDataType() == ParameterDirection2.Double))) {
                            this.value = new NullMarker(( (true == (null == data.GetRawValue())) ?((System.Object)(null)) :data.GetDouble(0d)), text);
                        }
                        else if ((true == (data.GetDataType() == ParameterDirection2.Null))) {
                            this.value = NullMarker.Null;
                        }
                        else if ((true == (data.GetDataType() == ParameterDirection2.String))) {
                            this.value = new NullMarker(data.GetText(null), text);
                        }
                        else {
                            this.value = new NullMarker(data.GetRawValue(), text);
                        }
                        // Without a label the display text becomes the column name. Example: an
                        // unlabelled constant whose text is "abc" gets name "abc" and size 3.
                        System.String columnName = this.GetAlias2();
                        if ((true == (columnName == null))
                                    || (0 == columnName.Length)) {
                            columnName = text;
                        }
                        this.columnInfo = this.CreateInfo(columnName, data.GetTypeCode(), text.Length);
                    }
                }
                // The pseudo-column flag can only be switched on here, when the column info's
                // ISPSEUDOCOLUMN attribute equals "true" ignoring case. A flag already set stays
                // set.
                this.pseudoColumn =  (((false == this.pseudoColumn) && ( (false == (this.columnInfo == null)) ?StringUtil.EqualsIgnoreCase(this.columnInfo.GetAttribute("ISPSEUDOCOLUMN"), "true") :false)) ?true :this.pseudoColumn);
            }
            // Set even for row-based columns, so any later Bind(batch) on this instance does
            // nothing.
            this.bound = true;
            return ;
        }

        /// <summary>
        /// A pseudo-column, or a row-based column, with no row index yields NullMarker.Null. A
        /// row-based column reads rows at rowIndex and caches it, so GetKey, CompareValue and
        /// IsNullValue then reflect the last row read. An expression-based column returns its value
        /// from Bind.
        /// </summary>
        public virtual INodeItem GetValue(INodeList rows) {
            INodeItem result;
            if ((true == this.IsPseudoColumn())
                        && (0 > this.rowIndex)) {
                result = NullMarker.Null;
            }
            else if ((false == this.HasSource())
                        && (false == (this.rowIndex >= 0))) {
                result = NullMarker.Null;
            }
            else {
                if ((false == this.HasSource())) {
                    this.value = rows.GetAt(this.rowIndex);
                }
                result = this.value;
            }
            return result;
        }

        /// <summary>
        /// Uses index rather than rowIndex and returns plain null, not NullMarker.Null, when index
        /// is negative, rows is null or index is past the end. Example: index 3 over three rows
        /// gives null.
        /// </summary>
        public virtual INodeItem GetOtherValue(INodeList rows) {
            INodeItem result = (0 > this.index) || ((null == rows) || (rows.Count <= this.index)) ?((INodeItem)(null)) :rows.GetAt(this.index);
            return result;
        }

        /// <summary>
        /// A missing value sorts before any non-null other (-2147483647), a present value sorts
        /// after a null other (int.MaxValue), and two nulls are equal. Otherwise the cached value
        /// does the comparison.
        /// </summary>
        public System.Int32 CompareValue(INodeItem other)
        {
            System.Int32 result = ((null == this.value)) ?((null == other)) ?0 :(-2147483647) :((null == other)) ?int.MaxValue :this.value.CompareValue(other);
            return result;
        }

        public void SetIndex2(System.Int32 rowIndex) {
            this.rowIndex = rowIndex;
            return ;
        }

        public System.Int32 GetIndex2() {
            System.Int32 result = this.rowIndex;
            return result;
        }

        public void SetIndex(System.Int32 index) {
            this.index = index;
            return ;
        }

        public System.Int32 GetIndex() {
            System.Int32 result = this.index;
            return result;
        }

        /// <summary>
        /// With a parent, the group index goes to the parent and this column's own field stays
        /// unchanged; it is stored locally only when there is no parent.
        /// </summary>
        public void SetGroupIndex(System.Int32 groupIndex) {
            if ((false == (this.GetParent() == null))) {
                this.GetParent().SetGroupIndex(groupIndex);
            }
            else {
                this.groupIndex = groupIndex;
            }
            return ;
        }

        public System.Int32 GetGroupIndex() {
            System.Int32 result = this.groupIndex;
            return result;
        }

        /// <summary>
        /// No cached value yet also counts as null.
        /// </summary>
        public System.Boolean IsNullValue()
        {
            System.Boolean result = true == (this.value == null)
                        || this.value.IsNullValue();
            return result;
        }

        public System.Int32 GetTypeCode()
        {
            // Before a value is cached, the shared null value's type code is reported.
            System.Int32 result = (null == this.value) ?SortUtil.NullValue.Instance.GetTypeCode() :this.value.GetTypeCode();
            return result;
        }

        public virtual void Bind(IContainerNode parent, IContainerNode operand) {
        }

        public virtual ResultList<IContainerNode> GetChildren() {
            ResultList<IContainerNode> result = default(ResultList<IContainerNode>);
            return result;
        }

        /// <summary>
        /// Compares name and table alias ignoring case; both columns need a non-null table.
        /// </summary>
        public virtual System.Boolean Equals(IRowItem other) {
            System.Boolean result = StringUtil.EqualsIgnoreCase(this.GetName(), other.GetName())
                        && StringUtil.EqualsIgnoreCase(this.GetPosition().GetAlias(), other.GetPosition().GetAlias());
            return result;
        }

        public System.String GetDisplayName()
        {
            System.String result = this.GetName();
            return result;
        }

        public SqlExpression GetValue() {
            SqlExpression result = this.expression;
            return result;
        }

        public INodeBase[] GetSelfArray() {
            INodeBase[] result;
            INodeBase[] items = new INodeBase[1];
            items[0x00] = this;
            result = items;
            return result;
        }

        /// <summary>
        /// Needs column info from Bind or SetItem; the ordinal is passed to the ColumnInfo copy.
        /// </summary>
        public virtual ColumnInfo CloneColumnInfo(System.Int32 ordinal) {
            ColumnInfo result = new ColumnInfo(ordinal, this.columnInfo);
            return result;
        }

        /// <summary>
        /// A "*" placeholder takes its concrete name and label from the info. The rebuilt info then
        /// keeps the schema details from info but uses this column's table name, alias, name and
        /// label. The column's table must be set, since its name is read.
        /// </summary>
        public void SetItem(System.Int32 rowIndex, ColumnInfo info) {
            if ((true == StringUtil.EqualsIgnoreCase(this.GetName(), "*"))) {
                this.name = info.GetColumnName();
                this.label = info.GetColumnLabel();
            }
            this.rowIndex = rowIndex;
            this.columnInfo = new ColumnInfo(info.GetCatalog(), info.GetSchema(), info.GetBaseTable(), info.GetBaseColumn(), this.GetPosition().GetTableName(), this.GetAlias(), this.GetDisplayName(), this.GetAlias2(), info.GetDataType(), info.GetSize(), info.GetPrecision(), info.GetScale(), info.GetDefault(), info.GetDescription(), info.GetTypeName(), info.IsNullable(), info.IsKey(), info.IsReadOnly(), info.IsAutoIncrement(), info.IsUnique(), info.IsHidden(), info.IsComputed(), info.GetAttributes());
            return ;
        }

        public virtual System.Boolean IsPseudoColumn() {
            System.Boolean result = this.pseudoColumn;
            return result;
        }

        public void SetPseudoColumn(System.Boolean value) {
            this.pseudoColumn = value;
            return ;
        }

        /// <summary>
        /// Shared table name and alias for constant columns.
        /// </summary>
        public static System.String ConstMarker = "@Const@";

        private INodeBase parent;

        private INodeItem value;

        private SqlExpression expression;

        private System.String name;

        private System.String label;

        private System.String alias;

        private TableReference2 table;

        private ColumnInfo columnInfo;

        private SqlExpression source;

        /// <summary>
        /// -1 means no row position; GetValue then returns NullMarker.Null for row-based columns.
        /// </summary>
        private System.Int32 rowIndex = -1;

        /// <summary>
        /// Position used by GetOtherValue; -1 makes it return null.
        /// </summary>
        private System.Int32 index = -1;

        private System.Int32 groupIndex = -1;

        private System.Boolean bound = false;

        private System.Boolean pseudoColumn = false;
    }

    /// <summary>
    /// Adds flags and a column-map function entry to ResultColumn; clones made through WithFunction
    /// carry both.
    /// </summary>
    internal class TableColumn
        : ResultColumn {

        public override System.Int32 GetFlags() {
            System.Int32 result = this.flags;
            return result;
        }

        /// <summary>
        /// Fixed items are ignored. An item with the same flags is reported as a duplicate column
        /// through ERR.ThrowDuplicateColumn. Otherwise this column takes the item's flags, name and
        /// table, and keeps its own alias when the item's table has none.
        /// </summary>
        public override void CopyFrom(IRowItem item) {
            if ((false == item.IsFixed())) {
                if ((true ==  (this.flags == item.GetFlags()))) {
                    ERR.ThrowDuplicateColumn(this.GetName(), this.GetPosition());
                }
                this.flags = item.GetFlags();
                this.SetName(item.GetName());
                this.SetBinding(item.GetPosition());
            }
            return ;
        }

        public override ERR.ColumnMap.ColumnEntry GetFunction() {
            ERR.ColumnMap.ColumnEntry result = this.function;
            return result;
        }

        /// <summary>
        /// Example: name Price and label Cost give "[Price] AS [Cost]"; without a label only
        /// "[Price]".
        /// </summary>
        public override System.String GetAlias3() {
            SqlBuilder builder = new SqlBuilder();
            builder.Append("[").Append(this.GetName()).Append("]");
            System.String result;
            if ((false == StringUtil.IsNullOrEmpty(this.GetAlias2()))) {
                builder.Append(" AS [").Append(this.GetAlias2()).Append("]");
            }
            result = builder.ToString();
            return result;
        }

        public override System.String ToString()
        {
            System.String result;
            // Produces "<name:table:alias>", with the table written through its own ToString.
            System.Object[] parts = new System.Object[] {"<",this.GetName(),":",this.GetPosition(),":",this.GetAlias(),">"};
            result = System.String.Concat(parts);
            return result;
        }

        protected override ResultColumn CreateClone(System.Int32 flags, ERR.ColumnMap.ColumnEntry function)
        {
            ResultColumn result = new TableColumn(flags, function, this);
            return result;
        }

        /// <summary>
        /// Source and name come from the named expression and the label from its Alias(); passing a
        /// null alias makes the base use the table's alias. The pseudo-column flag comes from the
        /// bound table info's ISPSEUDOCOLUMN attribute when a binding exists.
        /// </summary>
        public TableColumn(NamedExpression expression, INodeBase parent, TableReference2 table)
            : 
                this(expression, expression.Source(), expression.Name(), table, expression.Alias(), ((System.String)(null)), parent) {
            ColumnBinding binding = expression.GetBinding();
            if ((false == (binding == null))) {
                ColumnInfo info = binding.GetTable();
                if ((false == (info == null))) {
                    this.SetPseudoColumn(StringUtil.EqualsIgnoreCase(info.GetAttribute("ISPSEUDOCOLUMN"), "true"));
                }
            }
        }

        /// <summary>
        /// Copies identity, expression and table data from the item, then its index, group index
        /// (forwarded to a parent if there is one) and pseudo-column flag, and stores the new
        /// function and flags.
        /// </summary>
        protected TableColumn(System.Int32 flags, ERR.ColumnMap.ColumnEntry function, IRowItem item)
            : 
                this(item.GetRawValue(), item.GetValue(), item.GetName(), item.GetPosition(), item.GetAlias2(), item.GetAlias(), ((INodeBase)(item)).GetParent()) {
            this.SetIndex(item.GetIndex());
            this.SetGroupIndex(item.GetGroupIndex());
            this.function = function;
            this.flags = flags;
            this.SetPseudoColumn(item.IsPseudoColumn());
        }
        /// <summary>
        /// -1 until CopyFrom or the cloning constructor sets it; CopyFrom compares flags to detect
        /// duplicates.
        /// </summary>
        private System.Int32 flags = -1;

        protected TableColumn(SqlExpression source, SqlExpression expression, System.String name, TableReference2 table, System.String label, System.String alias, INodeBase parent)
            : 
                base(source, expression, name, table, label, alias, parent) {
        }
        private ERR.ColumnMap.ColumnEntry function;
    }

    /// <summary>
    /// Constant columns all share one static table and use ConstMarker as their alias. The
    /// definition serves as both source and expression, and the name is empty, so Bind names the
    /// column from its label or the constant's text.
    /// </summary>
    internal class ConstantColumn
        : TableColumn {

        internal ConstantColumn(ColumnDefinition2 definition, INodeBase parent, System.String label)
            : 
                this(definition, parent, "", label) {
        }
        private static TableReference2 constantTable = new TableReference2(ResultColumn.ConstMarker);

        protected ConstantColumn(SqlExpression expression, INodeBase parent, System.String name, System.String label)
            : 
                base(expression, expression, name, constantTable, label, ResultColumn.ConstMarker, parent) {
        }

        private ConstantColumn(System.Int32 flags, ERR.ColumnMap.ColumnEntry function, ConstantColumn original)
            : 
                base(flags, function, original) {
        }
        protected override ResultColumn CreateClone(System.Int32 flags, ERR.ColumnMap.ColumnEntry function)
        {
            ResultColumn result = new ConstantColumn(flags, function, this);
            return result;
        }
    }

    /// <summary>
    /// Grouping and ordering node whose values and children all come from an IRowKey created on the
    /// first Bind(parent, operand). It records whether the group-by and order-by lists are
    /// non-empty and a direction per order item, and reports int.MaxValue for both of its indexes.
    /// </summary>
    internal sealed class GroupNode
        : NodeBase2
            , INodeBase
            , IItemMatcher {

        public ExpressionList<IOrderItem> GetOrderItems() {
            ExpressionList<IOrderItem> result = this.orderItems;
            return result;
        }

        public override ResultList<IContainerNode> GetChildren() {
            ResultList<IContainerNode> result = this.groupKey.GetChildren();
            return result;
        }

        protected override ColumnInfo CreateColumnInfo() {
            ColumnInfo result = null;
            return result;
        }

        /// <summary>
        /// The key is created once; later calls bind more operands into the same key. Bind(batch),
        /// GetValue, GetOtherValue, HasSource, GetChildren and GetSelfArray all need this to have
        /// run.
        /// </summary>
        public override void Bind(IContainerNode parent, IContainerNode operand) {
            if ((true == (this.groupKey == null))) {
                this.groupKey = new IRowKey(this.GetDisplayName(), this, this.hasGroups, this.directions);
            }
            this.groupKey.Bind(parent, operand);
            return ;
        }

        public override void Bind(IResultBatch batch) {
            this.groupKey.Bind(batch);
            return ;
        }

        public override INodeItem GetValue(INodeList rows) {
            INodeItem result = this.groupKey.GetValue(rows);
            return result;
        }

        public override INodeItem GetOtherValue(INodeList rows) {
            INodeItem result = this.groupKey.ResolveValue(rows, false);
            return result;
        }

        public override System.Boolean HasSource() {
            System.Boolean result = this.groupKey.HasSource();
            return result;
        }

        public override System.Boolean HasGroupBy() {
            System.Boolean result = this.hasGroups;
            return result;
        }

        public override System.Boolean HasOrderBy() {
            System.Boolean result = this.hasOrders;
            return result;
        }

        public override System.String GetAlias2() {
            System.String result = null;
            return result;
        }

        public override System.String GetAlias() {
            System.String result = null;
            return result;
        }

        public override System.Int32 GetIndex() {
            System.Int32 result = 0x7fffffff;
            return result;
        }

        public override System.Int32 GetGroupIndex() {
            System.Int32 result = 0x7fffffff;
            return result;
        }

        /// <summary>
        /// Finds the item by reference and moves its first occurrence to position 0. It does
        /// nothing when the key has not been built or the item is absent.
        /// </summary>
        internal void MoveToFront(IRowItem item) {
            if ((true == (this.groupKey == null))) {
                return ;
            }
            for (System.Int32 position = 0; position < this.groupKey.GetCount(); position++) {
                INodeItem candidate = this.groupKey.GetAt(position);
                if ((true == (object.ReferenceEquals(candidate, item)))) {
                    INodeItem moved = this.groupKey.GetAt(position);
                    this.groupKey.RemoveAt(position);
                    this.groupKey.InsertAt(0x00, moved);
                    break;
                }
            }
        }

        public override INodeBase[] GetSelfArray() {
            INodeBase[] result = this.groupKey.GetSelfArray();
            return result;
        }

        /// <summary>
        /// Example: ORDER BY a DESC, b gives directions [-1, 1]. Order items are attached as
        /// sources before the group expressions.
        /// </summary>
        public GroupNode(ExpressionList<SqlExpression> groupExpressions, ExpressionList<IOrderItem> orderItems)
            : 
                base("GROUP", null) {
            this.hasGroups = (false == (groupExpressions == null))
                        && (groupExpressions.GetCount() > 0);
            this.hasOrders = (false == (orderItems == null))
                        && (orderItems.GetCount() > 0);
            this.orderItems = orderItems;
            if ((true == this.hasOrders)) {
                this.directions = new System.Int32[orderItems.GetCount()];
                System.Int32 position = 0;
                ListEnumerator<IOrderItem> orders = orderItems.GetEnumerator();
                try {
                    while (orders.MoveNext()) {
                        IOrderItem order = orders.Current;
                        this.directions[position++] =  order.GetDirection().Equals(ExpressionKind.Descending) ?(-1) :1;
                    }
                }
                finally {
                    if ((false == (orders == null))) {
                        ((System.IDisposable)orders).Dispose();
                    }
                }
            }
            if ((true == this.hasOrders)) {
                ListEnumerator<IOrderItem> orders = this.orderItems.GetEnumerator();
                try {
                    while (orders.MoveNext()) {
                        this.AttachSource(orders.Current);
                    }
                }
                finally {
                    if ((false == (orders == null))) {
                        ((System.IDisposable)orders).Dispose();
                    }
                }
            }
            if ((true == this.hasGroups)) {
                ListEnumerator<SqlExpression> groups = groupExpressions.GetEnumerator();
                try {
                    while (groups.MoveNext()) {
                        this.AttachSource(groups.Current);
                    }
                }
                finally {
                    if ((false == (groups == null))) {
                        ((System.IDisposable)groups).Dispose();
                    }
                }
            }
        }

        private System.Int32[] directions;

        private System.Boolean hasOrders;

        private System.Boolean hasGroups;

        private ExpressionList<IOrderItem> orderItems;

        private IRowKey groupKey;
    }

    /// <summary>
    /// SortedDictionary with helper names. Lookup uses the indexer, so a missing key throws
    /// KeyNotFoundException. Replace removes and then adds, so it works whether or not the key
    /// exists.
    /// </summary>
    internal class SortedMap<TKey, TValue>
        : System.Collections.Generic.SortedDictionary<TKey, TValue> {

        public TValue Lookup(TKey key) {
            TValue result = this[key];
            return result;
        }

        public void Replace(TKey key, TValue value) {
            this.Remove(key);
            this.Add(key, value);
            return ;
        }

        public System.Int32 GetKeyCount() {
            System.Int32 result = this.Keys.Count;
            return result;
        }

        public SortedMap() {
        }

        public SortedMap(System.Collections.Generic.IComparer<TKey> comparer)
            : 
                base(comparer) {
        }
    }

    /// <summary>
    /// Maps row keys to row lists. A null key stands for the shared NullKey, and the first list
    /// added for a key is kept.
    /// </summary>
    internal class ObjectMap
        : SortedMap<IRowKey, INodeList> {

        public ObjectMap()
            : 
                base(new ObjectMap.NodeComparer()) {
        }

        public void AddIfAbsent(IRowKey key, INodeList rows) {
            if ((true == (key == null))) {
                key = ObjectMap.nullKey;
            }
            if ((false ==  this.ContainsKey(key))) {
                this.Replace(key, rows);
            }
            return ;
        }

        public INodeList Find(IRowKey key) {
            INodeList result;
            if ((true == (key == null))) {
                key = ObjectMap.nullKey;
            }
            // Asserts through END.RequireTrue that the key exists before reading it.
            END.RequireTrue(this.ContainsKey(key));
            result = this.Lookup(key);
            return result;
        }
        private static IRowKey nullKey = new ObjectMap.NullKey();
        /// <summary>
        /// Sentinel used in place of null keys; its hash code is always 0.
        /// </summary>
        private sealed class NullKey
            : IRowKey {

            public override System.Int32 GetHashCode()
            {
                System.Int32 result = 0;
                return result;
            }

            public NullKey()
                : 
                    base("pseudonull", ((INodeBase)(null))) {
            }
        }

        public sealed class NodeComparer : System.Collections.Generic.IComparer<IRowKey> {

            /// <summary>
            /// A null left sorts before a non-null right (-2147483647) and two nulls are equal. Any
            /// non-null left decides through its own CompareTo, even when right is null.
            /// </summary>
            public System.Int32 Compare(IRowKey left, IRowKey right)
            {
                System.Int32 result = ((null == left)) ?((null == right)) ?0 :(-2147483647) :left.CompareTo(right);
                return result;
            }
        }
    }

    internal class CaseInsensitiveComparer
        : System.Collections.Generic.IComparer<System.String> {

        public System.Int32 Compare(System.String left, System.String right)
        {
            // String.Compare with ignoreCase true compares using the current culture.
            System.Int32 result = System.String.Compare(left, right, true);
            return result;
        }
    }

    /// <summary>
    /// Groups row lists by an outer integer key, and inside each group by a combined position: row
    /// index plus batch index times 10,000,000. Example: row 42 of batch 3 gives 30000042.
    /// Positions stay distinct only while row indexes are below 10,000,000.
    /// </summary>
    internal class NestedDictionary
        : System.Collections.Generic.Dictionary<System.Int32, System.Collections.Generic.Dictionary<System.Int32, INodeList>> {

        public void AddEntry(System.Int32 key, INodeList rows)
        {
            System.Int32 innerKey = rows.GetRowIndex()
                        + (rows.GetBatchIndex() * 10000000);
            System.Collections.Generic.Dictionary<System.Int32,INodeList> entries;
            if ((true == this.ContainsKey(key))) {
                entries = this[key];
                // A position already stored under this key is left as it is, so the first row list
                // wins.
                if ((true == entries.ContainsKey(innerKey))) {
                    return ;
                }
            }
            else {
                entries = new System.Collections.Generic.Dictionary<System.Int32,INodeList>();
                this.Add(key, entries);
            }
            entries.Add(innerKey, rows);
        }

        /// <summary>
        /// Flattens every group into one list, in the dictionaries' enumeration order.
        /// </summary>
        public ResultList<INodeList> GetAllValues()
        {
            ResultList<INodeList> values = new ResultList<INodeList>();
            foreach (System.Collections.Generic.Dictionary<System.Int32,INodeList> entries in this.Values) {
                foreach (INodeList rows in entries.Values) {
                    values.Add(rows);
                }
            }
            ResultList<INodeList> result = values;
            return result;
        }
    }

    /// <summary>
    /// Logical negation node. Its alias comes from the referenced table, and it reports itself as
    /// fixed.
    /// </summary>
    internal class NotNode
        : ExpressionWrapper
            , INodeBase
            , IItemMatcher {

        protected override INodeItem TransformValue(INodeItem value)
        {
            // Only a value equal to BoolValues.True becomes False; anything else, including null
            // markers, becomes True.
            INodeItem result = value.Equals(BoolValues.True) ?BoolValues.False :BoolValues.True;
            return result;
        }

        public override System.Boolean IsFixed()
        {
            System.Boolean result = true;
            return result;
        }

        public override System.Boolean IsFlagged()
        {
            // Flagged when either the parent chain or this node's own flag says so.
            System.Boolean result = base.IsFlagged() || this.flagged;
            return result;
        }

        public override System.Boolean HasAlias()
        {
            System.Boolean result = false == (this.alias == null)
                        || base.HasAlias();
            return result;
        }

        public override System.String GetAlias()
        {
            System.String result = this.alias;
            return result;
        }

        /// <summary>
        /// Alternate values are negated the same way as primary ones.
        /// </summary>
        protected override INodeItem TransformAlternate(INodeItem value)
        {
            INodeItem result = this.TransformValue(value);
            return result;
        }

        protected override ColumnInfo CreateColumnInfo()
        {
            ColumnInfo result = null;
            return result;
        }


        /// <summary>
        /// Records the condition as source; the alias is the referenced table's alias, or null when
        /// there is no alias reference or table.
        /// </summary>
        public NotNode(NotCondition condition, INodeBase parent, AliasRef aliasRef, System.Boolean flagged)
            : 
                base("NOT", parent) {
            this.flagged = flagged;
            this.AttachSource(condition);
            TableReference2 table = (true == (null == aliasRef)) ?((TableReference2)(null)) :aliasRef.GetTable();
            this.alias = (true == (null == table)) ?((System.String)(null)) :table.GetAlias();
        }

        private System.Boolean flagged;

        private System.String alias;
    }
}
