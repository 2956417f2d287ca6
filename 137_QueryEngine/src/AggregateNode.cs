/*
 * Wraps an aggregate function call as an expression leaf. The constructor fixes the output column
 * name and adds a placeholder child when the term has no arguments. When SetContext runs,
 * CreateColumn passes the query context to every child and asks the function node to describe the
 * result column, using a ScopedContext that looks in the children before the outer parameter set;
 * the column's type is kept for later values. For each row, CreateAggregate and CreateCountValue
 * collect the raw values of the non-placeholder children, evaluate the function result on them,
 * and wrap the answer with that type and the context's cancellation flag.
 */
namespace QueryEngine {
    internal sealed class AggregateNode : ColumnSourceBase {
        /// <summary>
        /// Exposes the schema, type map, formatter and collation of the wrapped parameter set as an
        /// EvaluationContext; the function result receives it when values are evaluated.
        /// </summary>
        internal sealed class MetadataProvider : EvaluationContext {
            private ParameterSet w;

            public MetadataProvider(ParameterSet extCustHandler) {
                w = extCustHandler;
            }

            public override IResultSource GetSchemaInfo() {
                IResultSource result = w.GetSchemaInfo();
                return result;
            }

            public override IEqualityChecker GetTypeMap() {
                IEqualityChecker result = w.GetTypeMap();
                return result;
            }

            public override IValueConverter2 GetFormatter() {
                IValueConverter2 result = w.GetFormatter();
                return result;
            }

            public override IValueConverter2 GetCollation() {
                IValueConverter2 result = w.GetCollation();
                return result;
            }
        }

        /// <summary>
        /// Added as a child when the aggregate term has no arguments. It ignores the query context,
        /// yields RowFlags.x from both Resolve and Evaluate, and is skipped when argument values
        /// are gathered, so it adds nothing to the function's input.
        /// </summary>
        private sealed class PlaceholderColumn : TableRef {
            public PlaceholderColumn(IExpression parent) : base(new BoolConstant(DataKind.K, (string)null), parent, (string)null) {
            }

            public override void SetContext(IQueryContext processInfo) {
            }

            public override IValueNode Resolve(IRow point) {
                IValueNode result = RowFlags.x;
                return result;
            }

            public override IValueNode Evaluate(IRow point) {
                IValueNode result = RowFlags.x;
                return result;
            }

            /// <summary>
            /// A copy keeps the same parent, since a placeholder carries no other state.
            /// </summary>
            protected override OperandBase CreateCopy() {
                OperandBase result = new PlaceholderColumn(GetParent());
                return result;
            }
        }

        /// <summary>
        /// Parameter set used while the result column is described. It forwards every call to the
        /// outer set except column lookup, which first searches the aggregate's own children.
        /// </summary>
        private sealed class ScopedContext : ParameterSet {
            private ParameterSet e;

            /// <summary>
            /// Children of the aggregate, searched by ResolveColumn before the outer set is asked.
            /// </summary>
            private ItemList<ExpressionNode2> R;

            public ScopedContext(ParameterSet extCustHandler, ItemList<ExpressionNode2> levelSubTotals) {
                e = extCustHandler;
                R = levelSubTotals;
            }

            public override IValueConverter2 GetFormatter() {
                IValueConverter2 result = e.GetFormatter();
                return result;
            }

            public override IResultSource GetSchemaInfo() {
                IResultSource result = e.GetSchemaInfo();
                return result;
            }

            public override IValueConverter2 GetCollation() {
                IValueConverter2 result = e.GetCollation();
                return result;
            }

            public override IEqualityChecker GetTypeMap() {
                IEqualityChecker result = e.GetTypeMap();
                return result;
            }

            public override IColumnInfo ResolveColumn(Expression column) {
                // The name comes from n() and the qualifier from fv().C(); when fv() is null, null
                // is passed as the qualifier.
                IColumnInfo found = FindColumn(R, column.n(), (column.fv() == null) ? null : column.fv()
                    .C());
                // Only when no child yields a match does lookup fall back to the outer parameter
                // set.
                IColumnInfo result = ((found == null) ? e.ResolveColumn(column) : found);
                return result;
            }

            public override FunctionResult GetQuery(AggregateTerm m) {
                FunctionResult result = e.GetQuery(m);
                return result;
            }

            public override bool IsCaseSensitive() {
                bool result = eec;
                return result;
            }

            public override SyncHashtable<string, object> GetOptions() {
                SyncHashtable<string, object> result = e.GetOptions();
                return result;
            }

