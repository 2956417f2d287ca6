/*
 * Base for column bindings whose value comes from running a sub-query. It compiles the sub-query
 * source through a connection factory, executes it, validates and converts the reader through
 * subclass hooks, and caches the resulting value. PlanSubQuery drops the cache on each call for
 * correlated plans but reuses it for uncorrelated ones. BuildOperator copies the plan through the
 * subclass's CreateOperator. Result-column metadata comes from CreateResult and
 * CreateFallbackResult, and a generic column of type 16 is used when no descriptor is available or
 * the fallback throws.
 */
namespace QueryRewriting {
    using System;

    internal abstract class SubQueryPlanBase : ColumnBinding {
        private ColumnReference column;

        private IConnectionFactory factory;

        private IExecutionContext executionContext;

        /// <summary>
        /// Last converted result; null until the first execution, and again after ClearCurrentPlan
        /// or a correlated PlanSubQuery.
        /// </summary>
        private IDataValue cachedValue;

        private string name;

        private bool isUncorrelated = false;

        private bool isVolatile;

        private DbObject subQuery;

        protected abstract BoundColumnNode CreateOperator(ColumnReference column, string name, IFieldSet owner, bool isVolatile, IConnectionFactory factory, IExecutionContext context);

        protected abstract bool IsValidResult(DataReaderWrapper result);

        protected abstract IDataValue ChooseResultPlan(DataReaderWrapper result);

        internal SubQueryPlanBase(ColumnReference column, string name, IFieldSet owner, bool isVolatile, bool isUncorrelated, IConnectionFactory factory, IExecutionContext context) : base(column, owner, name, name) {
            this.column = column;
            // Starts from the executor that the given factory creates and follows its source chain
            // to the first IConnectionFactory.
            IDataSource source = factory.CreateExecutor();
            try {
                // When the walk fails or no factory is found in the chain, the factory passed in
                // is used.
                while (source != null && !(source is IConnectionFactory)) {
                    source = source.GetSourceChain();
                }
            } catch (Exception) {
                source = null;
            }
            this.factory = (source == null) ? factory : ((IConnectionFactory)source);
            this.executionContext = context;
            this.name = name;
            this.isUncorrelated = isUncorrelated;
            this.isVolatile = isVolatile;
        }

        private ErrorInfo CreateDefaultColumn(int ordinal, int type) {
            ErrorInfo info = new ErrorInfo(ordinal, "", "", this.JO(), this.JO(), this.name, this.name, type, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return info;
        }

        /// <summary>
        /// A null descriptor yields the generic column; otherwise the subclass decides through
        /// CreateRowResult.
        /// </summary>
        protected ErrorInfo CreateResult(int ordinal, ColumnDescriptor descriptor) {
            if (descriptor == null) {
                return this.CreateDefaultColumn(ordinal, 16);
            }
            return this.CreateRowResult(ordinal, descriptor, this.name);
        }

        protected virtual ErrorInfo CreateRowResult(int ordinal, ColumnDescriptor descriptor, string name) {
            // Schema names for which IdentifierUtils.j holds become empty strings before the
            // column is built.
            string schema = IdentifierUtils.j(descriptor.GetSchemaName()) ? "" : descriptor.GetSchemaName();
            string baseSchema = IdentifierUtils.j(descriptor.GetBaseSchemaName()) ? "" : descriptor.GetBaseSchemaName();
            ErrorInfo info = ErrorInfo.FromErrorData(ordinal, schema, baseSchema, name, name, descriptor);
            return info;
        }

        protected virtual ErrorInfo CreateFallbackResult(int ordinal, int type) {
            ErrorInfo info = this.CreateDefaultColumn(ordinal, 16);
            return info;
        }

        protected virtual ISessionChannel CompileSubQuery(SourceItem source, SubQueryHolder holder) {
            ISessionChannel channel = this.factory.CreateExecutableStatement(this.executionContext.GetStatement(), new QueryDefinition(source), null, holder);
            ISessionChannel result = channel;
            return result;
        }

        /// <summary>
        /// The base never forces a new execution, so a cached value is reused until it is cleared.
        /// </summary>
        protected virtual bool ShouldRecompute(bool recompute) {
            bool result = false;
            return result;
        }

        protected virtual DataReaderWrapper ExecuteSubQuery(bool recompute, int mode) {
            // The compiled text is kept in subQuery for the trace message and for the error text
            // if validation fails.
            ISessionChannel channel = this.CompileOwnSubQuery();
            this.subQuery = channel.GetSelectSpec().k().j();
            ErrorSink sink = ExecutionModel.GetStatementState(this.executionContext.GetStatement());
            sink.WriteTraceMessage(TraceMessage.CreatePlain("Preparing to execute correlated or scalar sub-query:\n\t" + this.subQuery), default(TraceSeverity));
            // mode is passed through to execution; ScalarSubQueryPlan substitutes its own value by
            // overriding this method.
            DataReaderWrapper result = this.factory.ExecuteRecursive(channel, mode, false);
            // A result the subclass rejects aborts with an error that includes the formatted
            // sub-query.
            if (!this.CheckResult(result)) {
                CodeContext formatter = CodeContext.N();
                string text = formatter.bH(this.subQuery);
                throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("Unsupported or wrong sub-query: " + text));
            }
            return result;
        }

