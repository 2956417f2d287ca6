/*
 * Static predicates that inspect a query's shape. They check whether a select list holds aggregate
 * calls and whether a query is a join-free aggregate over plain columns. They also check whether
 * the join chains formed by parent links and table-ref bindings are consistent. Several of them
 * recurse along the chains, with GetRootTableField following table refs and GetTopParent following
 * parents.
 */
namespace QueryEngine {
    using System;


    internal sealed class QueryShapeChecker {
        /// <summary>
        /// Returns true at the first column holding an aggregate call anywhere in its call tree; an
        /// empty list gives false.
        /// </summary>
        public static bool HasMatchingItem(ColumnList<ColumnBase> columns) {
            bool found = false;
            foreach (ColumnBase column in columns) {
                if (IsSimpleExpression(column)) {
                    found = true;
                    break;
                }
            }
            return found;
        }
        /// <summary>
        /// True when the expression is a routine call that is an aggregate or has one among its
        /// nested arguments. Example: UPPER(MAX(x)) is true, while UPPER(x) is false because x is
        /// not a routine.
        /// </summary>
        public static bool IsSimpleExpression(ExpressionBase expression) {
            bool found = false;
            RoutineReference routine = expression as RoutineReference;
            if (routine != null) {
                ColumnList<ExpressionBase> arguments = routine.GetArguments();
                if (DataTypeMapper.IsAggregateFunction(routine.GetName())) {
                    found = true;
                } else {
                    foreach (ExpressionBase argument in arguments) {
                        if (IsSimpleExpression(argument)) {
                            found = true;
                            break;
                        }
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// True only when the source is a QueryBlock with more than one field; other sources give
        /// false.
        /// </summary>
        protected internal static bool HasSingleColumn(ColumnSource source) {
            bool result = false;
            QueryBlock block = source as QueryBlock;
            if (block != null) {
                if (block.GetFieldList().Count() > 1) {
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// True only when there are no joins, at least one item is supported, and none is
        /// unsupported.
        /// </summary>
        protected internal static bool IsSimpleAggregateQuery(ColumnSource source) {
            if (source.GetJoinList().Count() > 0) {
                return false;
            }
            bool hasSupported = false;
            bool hasUnsupported = false;
            ColumnList<ColumnBase> columns = source.GetTableSources();
            foreach (ColumnBase column in columns) {
                RoutineReference routine = column as RoutineReference;
                if (routine != null) {
                    string name = routine.GetName();
                    // SUM, COUNT and COUNT_BIG, compared after normalising the name, reject the
                    // query at once.
                    if (StringUtil.AreEqual("SUM", StringUtil.Normalize(name)) || StringUtil.AreEqual("COUNT", StringUtil.Normalize(name)) || StringUtil.AreEqual("COUNT_BIG", StringUtil.Normalize(name))) {
                        return false;
                    }
                    if (DataTypeMapper.IsAggregateFunction(name)) {
                        ColumnList<ExpressionBase> arguments = routine.GetArguments();
                        // An aggregate counts as supported only when its first argument is a plain
                        // ColumnRef. Non-aggregate routines leave both flags untouched.
                        if (arguments.ItemAt(0) is ColumnRef) {
                            hasSupported = true;
                        } else {
                            hasUnsupported = true;
                        }
                    }
                } else if (column is ColumnReference2) {
                    // A column reference counts as supported only when the source has no primary
                    // field or is the NO_TABLE_QUERY_TABLE placeholder. Otherwise it is ignored.
                    if (source.GetPrimaryField() == null || StringUtil.AreEqual("NO_TABLE_QUERY_TABLE", source.GetTableName())) {
                        hasSupported = true;
                    }
                } else {
                    hasUnsupported = true;
                }
            }
            return hasUnsupported ? false : hasSupported;
        }
        /// <summary>
        /// Follows table-ref bindings from the field and returns true as soon as a field with a
        /// parent is reached. It returns false when the chain ends first.
        /// </summary>
        protected internal static bool IsLeafJoin(QueryField field) {
            bool result = false;
            if (field.HasParent()) {
                result = true;
            } else if (field.HasTableRef()) {
                Binding binding = field.GetTableRef();
                result = IsLeafJoin(binding.GetField());
            }
            return result;
        }
        /// <summary>
        /// Validates the parent chain first, then the field's own binding. The join's left side is
        /// the field, or the root table of its parent's chain. The right side is the topmost parent
        /// of the bound field.
        /// </summary>
        protected internal static bool IsJoinTreeValid(QueryField field) {
            bool valid;
            if (field.HasParent()) {
                valid = IsJoinTreeValid(field.GetParentField());
            } else {
                valid = true;
            }
            if (valid && field.HasTableRef()) {
                Binding binding = field.GetTableRef();
                QueryField left = field;
                if (field.HasParent()) {
                    left = GetRootTableField(field.GetParentField());
                }
                QueryField right = GetTopParent(binding.GetField());
                // A missing condition is accepted. Otherwise the condition must be an equality
                // linking the two sides in either orientation.
                bool conditionMatches = MatchesEitherOrientation(binding.GetCondition(), left, right) || null == binding.GetCondition();
                // When the right side has its own binding, both bindings must use the same join
                // type. Validation then continues from the right side.
                bool joinTypeMatches = right.HasTableRef() ? binding.GetJoinType() == right.GetTableRef().GetJoinType() : true;
                valid = conditionMatches && joinTypeMatches;
                if (valid) {
                    valid = IsJoinTreeValid(right);
                }
            }
            return valid;
        }
        /// <summary>
        /// True only for a pure-equality leaf whose two sides, both cast to ResultColumn, pair with
        /// first and second by display name or by table alias, in either order. Example: a.id =
        /// b.id with first aliased a and second aliased b matches forward.
        /// </summary>
        protected internal static bool MatchesEitherOrientation(Expression condition, QueryField first, QueryField second) {
            bool matches = false;
            if (condition is LeafExpression && TreeRewriter.IsPureEquality(condition)) {
                ResultColumn left = (ResultColumn)((LeafExpression)condition).GetLeft();
                ResultColumn right = (ResultColumn)((LeafExpression)condition).GetRight();
                bool namesForward = StringUtil.AreEqual(first.GetDisplayName(), left.GetDisplayName()) && StringUtil.AreEqual(second.GetDisplayName(), right.GetDisplayName());
                bool namesReversed = StringUtil.AreEqual(first.GetDisplayName(), right.GetDisplayName()) && StringUtil.AreEqual(second.GetDisplayName(), left.GetDisplayName());
                bool aliasesForward = StringUtil.AreEqual(first.GetAlias(), left.GetTable().GetAlias()) && StringUtil.AreEqual(second.GetAlias(), right.GetTable().GetAlias());
                bool aliasesReversed = StringUtil.AreEqual(first.GetAlias(), right.GetTable().GetAlias()) && StringUtil.AreEqual(second.GetAlias(), left.GetTable().GetAlias());
                if (namesForward || namesReversed || aliasesForward || aliasesReversed) {
                    matches = true;
                }
            }
            return matches;
        }
        /// <summary>
        /// A null binding is true. Otherwise every binding along the table-ref chain must carry a
        /// pure-equality condition.
        /// </summary>
        protected internal static bool IsRootedAtTable(Binding binding) {
            bool result = true;
            if (binding != null) {
                result = TreeRewriter.IsPureEquality(binding.GetCondition());
                if (result) {
                    result = IsRootedAtTable(binding.GetField().GetTableRef());
                }
            }
            return result;
        }
        private static QueryField GetRootTableField(QueryField field) {
            QueryField result = field;
            if (field.HasTableRef()) {
                Binding binding = field.GetTableRef();
                QueryField target = binding.GetField();
                result = GetRootTableField(target);
            }
            return result;
        }
        private static QueryField GetTopParent(QueryField field) {
            QueryField result = field;
            if (field.HasParent()) {
                QueryField parent = field.GetParentField();
                result = GetTopParent(parent);
            }
            return result;
        }
    }
}