            /// <summary>
            /// Depth-first search. Every expression on each child's path is checked: one that has
            /// siblings is searched recursively. Otherwise a non-root ColumnReference2 matches when
            /// its title equals the column name and the qualifier is either blank or equal to its
            /// text. The first match wins and its column comes from GetRange(-1, 0); null means
            /// nothing matched.
            /// </summary>
            private IColumnInfo FindColumn(ItemList<ExpressionNode2> r, string GroupByColumnName, string AggregationQualifier) {
                foreach (ExpressionNode2 item in r.CreateEnumerator()) {
                    IExpression[] path = item.GetPath();
                    foreach (IExpression obj in path) {
                        ItemList<ExpressionNode2> siblings = obj.GetSiblings();
                        if (siblings != null) {
                            IColumnInfo column = FindColumn(siblings, GroupByColumnName, AggregationQualifier);
                            if (column != null) {
                                return column;
                            }
                        } else if (obj is ColumnReference2 && !obj.IsRoot() && IdentifierUtil.NamesEqual(obj.GetTitle(), GroupByColumnName) && (IdentifierUtil.IsBlank(AggregationQualifier) || IdentifierUtil.NamesEqual(obj.GetText(), AggregationQualifier))) {
                            IColumnInfo column2 = obj.GetRange(-1, 0);
                            return column2;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Describes the result column through qP, and supplies a new FunctionResult through qN on
        /// every row call.
        /// </summary>
        private ConvertedNode functionNode;

        private string columnName;

        private ParameterSet parameters;

        private EvaluationContext context;

        /// <summary>
        /// Stays int.MaxValue unless SetWeight is called on a node that has no parent.
        /// </summary>
        private int weight = int.MaxValue;

        /// <summary>
        /// Holds -99 until CreateColumn stores the built column's type; both row methods copy it
        /// into every value they return.
        /// </summary>
        private int dataType = -99;

        public AggregateNode(AggregateTerm term, ConvertedNode function, string GroupByColumnName, IExpression parent, ParameterSet extCustHandler) : base(term, GroupByColumnName, parent) {
            columnName = term.n();
            // An unnamed term takes the group-by column name for the built column.
            if (IdentifierUtil.IsBlank(columnName)) {
                columnName = GroupByColumnName;
            }
            parameters = extCustHandler;
            context = new MetadataProvider(extCustHandler);
            functionNode = function;
            // A term whose V() list is empty (fv() is zero) gets a placeholder; Swap with a null
            // first argument appends it.
            if (term.V()
                .fv() == 0) {
                base.Swap(null, new PlaceholderColumn(parent));
            }
        }

        protected override IColumnInfo CreateColumn(IQueryContext processInfo) {
            // Children receive the context before qP runs, because qP may resolve names through
            // ScopedContext, which inspects those children.
            foreach (ExpressionNode2 item in GetSiblings().CreateEnumerator()) {
                item.SetContext(processInfo);
            }
            ScopedContext scoped = new ScopedContext(parameters, GetSiblings());
            ColumnDescriptor descriptor = functionNode.qP(scoped);
            IColumnInfo column = new ColumnDefinition3(-1, "", "", "", "", GetName(), columnName, descriptor.eqf, 0, descriptor.x, descriptor.r, descriptor.m, false, false, false, true, true, false, false, null, null, null);
            // Recorded so that later row values carry the same type as the declared column.
            dataType = column.mm();
            IColumnInfo result = column;
            return result;
        }

        public override void SetWeight(int position) {
            // Only a top-level node keeps the position; a nested node ignores it.
            if (GetParent() == null) {
                weight = position;
            }
        }

        public override int GetWeight() {
            int result = weight;
            return result;
        }

        protected override IValueNode CreateAggregate(IRow point) {
            // Children are read with Resolve, and placeholders contribute no value. GetContext()
            // is only set by SetContext, so SetContext must run before this method.
            ItemList<object> values = new ItemList<object>();
            foreach (ExpressionNode2 item in GetSiblings().CreateEnumerator()) {
                if (item is PlaceholderColumn) {
                    continue;
                }
                IValueNode value = item.Resolve(point);
                object rawValue = value.GetValue();
                values.Add(rawValue);
            }
            // A fresh function result is fetched on each call and evaluated with the metadata
            // context and the collected raw values.
            FunctionResult functionResult = functionNode.qN(parameters);
            IValueNode result = new IntegerConstant(functionResult.Evaluate(context, values.ToArrayOf(typeof(object))), dataType, GetContext().IsCancelled());
            return result;
        }

        protected override IValueNode CreateCountValue(IRow point) {
            // Works like CreateAggregate but reads children with Evaluate. A child that returns no
            // node still fills its slot with null, so value positions line up with the children:
            // children giving 5, nothing and 7 produce {5, null, 7}.
            ItemList<object> values = new ItemList<object>();
            foreach (ExpressionNode2 item in GetSiblings().CreateEnumerator()) {
                if (item is PlaceholderColumn) {
                    continue;
                }
                IValueNode value = item.Evaluate(point);
                if (value != null) {
                    object rawValue = value.GetValue();
                    values.Add(rawValue);
                } else {
                    values.Add((object)null);
                }
            }
            FunctionResult functionResult = functionNode.qN(parameters);
            IValueNode result = new IntegerConstant(functionResult.Evaluate(context, values.ToArrayOf(typeof(object))), dataType, GetContext().IsCancelled());
            return result;
        }
    }
}