        protected IExecutionContext GetPlanContext() {
            IExecutionContext context = this.executionContext;
            return context;
        }

        protected IDataValue GetCachedPlan(bool recompute) {
            if ((this.cachedValue != null) && !this.ShouldRecompute(recompute)) {
                return this.cachedValue;
            }
            // The cache is emptied before running, so a failed execution leaves no stale value
            // behind.
            this.cachedValue = null;
            DataReaderWrapper result = null;
            try {
                result = this.ExecuteSubQuery(recompute, this.executionContext.GetOptions());
                this.cachedValue = this.ConvertResult(result);
                return this.cachedValue;
            } finally {
                // Runs even when conversion throws; pK is skipped only when ShouldBypassCache
                // returns true.
                if ((result != null) && !this.ShouldBypassCache()) {
                    result.pK();
                }
            }
        }

        public virtual bool ShouldBypassCache() {
            bool result = false;
            return result;
        }

        public override int GetCostEstimate() {
            // Reports -99 while nothing is cached, and otherwise the cached value's GetUnsetIndex.
            int estimate = this.cachedValue != null ? this.cachedValue.GetUnsetIndex() : -99;
            return estimate;
        }

        public override bool NeedsRecheck() {
            // A new evaluation is needed when wS() gives a field set with side effects or when the
            // plan was built volatile.
            bool result = ((this.wS() != null) && this.wS().HasSideEffects()) || this.isVolatile;
            return result;
        }

        public override void ReplaceDelta(IFieldValue oldValue, IFieldValue newValue) {
        }

        public override ValueList<IFieldValue> GetDeltas() {
            ValueList<IFieldValue> result = (ValueList<IFieldValue>)null;
            return result;
        }

        public override bool IsSupported() {
            bool result = true;
            return result;
        }

        public override int CompareSource(IDataValue other, IExecutionContext context) {
            try {
                // Returns 0 only when both plans return the same bX() object; anything else,
                // including an exception, gives -1.
                return ((other is SubQueryPlanBase) && (this.bX() == ((SubQueryPlanBase)other).bX())) ? 0 : -1;
            } catch (Exception) {
                return -1;
            }
        }

        /// <summary>
        /// Forces the next GetCachedPlan call to execute again.
        /// </summary>
        public override void ClearCurrentPlan() {
            this.cachedValue = null;
        }

        public override void ApplyPlanContext(IExecutionContext context) {
        }

        public override IDataValue PlanSubQuery(IRowList2 rows) {
            // Correlated plans drop the cache so that each call executes again; uncorrelated plans
            // execute once and reuse the value.
            if (!this.isUncorrelated) {
                this.cachedValue = null;
            }
            IDataValue value = this.GetCachedPlan(false);
            return value;
        }

        public override IDataValue ExecutePlanRequest(IRowList2 rows) {
            IDataValue value = this.PlanSubQuery(rows);
            return value;
        }

        protected override BoundColumnNode BuildOperator() {
            // Passes the stored settings to the subclass, which builds a fresh plan of its own
            // type.
            BoundColumnNode node = this.CreateOperator(this.column, this.name, this.wS(), this.isVolatile, this.factory, this.executionContext);
            return node;
        }

        /// <summary>
        /// Exceptions from CreateFallbackResult are swallowed, and a null or failed fallback gives
        /// the generic column of type 16.
        /// </summary>
        public override ErrorInfo CreateResultOrFallback(int ordinal, int type) {
            ErrorInfo info = null;
            try {
                info = this.CreateFallbackResult(ordinal, type);
            } catch (Exception) {
            }
            ErrorInfo result = (info == null) ? this.CreateDefaultColumn(ordinal, 16) : info;
            return result;
        }

        private ISessionChannel CompileOwnSubQuery() {
            // Compiles the plan column's own source with no holder; CorrelatedPlan's override may
            // supply its item holder instead.
            ISessionChannel channel = this.CompileSubQuery(this.column.i(), null);
            return channel;
        }

        private bool CheckResult(DataReaderWrapper result) {
            bool valid = this.IsValidResult(result);
            return valid;
        }

        private IDataValue ConvertResult(DataReaderWrapper result) {
            IDataValue value = this.ChooseResultPlan(result);
            return value;
        }
    }
}
