/*
 * Walks a parsed statement to decide which filter conditions can go to the server and which are
 * left for the client. Translate handles the filter tree first, then visits columns. For a
 * ColumnSet statement it then handles projection, ordering and each order item. Last come the
 * per-column value bindings and OnAfterTranslate. Pushed filters collect in filterColumns and
 * value bindings in columnLookup, both keyed by lower-cased column name. Rejected expressions go
 * to unsupportedItems tagged Client. The visit and accept hooks are virtual and accept everything
 * in this class.
 */
namespace QueryEngine {
    internal class QueryTranslator : DataReader2 {
        protected internal DbObject session;
        protected internal ColumnMetadataCollection metadataProvider;
        protected internal ConnectionContext3 filterColumns = new ConnectionContext3();
        protected internal ConnectionContext3 columnLookup = new ConnectionContext3();
        protected internal string tableAlias = "";
        protected internal ItemList<PendingItem> unsupportedItems = new ItemList<PendingItem>();
        /// <summary>
        /// Holds the lower-cased names of columns already given a pushed filter, so each column
        /// gets at most one pushed condition per pass.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<string> filteredNames = new System.Collections.Generic.HashSet<string>();
        public QueryTranslator(DbObject statement, ColumnMetadataCollection metadata) {
            session = statement;
            metadataProvider = metadata;
        }
        public virtual void Translate() {
            if (session.fw() != null) {
                ItemList<ColumnBinding> bindings = new ItemList<ColumnBinding>();
                // Cleared so that names recorded in an earlier pass do not block filters in this
                // one.
                filteredNames.Clear();
                TranslateFilter((Expr)session.fw(), bindings, false);
            }
            VisitColumns();
            if (session is ColumnSet) {
                ColumnSet statement = (ColumnSet)session;
                if (statement.O() != null) {
                    AcceptProjection(statement.O());
                }
                if (statement.U() != null) {
                    AcceptOrdering(statement.U());
                }
                if (statement.my() != null) {
                    IExpressionEnumerator<OrderItem> orders = statement.my().fr();
                    try {
                        while (orders.MoveNext()) {
                            AcceptRow(orders.Current);
                        }
                    } finally {
                        if (orders != null) {
                            ((System.IDisposable)orders).Dispose();
                        }
                    }
                }
            }
            LoadColumns();
            OnAfterTranslate();
        }
        protected internal virtual void OnAfterTranslate() {
        }
        /// <summary>
        /// For each selected column whose operand binds a non-null value, builds a binding named
        /// from the column metadata, with the value as target. It then normalizes the target and
        /// stores the binding by lower-cased name.
        /// </summary>
        protected internal virtual void LoadColumns() {
            IExpressionEnumerator<Expression> columns = session.fJ().fr();
            try {
                while (columns.MoveNext()) {
                    Expression column = columns.Current;
                    PropertyBag value = new PropertyBag();
                    // Skips a column without an operand; later columns are still loaded.
                    if (column.fG() == null) {
                        continue;
                    }
                    // The operand is cast to BoolConstant, so an operand of any other type throws
                    // here instead of being skipped.
                    DbUtilities.BindValueOperand((BoolConstant)column.fG(), (IConfigSource)value);
                    if (value.x != null) {
                        ColumnBinding binding = new ColumnBinding();
                        IColumnInfo info = metadataProvider.FindColumn(column.e());
                        binding.SetName(info.mf());
                        binding.SetDataType(info);
                        binding.SetTargetName(value.x);
                        NormalizeTargetName(binding);
                        columnLookup.R(binding.GetName().ToLower(), binding);
                    }
                }
            } finally {
                if (columns != null) {
                    ((System.IDisposable)columns).Dispose();
                }
            }
        }
        /// <summary>
        /// For data type codes 5 and 6, a non-null target is reparsed through TimeValueBox.Q and
        /// replaced by its string form. Other codes and null targets keep the target unchanged.
        /// </summary>
        public virtual void NormalizeTargetName(ColumnBinding binding) {
            string target = binding.GetTargetName();
            int typeCode = binding.GetDataType().mm();
            if (target != null && (typeCode == 5 || typeCode == 6)) {
                target = TimeValueBox.Q(target, false, true).ToString();
            }
            binding.SetTargetName(target);
        }
        public virtual void VisitColumns() {
            IExpressionEnumerator<Expression> columns = session.fJ().fr();
            try {
                while (columns.MoveNext()) {
                    IncludeColumn(columns.Current);
                }
            } finally {
                if (columns != null) {
                    ((System.IDisposable)columns).Dispose();
                }
            }
        }
        /// <summary>
        /// Recursively translates a filter tree and returns true only when every condition in it
        /// was pushed to the server. Conditions that cannot be pushed are added to unsupportedItems
        /// for the client.
        /// </summary>
        public virtual bool TranslateFilter(Expr filter, ItemList<ColumnBinding> bindings, bool negated) {
            bool result;
            if (filter is BinaryNode) {
                BinaryNode node = (BinaryNode)filter;
                LogicalOperator logical = node.F();
                ItemList<ColumnBinding> leftBindings = new ItemList<ColumnBinding>();
                bool left = false;
                bool right = false;
                // Both sides of an AND are always translated, so a rejected left side does not
                // stop the right side's filters from being recorded. The node succeeds only if
                // both sides do.
                if (logical == LogicalOperator.And) {
                    left = TranslateFilter(node.C(), leftBindings, negated);
                    right = TranslateFilter(node.W(), bindings, negated);
                } else {
                    // Any other logical node, such as OR, is never pushed. An explicit stack
                    // flattens its subtree, unwrapping NOT and nested logical nodes, and each leaf
                    // becomes its own Client item. For example, a=1 OR b=2 yields two items, and
                    // the node returns false because left and right stay false.
                    FrameStack<Expr> pending = new FrameStack<Expr>();
                    pending.S(node.C());
                    pending.S(node.W());
                    while (pending.V() > 0) {
                        Expr item = pending.k();
                        if (item is BinaryNode) {
                            pending.S(((BinaryNode)item).C());
                            pending.S(((BinaryNode)item).W());
                        } else if (item is NotExpr) {
                            pending.S(((NotExpr)item).U());
                        } else {
                            unsupportedItems.Add(new PendingItem(item, IExecutionLevel.Client));
                        }
                    }
                }
                result = right && left;
            } else if (filter is NotExpr) {
                // Negation is set to true rather than toggled, so NOT NOT x is also treated as
                // negated, and TryAddColumnFilter refuses it.
                result = TranslateFilter(((NotExpr)filter).U(), bindings, true);
            } else {
                // Every other node is cast to ComparisonNode; any other node type throws
                // InvalidCastException here.
                ComparisonNode comparison = (ComparisonNode)filter;
                // Among function comparisons, only CONTAINS (matched in any case) is translated;
                // every other function goes to the client.
                if (comparison.H() is AggregateTerm) {
                    string function = comparison.p().ToUpper();
                    if (function.Equals("CONTAINS")) {
                        result = TranslateContainsFilter(comparison);
                    } else {
                        result = RejectFilter(comparison);
                    }
                } else {
                    CompareOp comparisonOp = comparison.Q();
                    PropertyBag column = new PropertyBag();
                    PropertyBag value = new PropertyBag();
                    // TranslateNamedFilter is virtual and returns false in this class.
                    if (comparisonOp == CompareOp.Custom) {
                        result = TranslateNamedFilter(comparison, column, value, metadataProvider, comparisonOp, "other:internalname", comparison.k());
                    } else if (DbUtilities.BindBinaryCondition(comparison, (IConfigSource)column, (IConfigSource)value, metadataProvider, comparisonOp, "other:internalname")) {
                        result = TranslateOperator(comparisonOp, column, value, negated, filter);
                    } else {
                        unsupportedItems.Add(new PendingItem(filter, IExecutionLevel.Client));
                        result = false;
                    }
                }
            }
            return result;
        }
        public virtual bool TranslateNamedFilter(ComparisonNode comparison, PropertyBag column, PropertyBag value, ColumnMetadataCollection metadata, CompareOp comparisonOp, string propertyName, string functionName) {
            return false;
        }
        public virtual bool TryAddColumnFilter(CompareOp comparisonOp, PropertyBag column, PropertyBag value, bool negated) {
            bool added = true;
            // A filter is added only if the condition is not negated and the column metadata marks
            // it filterable and lists the operator among its supported operators. A missing
            // filterable value counts as false.
            bool supported = StringUtil.Ax(column.Y.cD("other:filterable"), false) && DbUtilities.HasOperator(column.Y.cD("other:supportedoperators"), comparisonOp);
            // Because of short-circuit evaluation, filteredNames.Add runs only for a supported,
            // non-negated condition. A rejected condition therefore never reserves the column
            // name.
            if (!supported || negated || !filteredNames.Add(column.Y.mf().ToLower())) {
                added = false;
            } else {
                // Keyed by lower-case column name; a second condition on the same column is left
                // for client evaluation.
                filterColumns.R(column.Y.mf().ToLower(), new ColumnBinding(column.x, value.x, comparisonOp, column.Y));
            }
            return added;
        }
        /// <summary>
        /// On failure, the original filter expression is recorded, so the client receives the whole
        /// comparison.
        /// </summary>
        public virtual bool TranslateOperator(CompareOp comparisonOp, PropertyBag column, PropertyBag value, bool negated, Expr filter) {
            bool added = TryAddColumnFilter(comparisonOp, column, value, negated);
            if (!added) {
                unsupportedItems.Add(new PendingItem(filter, IExecutionLevel.Client));
            }
            return added;
        }
        public virtual bool RejectFilter(ComparisonNode comparison) {
            unsupportedItems.Add(new PendingItem(comparison, IExecutionLevel.Client));
            return false;
        }
        /// <summary>
        /// Handles a CONTAINS function whose argument list holds a ColumnExpression at 0 and a
        /// BoolConstant at 1. The column is bound by "other:filtername" instead of
        /// "other:internalname". Any other argument shape is left for the client.
        /// </summary>
        public virtual bool TranslateContainsFilter(ComparisonNode comparison) {
            PropertyBag column = new PropertyBag();
            PropertyBag value = new PropertyBag();
            NodeList<Expr> arguments = ((AggregateTerm)comparison.H()).V();
            if (arguments.A(0) is ColumnExpression && arguments.A(1) is BoolConstant) {
                DbUtilities.BindColumnExpression((ColumnExpression)arguments.A(0), (IConfigSource)column, metadataProvider, "other:filtername");
                DbUtilities.BindValueOperand((BoolConstant)arguments.A(1), (IConfigSource)value);
                // The comparison's operand is read as a boolean that defaults to true.
                // CONTAINS(col, 'x') = false therefore becomes a negated condition, which is left
                // for the client.
                bool expected = StringUtil.Ax((string)((BoolConstant)comparison.I()).d(), true);
                return TranslateOperator(CompareOp.Contains, column, value, !expected, comparison);
            }
            unsupportedItems.Add(new PendingItem(comparison, IExecutionLevel.Client));
            return false;
        }
        public virtual bool AcceptRow(OrderItem item) {
            return true;
        }
        public virtual bool AcceptProjection(Expr expression) {
            return true;
        }
        public virtual bool AcceptOrdering(Expr expression) {
            return true;
        }
        /// <summary>
        /// Clears filteredNames and retranslates the statement's whole filter from session.fw(). A
        /// CdcException yields false, but any items added to unsupportedItems before it remain.
        /// </summary>
        public virtual bool TryTranslateFilter(Expr filter) {
            try {
                filteredNames.Clear();
                return TranslateFilter((Expr)session.fw(), new ItemList<ColumnBinding>(), false);
            } catch (CdcException) {
                return false;
            }
        }
        public virtual bool IncludeColumn(Expression column) {
            return true;
        }
        /// <summary>
        /// Returns the list itself, so callers see every item added across all passes.
        /// </summary>
        public ItemList<PendingItem> GetUnsupportedItems() {
            return unsupportedItems;
        }
    }
}
