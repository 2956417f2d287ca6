/*
 * Turns one binary comparison in a query tree into a filter node that evaluates its operands with
 * three-valued logic and can be rewritten into pushed-down criteria for a target query. The
 * constructor picks a comparison strategy from the operator; Enter must then initialize that
 * strategy with the cursor and both operands before ApplyOperator evaluates anything through it.
 * RewriteCriteria first tries specialised builders for IN-shaped operands, then substitutes
 * resolved subquery values and remaps columns, settles any constant truth, and builds key or
 * column-to-constant node conditions. The same file defines a sorted dictionary helper, a column
 * map ordered by a case-insensitive comparer, and a set of resolved subquery filters.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace QueryRewriting {
    /// <summary>
    /// Filter node for one comparison; evaluation goes through the nested ComparisonStrategy and
    /// rewriting goes through RewriteCriteria and its helpers.
    /// </summary>
    internal class FilterPredicate2 : ComparisonNodeBase, ITreeNode, IValueHolder {
        private readonly ConditionOperator operatorKind;
        private readonly ComparisonStrategy strategy;
        private readonly TableSource tableSource;
        /// <summary>
        /// Set from the constructor argument and ORed with the base flag in IsHidden.
        /// </summary>
        private readonly bool hidden;
        /// <summary>
        /// True only for operators whose branch sets it below; NotDistinctFrom, DistinctFrom,
        /// unrecognised operators and complex criteria leave it false, which keeps RewriteCriteria
        /// from substituting and remapping those expressions.
        /// </summary>
        private bool hasStrategy = false;

        public FilterPredicate2(BinaryExpression expression, ITreeNode parent, TableSource source, bool isHidden) : base(expression.t(), parent, expression) {
            this.operatorKind = expression.G();
            tableSource = source;
            hidden = isHidden;
            // IsComplexCriteria reads operatorKind, so it has to run after that field is assigned;
            // complex IN-style criteria take NullableMembershipStrategy and skip the per-operator
            // switch.
            if (IsComplexCriteria()) {
                strategy = new NullableMembershipStrategy(GetKind());
            } else {
                switch (this.operatorKind) {
                    case ConditionOperator.Equal:
                        strategy = new EqualStrategy();
                        this.hasStrategy = true;
                        break;
                    case ConditionOperator.Custom:
                        strategy = new DynamicInvokeStrategy();
                        this.hasStrategy = true;
                        break;
                    case ConditionOperator.Greater:
                        strategy = new GreaterThanStrategy();
                        this.hasStrategy = true;
                        break;
                    case ConditionOperator.GreaterOrEqual:
                        strategy = new GreaterOrEqualStrategy();
                        this.hasStrategy = true;
                        break;
                    case ConditionOperator.Less:
                        strategy = new LessThanStrategy();
                        this.hasStrategy = true;
                        break;
                    case ConditionOperator.LessOrEqual:
                        strategy = new LessOrEqualStrategy();
                        this.hasStrategy = true;
                        break;
                    case ConditionOperator.NotEqual:
                        strategy = new NotEqualStrategy();
                        this.hasStrategy = true;
                        break;
                    // NotDistinctFrom and DistinctFrom use variants that compare empty operands
                    // instead of returning Unknown, and they do not set hasStrategy.
                    case ConditionOperator.NotDistinctFrom:
                        strategy = new EqualNoNullStrategy();
                        break;
                    case ConditionOperator.DistinctFrom:
                        strategy = new NotEqualNoNullStrategy();
                        break;
                    case ConditionOperator.Like: {
                        // Backslash is the default LIKE escape; it is replaced only when
                        // expression.W() and its scope value are both non-null.
                        string escape = "\\";
                        if (expression.W() != null) {
                            SqlValue escapeValue = expression.W().GetScope();
                            if (escapeValue != null) {
                                escape = escapeValue.c("\\");
                            }
                        }
                        strategy = new LikeStrategy(escape);
                        this.hasStrategy = true;
                        break;
                    }
                    case ConditionOperator.In:
                        strategy = new MembershipStrategy(false);
                        this.hasStrategy = true;
                        break;
                    case ConditionOperator.NotIn:
                        strategy = new NegatedMembershipStrategy();
                        this.hasStrategy = true;
                        break;
                    case ConditionOperator.Never:
                        strategy = new NeverMatchStrategy();
                        this.hasStrategy = true;
                        break;
                    case ConditionOperator.NullSafeNotIn:
                        strategy = new InvertedEqualityStrategy();
                        this.hasStrategy = true;
                        break;
                    case ConditionOperator.NullSafeIn:
                        strategy = new EqualityMembershipStrategy();
                        this.hasStrategy = true;
                        break;
                    // Any operator not listed evaluates to Unknown for every pair of operand
                    // values.
                    default:
                        strategy = new IndeterminateStrategy();
                        break;
                }
            }
        }
        public bool HasStrategy() {
            return this.hasStrategy;
        }
        public override TableSource GetSource() {
            return tableSource;
        }
        public ConditionOperator GetKind() {
            return this.operatorKind;
        }
        /// <summary>
        /// True only when the stored expression is binary, its right side N() is a ProcedureCall,
        /// and the operator is In, NullSafeIn or NullSafeNotIn.
        /// </summary>
        public bool IsComplexCriteria() {
            if (!(this.iM() is BinaryExpression) || !(((BinaryExpression)this.iM()).N() is ProcedureCall)) {
                return false;
            }
            return this.operatorKind == ConditionOperator.In || this.operatorKind == ConditionOperator.NullSafeIn || this.operatorKind == ConditionOperator.NullSafeNotIn;
        }
        public bool IsCompositeKind() {
            return this.operatorKind == ConditionOperator.In;
        }
        public bool IsJoinKind() {
            return this.operatorKind == ConditionOperator.NotDistinctFrom;
        }
        /// <summary>
        /// The strategy is initialized here so that it has the cursor and the operand nodes before
        /// evaluation. When either operand is a leaf and the node is neither selected nor hidden,
        /// ThreeValuedBoolean.True is stored through AddItem.
        /// </summary>
        public override void Enter(IWriterCursor cursor) {
            base.Enter(cursor);
            strategy.Initialize(cursor, I(), base.S());
            if ((I().IsLeaf() || base.S().IsLeaf()) && !IsSelected() && !IsHidden()) {
                AddItem(ThreeValuedBoolean.True);
            }
        }
        /// <summary>
        /// Always true, so callers that descend into children always visit the operands.
        /// </summary>
        public override bool HasChildren() {
            return true;
        }
        /// <summary>
        /// Normalizes every child before the base normalization, and disposes the enumerator even
        /// when a child throws.
        /// </summary>
        public override void Normalize() {
            RowEnumerator<ILeafNode> children = GetChildren().c();
            try {
                while (children.MoveNext()) {
                    children.Current.Normalize();
                }
            } finally {
                if (children != null) {
                    ((IDisposable)children).Dispose();
                }
            }
            base.Normalize();
        }
        public override bool IsHidden() {
            return base.IsHidden() || hidden;
        }
        /// <summary>
        /// Any node with a table source counts as selected, whatever the base reports.
        /// </summary>
        public override bool IsSelected() {
            return tableSource != null || base.IsSelected();
        }
        public override string GetCaption() {
            // Null when there is no table source or its V() is null; otherwise the caption is
            // V().O().
            return tableSource == null ? null : tableSource.V() == null ? null : tableSource.V().O();
        }
        /// <summary>
        /// Produces the pushed-down form of this comparison for query. Shapes a builder recognises
        /// may return early; everything else ends in a PushedCriteria carrying the pushable flag,
        /// the printed expression, a truth value and optional join nodes.
        /// </summary>
        internal PushedCriteria RewriteCriteria(bool pushable, SelectQuery query, OrderedColumnMap columnMap, KeySet resolvedSubqueries, IWriterCursor cursor, bool flag, HashSet<SelectQuery> joinQueries) {
            // A NotDistinctFrom comparison stays pushable only for queries listed in joinQueries;
            // a null joinQueries leaves the flag unchanged.
            if (pushable && this.IsJoinKind() && joinQueries != null && !joinQueries.Contains(query)) {
                pushable = false;
            }
            // Null truth means undetermined; a non-pushable comparison starts as known true.
            bool? truth = pushable ? (bool?)null : true;
            ILeafNode left = I();
            ILeafNode right = base.S();
            ColumnExpression2[] keyColumns = null;
            ResultList<ColumnExpression2[]> keyColumnSets = null;
            PredicateBuilder builder = null;
            // Four operand shapes get a builder: complex criteria with a key slice or multi-key
            // slice on the right, and plain In with a column or an InSubqueryCriteria on the left
            // against an InSubqueryCriteria on the right.
            if (IsComplexCriteria()) {
                if (right is KeySliceSource && left is ColumnExpression2) {
                    builder = new KeyPredicateBuilder(this, query, columnMap, cursor, flag, pushable);
                } else if (right is MultiKeySliceSource && left is InSubqueryCriteria) {
                    builder = new RangePredicateBuilder(this, query, columnMap, cursor, flag, pushable);
                }
            } else if (this.IsCompositeKind()) {
                if (left is ColumnExpression2 && right is InSubqueryCriteria) {
                    builder = new EqualityPredicateBuilder(this, query, columnMap, cursor, flag, pushable);
                } else if (left is InSubqueryCriteria && right is InSubqueryCriteria) {
                    builder = new BoundsPredicateBuilder(this, query, columnMap, cursor, flag, pushable);
                }
            }
            // A builder either creates the final criteria itself or reports back its match flag,
            // truth state and key columns, which replace the locals and feed the join condition
            // below.
            if (builder != null) {
                PushedCriteria created = builder.Create(left, right);
                if (created != null) {
                    return created;
                }
                pushable = builder.IsMatched();
                truth = builder.GetState();
                keyColumns = builder.GetKeyColumns();
                keyColumnSets = builder.GetKeyColumnSets();
            }
            BinaryExpression expression = (BinaryExpression)this.iM();
            bool isInList = false;
            // When the comparison is still not pushable, resolved subquery values and mapped
            // columns are substituted. Both helpers return the same reference when nothing
            // changes, so a different reference means the rewrite succeeded. A null result means a
            // subquery operand held no value, giving pushable with truth false.
            if (!pushable && this.HasStrategy()) {
                expression = SubstituteSubqueryValues(expression, resolvedSubqueries);
                expression = RemapColumns(expression, columnMap);
                if ((object)expression != (object)this.iM()) {
                    pushable = true;
                    isInList = expression != null && expression.G() == ConditionOperator.In;
                    truth = expression != null ? (bool?)null : false;
                }
            }
            // Only a null truth is refined; a value already settled above is kept.
            truth = this.ResolveConstantTruth(truth, query, cursor);
            // A comparison known to be true needs no join condition, so nodes are built only when
            // truth is false or unknown.
            NodeSet nodes = truth.HasValue && truth.Value ? null : BuildJoinCondition(query, columnMap, cursor, keyColumns, keyColumnSets);
            return new PushedCriteria(pushable, Printer.b().Ck(expression), truth, nodes, isInList, cursor);
        }
        /// <summary>
        /// Tries to prove the comparison constant. Two non-subquery constant operands are evaluated
        /// directly; one constant column operand may be settled by the time slicer of the query.
        /// </summary>
        private bool? ResolveConstantTruth(bool? truth, SelectQuery query, IWriterCursor cursor) {
            if (truth.HasValue) {
                return truth;
            }
            ILeafNode left = I();
            ILeafNode right = base.S();
            ILeafNode constantOperand = null;
            // FindItem(null) evaluates the node, and the result counts as true only when it is the
            // ThreeValuedBoolean.True instance; an exception leaves truth null.
            if (right.IsRoot() && left.IsRoot() && !(right is SubqueryConditionBase) && !(left is SubqueryConditionBase)) {
                try {
                    IObjectHolder2 value = this.FindItem(null);
                    truth = (object)value == (object)ThreeValuedBoolean.True;
                } catch (Exception) {
                }
            } else if (right.IsRoot() && right is ColumnExpression2) {
                constantOperand = right;
            } else if (left.IsRoot() && left is ColumnExpression2) {
                constantOperand = left;
            }
            // The slicer path uses the operator as written, without mirroring for a constant on
            // the left.
            if (constantOperand != null) {
                TimeSpanSlicer slicer = cursor.GetPath().Z(query);
                if (slicer != null) {
                    Expression column = ((ColumnExpression2)constantOperand).GetNodeA();
                    if (slicer.ContainsFilter(column)) {
                        // Only GreaterOrEqual with row slices or LessOrEqual with column slices is
                        // covered; other range operators remain undetermined.
                        bool coveredBySlices = GetKind() == ConditionOperator.GreaterOrEqual && slicer.HasRowSlices() || GetKind() == ConditionOperator.LessOrEqual && slicer.HasColumnSlices();
                        if (coveredBySlices) {
                            truth = true;
                            // The node also stores True so that later evaluation agrees with the
                            // returned truth.
                            AddItem(ThreeValuedBoolean.True);
                        }
                    }
                }
            }
            return truth;
        }
        /// <summary>
        /// Replaces each operand that is a resolved SubqueryFilter with a VariableExpression
        /// holding its value. Setting expression to null marks that a new BinaryExpression must be
        /// built, so the caller sees a different reference. For example, col = (subquery) with a
        /// resolved value becomes a new col = variable expression.
        /// </summary>
        private BinaryExpression SubstituteSubqueryValues(BinaryExpression expression, KeySet resolvedSubqueries) {
            Expression left = expression.U();
            Expression right = expression.N();
            ConditionOperator op = expression.G();
            ILeafNode leftOperand = I();
            IObjectHolder2 value;
            if (leftOperand is SubqueryFilter && resolvedSubqueries.Contains((SubqueryFilter)leftOperand)) {
                value = leftOperand.FindItem(null);
                // An empty subquery value makes the whole comparison unsatisfiable here, signalled
                // by returning null.
                if (value.IsHeldObjectEmpty()) {
                    return null;
                }
                left = new VariableExpression(new SqlValue(value.GetHeldCount(), value.GetHeldObject(), (FormatOptions)null));
                expression = null;
            }
            ILeafNode rightOperand = base.S();
            if (rightOperand is SubqueryFilter && resolvedSubqueries.Contains((SubqueryFilter)rightOperand)) {
                value = rightOperand.FindItem(null);
                if (value.IsHeldObjectEmpty()) {
                    return null;
                }
                right = new VariableExpression(new SqlValue(value.GetHeldCount(), value.GetHeldObject(), (FormatOptions)null));
                expression = null;
            }
            return expression != null ? expression : new BinaryExpression(left, op, right);
        }
        /// <summary>
        /// All-or-nothing: if either operand cannot be remapped, the original expression comes back
        /// unchanged. Otherwise a new expression is built, even when both operands kept their
        /// originals, so two constant operands still count as a change to the caller.
        /// </summary>
        private BinaryExpression RemapColumns(BinaryExpression expression, OrderedColumnMap columnMap) {
            if (expression == null) {
                return null;
            }
            if (columnMap == null || columnMap.GetCount() == 0) {
                return expression;
            }
            Expression left = RemapOperand(I(), expression.U(), columnMap);
            if (left == null) {
                return expression;
            }
            Expression right = RemapOperand(base.S(), expression.N(), columnMap);
            if (right == null) {
                return expression;
            }
            return new BinaryExpression(left, expression.G(), right);
        }
        /// <summary>
        /// A constant column or constant InSubqueryCriteria keeps its original expression. A
        /// non-constant column must be a key in columnMap and becomes a ColumnReference to the
        /// mapped column's owner and text; anything else returns null and blocks remapping.
        /// </summary>
        private Expression RemapOperand(ILeafNode operand, Expression original, OrderedColumnMap columnMap) {
            if (operand is ColumnExpression2) {
                if (operand.IsRoot()) {
                    return original;
                }
                ColumnExpression2 column = (ColumnExpression2)operand;
                if (!columnMap.ContainsKey(column)) {
                    return null;
                }
                ColumnExpression2 mapped = columnMap.GetValue22(column);
                return new ColumnReference(mapped.GetNodeOwner(), mapped.GetNodeText());
            }
            if (operand is InSubqueryCriteria && operand.IsRoot()) {
                return original;
            }
            return null;
        }
        /// <summary>
        /// Adds one FilterNode for a batch of value groups: an IN expression over the batch plus
        /// key nodes built without a column map.
        /// </summary>
        private void AddInClauseGroup(SelectQuery query, ResultList<FilterNode> nodes, Expression[] arguments, ColumnExpression2[] keyColumns, ResultList<Expression[]> valueGroups, ResultList<ColumnExpression2[]> valueColumns, bool pushable, bool? truth, IWriterCursor cursor) {
            BinaryExpression expression = BuildInExpression(arguments, valueGroups);
            NodeSet keyNodes = BuildKeyNodeSet(query, keyColumns, valueColumns, (OrderedColumnMap)null, cursor);
            nodes.Add(new FilterNode(pushable, Printer.b().Ck(expression), truth, true, keyNodes));
        }
        /// <summary>
        /// Builds one key condition per value-column row and folds them together with
        /// CombineNodesDiff in Exact mode. Rows that yield no condition are skipped, so the result
        /// is null only when every row yields none or the inputs are absent.
        /// </summary>
        private NodeSet BuildKeyNodeSet(SelectQuery query, ColumnExpression2[] keyColumns, ResultList<ColumnExpression2[]> valueColumns, OrderedColumnMap columnMap, IWriterCursor cursor) {
            if (keyColumns == null || keyColumns.Length == 0 || valueColumns == null || valueColumns.F()) {
                return null;
            }
            NodeSet result = null;
            RowEnumerator<ColumnExpression2[]> rows = valueColumns.c();
            try {
                while (rows.MoveNext()) {
                    NodeSet condition = this.BuildKeyCondition(query, keyColumns, rows.Current, columnMap, cursor);
                    if (condition != null) {
                        result = result == null ? condition : NodeTable.CombineNodesDiff(result, condition, Mode.Exact, cursor.GetBuffer());
                    }
                }
            } finally {
                if (rows != null) {
                    ((IDisposable)rows).Dispose();
                }
            }
            return result;
        }
        /// <summary>
        /// One argument gives a IN (v1, v2) from the first element of each group; several give a
        /// tuple form. For example arguments [a, b] with groups [1, 2] and [3, 4] become (a, b) IN
        /// ((1, 2), (3, 4)).
        /// </summary>
        private static BinaryExpression BuildInExpression(Expression[] arguments, ResultList<Expression[]> valueGroups) {
            bool isTuple = arguments.Length > 1;
            Expression[] values = new Expression[valueGroups.ra()];
            for (int index = 0; index < valueGroups.ra(); index++) {
                Expression[] group = valueGroups.LB(index);
                if (isTuple) {
                    values[index] = new ArgumentHolder(group);
                } else {
                    values[index] = group[0];
                }
            }
            Expression left;
            if (isTuple) {
                left = new ArgumentHolder(arguments);
            } else {
                left = arguments[0];
            }
            Expression right = new ArgumentHolder(values);
            return new BinaryExpression(left, ConditionOperator.In, right);
        }
        /// <summary>
        /// Returns null when there are no value groups or the first group is null or empty.
        /// binding.k() selects between batched IN expressions and one ANDed equality chain per
        /// value group.
        /// </summary>
        internal PushedCriteria BuildInClauseCriteria(SelectQuery query, BindingInfo binding, Expression[] arguments, ColumnExpression2[] keyColumns, ResultList<Expression[]> valueGroups, ResultList<ColumnExpression2[]> valueColumns, bool pushable, bool? truth, IWriterCursor cursor) {
            if (valueGroups == null || valueGroups.F() || valueGroups.LB(0) == null || valueGroups.LB(0).Length == 0) {
                return null;
            }
            ResultList<FilterNode> nodes = new ResultList<FilterNode>();
            bool batched = binding.c();
            if (binding.k()) {
                ResultList<Expression[]> batch = new ResultList<Expression[]>();
                // Value columns travel with the batches only when there is one column array per
                // value group; otherwise key nodes are built without them.
                ResultList<ColumnExpression2[]> batchColumns = valueColumns != null && valueColumns.ra() == valueGroups.ra() ? new ResultList<ColumnExpression2[]>() : null;
                for (int index = 0; index < valueGroups.ra(); index++) {
                    batch.Add(valueGroups.LB(index));
                    if (batchColumns != null) {
                        batchColumns.Add(valueColumns.LB(index));
                    }
                    // A batch is flushed each time batch.ra() equals binding.N(), and any
                    // remainder after the loop is flushed once more, so no group is dropped.
                    if (batch.ra() == binding.N()) {
                        AddInClauseGroup(query, nodes, arguments, keyColumns, batch, batchColumns, pushable, truth, cursor);
                        batch.Clear();
                        if (batchColumns != null) {
                            batchColumns.Clear();
                        }
                    }
                }
                if (!batch.F()) {
                    AddInClauseGroup(query, nodes, arguments, keyColumns, batch, batchColumns, pushable, truth, cursor);
                }
            } else {
                for (int index = 0; index < valueGroups.ra(); index++) {
                    Expression[] group = valueGroups.LB(index);
                    ColumnExpression2[] groupColumns = valueColumns != null && valueColumns.ra() > index ? valueColumns.LB(index) : null;
                    // Each group, and its column array when present, must have exactly one entry
                    // per argument; any mismatch throws.
                    if (group.Length != arguments.Length || (groupColumns != null && groupColumns.Length != arguments.Length)) {
                        throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord("Number of items in the IN clause value group should be the same as the number of arguments in criteria."));
                    }
                    // Arguments [a, b] with group [1, 2] become (a = 1) AND (b = 2), built left to
                    // right.
                    PredicateNode condition = new BinaryExpression(arguments[0], ConditionOperator.Equal, group[0]);
                    for (int position = 1; position < arguments.Length; position++) {
                        BinaryExpression equality = new BinaryExpression(arguments[position], ConditionOperator.Equal, group[position]);
                        condition = new LogicalCondition(condition, LogicalOperator.And, equality);
                    }
                    NodeSet keyNodes = this.BuildKeyCondition(query, keyColumns, groupColumns, null, cursor);
                    nodes.Add(new FilterNode(pushable, Printer.b().Ck(condition), truth, true, keyNodes));
                }
            }
            // Multiple results are flagged when binding.c() holds with binding.N() of -1 or above
            // 1, or when there are no key columns but the query has a slicer.
            bool multiple = batched && (binding.N() == -1 || binding.N() > 1) || keyColumns == null && cursor.GetPath().Z(query) != null;
            return new PushedCriteria(nodes, multiple, cursor);
        }
        /// <summary>
        /// Returns null unless the cursor path's m(query) holds. Builder-supplied key columns take
        /// precedence; otherwise only a column compared with a constant yields a condition.
        /// </summary>
        internal NodeSet BuildJoinCondition(SelectQuery query, OrderedColumnMap columnMap, IWriterCursor cursor, ColumnExpression2[] keyColumns, ResultList<ColumnExpression2[]> keyColumnSets) {
            bool tracked = cursor.GetPath().m(query);
            if (!tracked) {
                return null;
            }
            if (keyColumns != null && keyColumnSets != null) {
                return BuildKeyNodeSet(query, keyColumns, keyColumnSets, columnMap, cursor);
            }
            ColumnExpression2 constant = null;
            ColumnExpression2 column = null;
            ConditionOperator kind = GetKind();
            // Only column-to-constant comparisons qualify, with the constant on either side;
            // subquery constants are excluded. A constant on the left mirrors the operator.
            if (I() is ColumnExpression2 && base.S() is ColumnExpression2) {
                ColumnExpression2 left = (ColumnExpression2)I();
                ColumnExpression2 right = (ColumnExpression2)base.S();
                if (right.IsRoot() && !(right is SubqueryConditionBase)) {
                    column = left;
                    constant = right;
                } else if (left.IsRoot() && !(left is SubqueryConditionBase)) {
                    column = right;
                    constant = left;
                    kind = MirrorOperator(kind);
                }
            }
            if (constant == null) {
                return null;
            }
            // Slices apply only to range operators, checked after mirroring; for example 5 < col
            // becomes col > 5, which can match the slicer's start time.
            TimeSpanSlicer slicer = IsRangeOperator(kind) ? this.FindTimeSlicer(kind, query, column, constant, cursor) : null;
            return BuildColumnCondition(column, constant, columnMap, cursor, kind, slicer);
        }
        /// <summary>
        /// Swaps the direction of range operators so the column can be treated as the left operand;
        /// Equal and other operators are symmetric and pass through.
        /// </summary>
        private static ConditionOperator MirrorOperator(ConditionOperator op) {
            if (op == ConditionOperator.Greater) return ConditionOperator.Less;
            if (op == ConditionOperator.GreaterOrEqual) return ConditionOperator.LessOrEqual;
            if (op == ConditionOperator.Less) return ConditionOperator.Greater;
            if (op == ConditionOperator.LessOrEqual) return ConditionOperator.GreaterOrEqual;
            return op;
        }
        /// <summary>
        /// Builds an Equal condition for each key column against the value at the same index and
        /// combines them with CombineNodes. A missing value, or any step that yields null, makes
        /// the whole result null; keys [k1, k2] with values [c1] give null.
        /// </summary>
        private NodeSet BuildKeyCondition(SelectQuery query, ColumnExpression2[] keyColumns, ColumnExpression2[] values, OrderedColumnMap columnMap, IWriterCursor cursor) {
            if (keyColumns == null || keyColumns.Length == 0) {
                return null;
            }
            if (!cursor.GetPath().m(query)) {
                return null;
            }
            NodeSet result = null;
            for (int index = 0; index < keyColumns.Length; index++) {
                ColumnExpression2 keyColumn = keyColumns[index];
                ColumnExpression2 value = values != null && values.Length > index ? values[index] : null;
                NodeSet condition = BuildColumnCondition(keyColumn, value, columnMap, cursor, ConditionOperator.Equal, (TimeSpanSlicer)null);
                result = result == null ? condition : NodeTable.CombineNodes(result, condition, Mode.Exact, cursor.GetBuffer());
                if (result == null) {
                    return null;
                }
            }
            return result;
        }
        /// <summary>
        /// The constant must be a constant column, otherwise null. The column is replaced by its
        /// mapped column when columnMap has it. With a slicer, a BranchNode is registered in the
        /// slices with true for Greater or GreaterOrEqual; otherwise a plain DecisionNode is used.
        /// </summary>
        internal static NodeSet BuildColumnCondition(ColumnExpression2 column, ColumnExpression2 constant, OrderedColumnMap columnMap, IWriterCursor cursor, ConditionOperator op, TimeSpanSlicer slicer) {
            if (constant == null || !constant.IsRoot()) {
                return null;
            }
            DecisionNode valueNode = new DecisionNode(constant, cursor.GetComparer());
            NodeEntry entry = new NodeEntry(valueNode, op, Mode.Exact);
            Conjunction terms = new Conjunction();
            terms.Add(entry);
            if (columnMap != null && columnMap.ContainsKey(column)) {
                column = columnMap.GetValue22(column);
            }
            DecisionNode columnNode;
            if (slicer != null) {
                BranchNode branch = new BranchNode(column, cursor.GetComparer());
                slicer.AddToSlices(branch, op == ConditionOperator.GreaterOrEqual || op == ConditionOperator.Greater);
                columnNode = branch;
            } else {
                columnNode = new DecisionNode(column, cursor.GetComparer());
            }
            Disjunction disjunction = new Disjunction(columnNode, terms);
            return new NodeSet(columnNode, disjunction, cursor);
        }
        /// <summary>
        /// All evaluation goes through the strategy chosen in the constructor, so Enter must have
        /// initialized it first.
        /// </summary>
        protected override IObjectHolder2 ApplyOperator(IObjectHolder2 left, IObjectHolder2 right) {
            return strategy.Evaluate(left, right);
        }
        protected override IObjectHolder2 ApplyOperatorDefault(IObjectHolder2 left, IObjectHolder2 right) {
            return ApplyOperator(left, right);
        }
        /// <summary>
        /// A slicer applies only when the column belongs to query by alias, Greater or
        /// GreaterOrEqual targets the slicer's start time column, or Less or LessOrEqual targets
        /// its end time column, names compared with NamesEqual.
        /// </summary>
        private TimeSpanSlicer FindTimeSlicer(ConditionOperator op, SelectQuery query, ColumnExpression2 column, ColumnExpression2 constant, IWriterCursor cursor) {
            if (column == null || constant == null) {
                return null;
            }
            if (!StringUtil.NamesEqual(column.GetNodeOwner().GetAlias(), query.GetAlias())) {
                return null;
            }
            TimeSpanSlicer slicer = cursor.GetPath().Z(query);
            if (slicer == null) {
                return null;
            }
            bool isStart = (op == ConditionOperator.Greater || op == ConditionOperator.GreaterOrEqual) && StringUtil.NamesEqual(slicer.GetStartTime(), column.GetNodeText());
            if (isStart) {
                return slicer;
            }
            bool isEnd = (op == ConditionOperator.Less || op == ConditionOperator.LessOrEqual) && StringUtil.NamesEqual(slicer.GetEndTime(), column.GetNodeText());
            return isEnd ? slicer : null;
        }
        private bool IsRangeOperator(ConditionOperator op) {
            return op == ConditionOperator.GreaterOrEqual || op == ConditionOperator.Greater || op == ConditionOperator.LessOrEqual || op == ConditionOperator.Less;
        }
        /// <summary>
        /// Matches any of { } ( ) [ ] . + * ? ^ $ | so that EscapeRegex can prefix each with a
        /// backslash. Backslash itself is not in the set, which is why LikeStrategy doubles it
        /// separately.
        /// </summary>
        private static Regex RegexSpecialChars = new Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");
        /// <summary>
        /// Base for every operator's evaluation. Initialize must run before Evaluate because it
        /// supplies the context. Evaluate maps empty operands to Unknown by default and otherwise
        /// delegates to Compare.
        /// </summary>
        private abstract class ComparisonStrategy {
            protected IWriterCursor context;
            /// <summary>
            /// Computed once, on the first evaluation past the null check, and then reused for
            /// every later call.
            /// </summary>
            private bool forceOpen;
            protected abstract ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor);
            protected IWriterCursor GetContext() {
                return this.context;
            }
            /// <summary>
            /// Default null rule: an empty value on either side yields Unknown; subclasses override
            /// this to compare empties or to ignore them.
            /// </summary>
            protected virtual bool IsNullOperand(IObjectHolder2 left, IObjectHolder2 right) {
                return left.IsHeldObjectEmpty() || right.IsHeldObjectEmpty();
            }
            public Literal Evaluate(IObjectHolder2 left, IObjectHolder2 right) {
                if (IsNullOperand(left, right)) {
                    return ThreeValuedBoolean.Unknown;
                }
                if (this.firstEvaluation) {
                    // True when one operand's held count is 5 and the other operand was constant
                    // at initialization.
                    forceOpen = left.GetHeldCount() == 5 && constantOperands[1] || right.GetHeldCount() == 5 && constantOperands[0];
                    this.firstEvaluation = false;
                }
                if (forceOpen) {
                    // The context is opened only for the comparison and its previous state is
                    // restored in finally, even if Compare throws.
                    bool wasOpen = this.context.IsOpen();
                    this.context.SetOpen(forceOpen);
                    try {
                        return this.Compare(left, right, this.context);
                    } finally {
                        this.context.SetOpen(wasOpen);
                    }
                }
                return this.Compare(left, right, this.context);
            }
            /// <summary>
            /// The context is set before OnInitialize because subclass hooks read it, such as the
            /// Like regex options and the provider context for custom operators.
            /// </summary>
            public void Initialize(IWriterCursor cursor, ILeafNode left, ILeafNode right) {
                this.context = cursor;
                OnInitialize(left, right);
                constantOperands[0] = left.IsRoot();
                constantOperands[1] = right.IsRoot();
            }
            public virtual void OnInitialize(ILeafNode left, ILeafNode right) {
            }
            /// <summary>
            /// Index 0 records whether the left operand was constant at initialization, index 1 the
            /// right.
            /// </summary>
            private readonly bool[] constantOperands = new bool[2];
            private bool firstEvaluation = true;
            protected ComparisonStrategy() {
            }
        }
        /// <summary>
        /// The comparison strategies map the sign of CompareHeldObject onto True or False; they
        /// reach here only after the null check has passed.
        /// </summary>
        private sealed class GreaterThanStrategy : ComparisonStrategy {
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                return left.CompareHeldObject(right, cursor) > 0 ? ThreeValuedBoolean.True : ThreeValuedBoolean.False;
            }
            public GreaterThanStrategy() {
            }
        }
        private sealed class GreaterOrEqualStrategy : ComparisonStrategy {
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                return left.CompareHeldObject(right, cursor) >= 0 ? ThreeValuedBoolean.True : ThreeValuedBoolean.False;
            }
            public GreaterOrEqualStrategy() {
            }
        }
        private class EqualStrategy : ComparisonStrategy {
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                return left.CompareHeldObject(right, cursor) == 0 ? ThreeValuedBoolean.True : ThreeValuedBoolean.False;
            }
            public EqualStrategy() {
            }
        }
        /// <summary>
        /// Inverse of EqualStrategy: only a zero comparison gives False.
        /// </summary>
        private class NotEqualStrategy : ComparisonStrategy {
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                return left.CompareHeldObject(right, cursor) == 0 ? ThreeValuedBoolean.False : ThreeValuedBoolean.True;
            }
            public NotEqualStrategy() {
            }
        }
        private sealed class LessThanStrategy : ComparisonStrategy {
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                return left.CompareHeldObject(right, cursor) < 0 ? ThreeValuedBoolean.True : ThreeValuedBoolean.False;
            }
            public LessThanStrategy() {
            }
        }
        private sealed class LessOrEqualStrategy : ComparisonStrategy {
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                return left.CompareHeldObject(right, cursor) <= 0 ? ThreeValuedBoolean.True : ThreeValuedBoolean.False;
            }
            public LessOrEqualStrategy() {
            }
        }
        /// <summary>
        /// With the null check disabled, empty operands reach CompareHeldObject, so NotDistinctFrom
        /// gives True or False and never Unknown.
        /// </summary>
        private sealed class EqualNoNullStrategy : EqualStrategy {
            protected override bool IsNullOperand(IObjectHolder2 left, IObjectHolder2 right) {
                return false;
            }
            public EqualNoNullStrategy() {
            }
        }
        /// <summary>
        /// Same as EqualNoNullStrategy but inverted, for DistinctFrom.
        /// </summary>
        private sealed class NotEqualNoNullStrategy : NotEqualStrategy {
            protected override bool IsNullOperand(IObjectHolder2 left, IObjectHolder2 right) {
                return false;
            }
            public NotEqualNoNullStrategy() {
            }
        }
        /// <summary>
        /// Translates a LIKE pattern into an anchored regular expression and matches the left value
        /// against it.
        /// </summary>
        private sealed class LikeStrategy : ComparisonStrategy {
            private Regex pattern;
            private readonly string escape;
            /// <summary>
            /// True once the regex was built from a constant pattern at initialization; otherwise
            /// Compare builds it on every call from the right value.
            /// </summary>
            private bool prepared;
            public LikeStrategy(string escape) {
                this.escape = escape;
            }
            private string EscapeRegex(string text) {
                return FilterPredicate2.RegexSpecialChars.Replace(text, "\\$0");
            }
            /// <summary>
            /// Walks the pattern once. A doubled escape gives a literal escape, an escape before
            /// any other character gives that character literally, and a trailing lone escape is
            /// dropped. Percent becomes .*, underscore becomes ., and brackets pass through raw.
            /// For example a%b_ becomes ^a.*b.$ and, with backslash as escape, 50\% becomes ^50%$.
            /// </summary>
            private string ToRegexPattern(string likePattern) {
                bool hasEscape = escape != null && escape.Length > 0;
                int escapeLength = hasEscape ? escape.Length : 0;
                TextBuilder builder = new TextBuilder();
                int position = 0;
                int length = likePattern.Length;
                while (position < length) {
                    string single, escaped;
                    if (hasEscape && position + escapeLength <= length && StringUtil2.UU(StringHelper.N(likePattern, position), escape, false)) {
                        if (position + escapeLength * 2 <= length && StringUtil2.UU(StringHelper.N(likePattern, position + escapeLength), escape, false)) {
                            escaped = EscapeRegex(escape);
                            // EscapeRegex leaves a backslash unchanged because it is not in the
                            // special set, so the backslash is written doubled here to match
                            // literally.
                            if ("\\".Equals(escape) && escaped.Equals(escape)) {
                                builder.Md("\\\\");
                            } else {
                                builder.Md(escaped);
                            }
                            position += escapeLength * 2;
                        } else {
                            position += escapeLength;
                            if (position < length) {
                                single = StringHelper.Y(likePattern, position, position + 1);
                                escaped = EscapeRegex(single);
                                if ("\\".Equals(single) && escaped.Equals(single)) {
                                    builder.Md("\\\\");
                                } else {
                                    builder.Md(escaped);
                                }
                                position++;
                            }
                        }
                    } else {
                        char current = likePattern[position];
                        if (current == '%') {
                            builder.Md(".*");
                        } else if (current == '_') {
                            builder.Md(".");
                        } else if (current == '[' || current == ']') {
                            // Brackets are copied without escaping, so bracketed character sets in
                            // the pattern reach the regex as sets.
                            builder.Md(current);
                        } else {
                            single = StringHelper.Y(likePattern, position, position + 1);
                            escaped = EscapeRegex(single);
                            if ("\\".Equals(single) && escaped.Equals(single)) {
                                builder.Md("\\\\");
                            } else {
                                builder.Md(escaped);
                            }
                        }
                        position++;
                    }
                }
                // The anchors make the whole value match, as LIKE requires, rather than any
                // substring.
                return "^" + builder.ToString() + "$";
            }
            public override void OnInitialize(ILeafNode left, ILeafNode right) {
                if (right.IsRoot()) {
                    IObjectHolder2 value = right.FindItem(null);
                    BuildRegex(value);
                    prepared = true;
                }
            }
            /// <summary>
            /// An empty pattern leaves no regex, which Compare reports as Unknown. Singleline lets
            /// . and .* match newlines; IgnoreCase is added when GetContext().HasValue() holds.
            /// </summary>
            private void BuildRegex(IObjectHolder2 value) {
                if (value == null || value.IsHeldObjectEmpty()) {
                    this.pattern = null;
                    return;
                }
                string likePattern = value.GetHeldObject().ToString();
                string regexText = this.ToRegexPattern(likePattern);
                RegexOptions options = RegexOptions.Singleline;
                if (GetContext().HasValue()) {
                    options |= RegexOptions.IgnoreCase;
                }
                this.pattern = new Regex(regexText, options);
            }
            /// <summary>
            /// Only an empty left value short-circuits here; an empty pattern is handled through
            /// the null regex in Compare.
            /// </summary>
            protected override bool IsNullOperand(IObjectHolder2 left, IObjectHolder2 right) {
                return left.IsHeldObjectEmpty();
            }
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                if (!prepared) {
                    BuildRegex(right);
                }
                if (this.pattern == null) {
                    return ThreeValuedBoolean.Unknown;
                }
                return this.pattern.IsMatch(left.GetHeldObject().ToString()) ? ThreeValuedBoolean.True : ThreeValuedBoolean.False;
            }
        }
        /// <summary>
        /// Returns False for every input, including empty operands, because the null check is
        /// disabled.
        /// </summary>
        private sealed class NeverMatchStrategy : ComparisonStrategy {
            protected override bool IsNullOperand(IObjectHolder2 left, IObjectHolder2 right) {
                return false;
            }
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                return ThreeValuedBoolean.False;
            }
            public NeverMatchStrategy() {
            }
        }
        /// <summary>
        /// Membership test that delegates to the right value when it is a CriteriaBase, giving
        /// False for any other right value. ignoreNulls disables the default Unknown for empty
        /// operands.
        /// </summary>
        private class MembershipStrategy : ComparisonStrategy {
            private readonly bool ignoreNulls;
            public MembershipStrategy(bool ignoreNulls) {
                this.ignoreNulls = ignoreNulls;
            }
            protected override bool IsNullOperand(IObjectHolder2 left, IObjectHolder2 right) {
                return !this.ignoreNulls && base.IsNullOperand(left, right);
            }
            protected virtual bool MatchesValue(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                if (!(right is CriteriaBase)) {
                    return false;
                }
                return ((CriteriaBase)right).G(left, cursor);
            }
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                return MatchesValue(left, right, cursor) ? ThreeValuedBoolean.True : ThreeValuedBoolean.False;
            }
        }
        private sealed class NullableMembershipStrategy : MembershipStrategy {
            private readonly bool negate;
            /// <summary>
            /// For plain In the default null rule stays on; for NullSafeIn and NullSafeNotIn it is
            /// off, so empty values are looked up in the set.
            /// </summary>
            public NullableMembershipStrategy(ConditionOperator op) : base(op == ConditionOperator.NullSafeIn || op == ConditionOperator.NullSafeNotIn) {
                negate = op == ConditionOperator.NullSafeNotIn;
            }
            protected override bool MatchesValue(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                // The right value is assumed to be an ExpressionSet. Negation is an exclusive or:
                // NullSafeNotIn with the candidate present gives true != true, which is False.
                return negate != ((ExpressionSet)right).ContainsCandidate(left);
            }
        }
        /// <summary>
        /// Never Unknown: a CriteriaBase right value is tested for membership, and any other value
        /// is compared directly for equality.
        /// </summary>
        private class EqualityMembershipStrategy : MembershipStrategy {
            public EqualityMembershipStrategy() : base(true) {
            }
            protected override bool IsNullOperand(IObjectHolder2 left, IObjectHolder2 right) {
                return false;
            }
            protected override bool MatchesValue(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                if (right is CriteriaBase) {
                    return base.MatchesValue(left, right, cursor);
                }
                return left.CompareHeldObject(right, cursor) == 0;
            }
        }
        private sealed class InvertedEqualityStrategy : EqualityMembershipStrategy {
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                // Anything other than the True instance from the base becomes True, so a match
                // gives False and a miss gives True.
                return (object)base.Compare(left, right, cursor) == (object)ThreeValuedBoolean.True ? ThreeValuedBoolean.False : ThreeValuedBoolean.True;
            }
            public InvertedEqualityStrategy() {
            }
        }
        /// <summary>
        /// Keeps the default null rule, so NOT IN with an empty operand is Unknown, while a match
        /// gives False.
        /// </summary>
        private sealed class NegatedMembershipStrategy : MembershipStrategy {
            public NegatedMembershipStrategy() : base(false) {
            }
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                return MatchesValue(left, right, cursor) ? ThreeValuedBoolean.False : ThreeValuedBoolean.True;
            }
        }
        private sealed class DynamicInvokeStrategy : ComparisonStrategy {
            private ScalarFunctionBase function;
            private ProviderContext evaluationContext;
            /// <summary>
            /// Both the operator function and its provider context are created at initialization
            /// from the cursor's GetCurrent(), which is why Initialize has to precede Compare.
            /// </summary>
            public override void OnInitialize(ILeafNode left, ILeafNode right) {
                base.OnInitialize(left, right);
                this.function = new OperatorFunction();
                evaluationContext = new DefaultProviderContext(this.context.GetCurrent());
            }
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                try {
                    object[] arguments = new object[2];
                    arguments[0] = left.GetHeldObject();
                    arguments[1] = right.GetHeldObject();
                    object result = this.function.Invoke(evaluationContext, arguments);
                    // The function's result counts as a match only when it compares equal to
                    // ThreeValuedBoolean.True; any exception during the call yields False.
                    return new Literal(result, (string)null).CompareHeldObject(ThreeValuedBoolean.True, cursor) == 0 ? ThreeValuedBoolean.True : ThreeValuedBoolean.False;
                } catch (Exception) {
                    return ThreeValuedBoolean.False;
                }
            }
            public DynamicInvokeStrategy() {
            }
        }
        private sealed class IndeterminateStrategy : ComparisonStrategy {
            protected override ThreeValuedBoolean Compare(IObjectHolder2 left, IObjectHolder2 right, IWriterCursor cursor) {
                return ThreeValuedBoolean.Unknown;
            }
            public IndeterminateStrategy() {
            }
        }
    }
    /// <summary>
    /// SortedDictionary with helpers. Replace22 removes before adding, so an existing key is
    /// overwritten instead of Add throwing on a duplicate; GetValue22 uses the indexer and throws
    /// for a missing key.
    /// </summary>
    internal class SortedMap<TKey, TValue> : SortedDictionary<TKey, TValue> {
        public SortedMap() {
        }
        public SortedMap(IComparer<TKey> comparer) : base(comparer) {
        }
        public void Replace22(TKey key, TValue value) {
            base.Remove(key);
            base.Add(key, value);
        }
        public TValue GetValue22(TKey key) {
            return base[key];
        }
        public int GetCount() {
            return Keys.Count;
        }
    }
    internal class ComparerSortedMap<TKey, TValue> : SortedMap<TKey, TValue> {
        public ComparerSortedMap() {
        }
        public ComparerSortedMap(IComparer<TKey> comparer) : base(comparer) {
        }
    }
    /// <summary>
    /// Maps columns to replacement columns, ordered and looked up through ColumnComparer rather
    /// than reference equality.
    /// </summary>
    internal class OrderedColumnMap : ComparerSortedMap<ColumnExpression2, ColumnExpression2> {
        /// <summary>
        /// DefaultComparer is a static field, so it is initialized before this constructor runs
        /// even though it is declared further down.
        /// </summary>
        public OrderedColumnMap() : base((IComparer<ColumnExpression2>)DefaultComparer) {
        }
        private static OrderedColumnMap.ColumnComparer DefaultComparer = new OrderedColumnMap.ColumnComparer();
        public sealed class ColumnComparer : IComparer<ColumnExpression2> {
            public int Compare(ColumnExpression2 x, ColumnExpression2 y) {
                // Constant columns sort first and never compare equal, so they cannot be found as
                // keys. Ordering is by name, then owner alias, ignoring case.
                if (x.IsRoot() || y.IsRoot()) {
                    return x.IsRoot() ? -1 : 1;
                }
                // Names compare case-insensitively, so Amount and amount tie and fall through to
                // the owner alias.
                int result = StringUtil.CompareIgnoreCase(x.GetNodeText(), y.GetNodeText());
                if (result != 0) {
                    return result;
                }
                // Same-named columns from differently aliased owners remain separate keys.
                return StringUtil.CompareIgnoreCase(x.GetNodeOwner().GetAlias(), y.GetNodeOwner().GetAlias());
            }
            public ColumnComparer() {
            }
        }
    }
    /// <summary>
    /// Holds the subquery filters whose values are resolved; SubstituteSubqueryValues replaces only
    /// operands found in this set.
    /// </summary>
    internal class KeySet : HashSet<SubqueryFilter> {
        public KeySet() {
        }
    }
}
