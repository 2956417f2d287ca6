/*
 * Evaluates a scalar sub-query, returning its single value or null and raising a cardinality error
 * when a further row appears. The execution mode comes from the fetchMode field rather than from
 * the caller's argument. This lets CreateFallbackResult run the query once in mode 2 just to learn
 * the result column's descriptor.
 */
namespace QueryRewriting {
    internal sealed class ScalarSubQueryPlan : CorrelatedPlan {
        private bool singleRow;

        private ErrorInfo column;

        private int fetchMode;

        public ScalarSubQueryPlan(bool singleRow, ValueList<SubQueryItem> items, ColumnReference columnRef, string name, IFieldSet owner, bool isVolatile, IConnectionFactory factory, IExecutionContext context) : base(items, columnRef, name, owner, isVolatile, factory, context) {
            this.singleRow = singleRow;
            // Seeded from the context options, the same value that is restored after a fallback
            // run.
            this.fetchMode = context.GetOptions();
        }

        protected override BoundColumnNode CreateOperator(ColumnReference columnRef, string name, IFieldSet owner, bool isVolatile, IConnectionFactory factory, IExecutionContext context) {
            BoundColumnNode node = new ScalarSubQueryPlan(this.singleRow, this.CopySubQueries(), columnRef, name, owner, isVolatile, factory, context);
            return node;
        }

        protected override IDataValue ChooseResultPlan(DataReaderWrapper result) {
            // Only the first column is read; its descriptor sizes the value and later describes
            // the result column.
            ColumnDescriptor descriptor = result.pd()[0];
            bool hasRow = result.pV();
            IDataValue value = hasRow ? new ConstantCell(result.ln(0), descriptor.GetColumnSize(), this.GetPlanContext().IsEnabled()) : LiteralValue2.Null;
            // If pV() is still true after the value was taken, the cardinality error is thrown.
            if (result.pV()) {
                throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("Cardinality violation: scalar sub-query returns more than one row. " + CodeContext.N().bJ(this.bX())));
            }
            // The column descriptor is derived once, from the first successful evaluation.
            if (this.column == null) {
                this.column = this.CreateResult(-1, descriptor);
            }
            return value;
        }

        public override bool IsSingleRow() {
            return this.singleRow;
        }

        protected override ErrorInfo CreateFallbackResult(int ordinal, int type) {
            if (!this.IsSingleRow()) {
                return base.CreateFallbackResult(ordinal, type);
            }
            if (this.column == null) {
                try {
                    // Temporary mode for this run; the finally block restores the context's mode
                    // even when execution throws.
                    this.fetchMode = 2;
                    this.GetCachedPlan(false);
                } finally {
                    this.fetchMode = this.GetPlanContext().GetOptions();
                }
            }
            return this.CreateResult(ordinal, this.column);
        }

        protected override DataReaderWrapper ExecuteSubQuery(bool recompute, int mode) {
            DataReaderWrapper result = base.ExecuteSubQuery(recompute, this.fetchMode);
            return result;
        }

        protected override ErrorInfo CreateRowResult(int ordinal, ColumnDescriptor descriptor, string name) {
            ErrorInfo info = ErrorInfo.FromErrorData(ordinal, "", "", name, name, descriptor);
            return info;
        }
    }
}
