/*
 * Evaluates a sub-query that may refer to columns of an outer query, and turns its result into a
 * three-valued true or false. The constructor points each outer-reference item at this plan. Later
 * evaluations pass outer rows to the items before the base class runs the query. Compilation first
 * tries to inline every outer value as a literal on a cloned source, and falls back to compiling
 * with the item holder when any item is left unmatched.
 */
namespace QueryRewriting {
    internal class CorrelatedPlan : SubQueryPlanBase {
        private ValueList<IFieldValue> deltas;

        private SubQueryHolder subQueries;

        /// <summary>
        /// The base is told the plan is uncorrelated when there are no items, so its cached value
        /// is kept across evaluations.
        /// </summary>
        public CorrelatedPlan(ValueList<SubQueryItem> items, ColumnReference column, string name, IFieldSet owner, bool isVolatile, IConnectionFactory factory, IExecutionContext context) : base(column, name, owner, isVolatile, (items == null) || (items.lK() == 0), factory, context) {
            this.subQueries = new SubQueryHolder(items);
            foreach (SubQueryItem item in items) {
                IFieldSet fieldSet = item.wS();
                if (fieldSet != null) {
                    fieldSet.ReplaceOperand(item, this);
                }
                item.fp(this);
            }
            // Without items, a single placeholder delta is kept so that GetDeltas still returns a
            // non-empty list.
            if (items.lK() == 0) {
                this.deltas = new ValueList<IFieldValue>();
                this.deltas.Add(new sni(false, new RoutineReference("dummy", new ColumnCollection<SchemaNode>()), this, MappingSpec.P("dummy").v()));
            }
        }

        /// <summary>
        /// Builds a new list over the same item objects, so a copied plan shares the items but not
        /// the list.
        /// </summary>
        protected ValueList<SubQueryItem> CopySubQueries() {
            ValueList<SubQueryItem> copy = new ValueList<SubQueryItem>();
            foreach (SubQueryItem item in this.subQueries.j()) {
                copy.Add(item);
            }
            return copy;
        }

        /// <summary>
        /// Only ITableRow replacements are handled: every item is told of the swap, then the first
        /// delta equal by reference is replaced.
        /// </summary>
        public override void ReplaceDelta(IFieldValue oldValue, IFieldValue newValue) {
            if (!(newValue is ITableRow)) {
                return;
            }
            ValueList<SubQueryItem> items = this.subQueries.j();
            for (int index = 0; index < items.lK(); index++) {
                SubQueryItem item = items.RX(index);
                item.pm(oldValue, newValue);
            }
            if (this.deltas != null) {
                for (int index = 0; index < this.deltas.lK(); index++) {
                    if (oldValue == this.deltas.RX(index)) {
                        this.deltas.N(index, newValue);
                        break;
                    }
                }
            }
        }

        public override bool MatchesSource(object candidate) {
            if (candidate == null) {
                return false;
            }
            // Every comparison below is by reference against the source item of this plan's
            // column.
            SourceItem source = ((ColumnReference)bX()).i();
            if (candidate is ColumnOperand) {
                return source == ((ColumnOperand)candidate).x();
            }
            if (candidate is ColumnReference) {
                return source == ((ColumnReference)candidate).i();
            }
            if (candidate is ExistsPredicate) {
                return this.MatchesSource(((ExistsPredicate)candidate).Rf());
            }
            if (candidate is SourceItem) {
                return source == candidate;
            }
            return false;
        }

        public override ValueList<IFieldValue> GetDeltas() {
            if (this.subQueries.j().lK() > 0) {
                ValueList<IFieldValue> result = new ValueList<IFieldValue>();
                foreach (SubQueryItem item in this.subQueries.j()) {
                    result.Add((ITableRow)item);
                }
                return result;
            }
            return this.deltas;
        }

        protected override BoundColumnNode CreateOperator(ColumnReference column, string name, IFieldSet owner, bool isVolatile, IConnectionFactory factory, IExecutionContext context) {
            BoundColumnNode node = new CorrelatedPlan(this.CopySubQueries(), column, name, owner, isVolatile, factory, context);
            return node;
        }

        public override bool IsSingleRow() {
            return true;
        }

        public override void ApplyPlanContext(IExecutionContext context) {
            base.ApplyPlanContext(context);
            this.subQueries.E(context);
        }

        public override IDataValue PlanSubQuery(IRowList2 rows) {
            // Rows go to the holder before the base evaluation, which clears the cache for
            // correlated plans and executes again.
            this.subQueries.r(rows);
            return base.PlanSubQuery(rows);
        }

        protected override ISessionChannel CompileSubQuery(SourceItem source, SubQueryHolder holder) {
            if ((this.subQueries == null) || (this.subQueries.j() == null) || (this.subQueries.j().lK() == 0)) {
                return base.CompileSubQuery(source, null);
            }
            // Example: with two items, if the walk over the clone replaces references for both,
            // the clone compiles with no holder; if only one matched, the untouched original
            // source compiles with the holder instead.
            OuterRefMatcher matcher = new OuterRefMatcher(this.subQueries);
            // The clone keeps the original source intact for the fallback path.
            SourceItem copy = (SourceItem)source.Clone();
            matcher.Visit(new QueryDefinition(copy));
            if (matcher.AllMatched()) {
                return base.CompileSubQuery(copy, null);
            }
            return base.CompileSubQuery(source, this.subQueries);
        }

        protected override bool IsValidResult(DataReaderWrapper result) {
            return result != null;
        }

        protected override IDataValue ChooseResultPlan(DataReaderWrapper result) {
            return result.pV() ? ThreeValuedBool.True : ThreeValuedBool.False;
        }
    }
}
