/*
 * Rewrites IS DISTINCT FROM and IS NOT DISTINCT FROM into expressions built from NotEqual, Is and
 * IsNot comparisons joined by And, Or and NOT. Conditions are walked through Rewrite(TableRef),
 * which replaces each distinct-style comparison and then walks the result again, while a
 * BinaryPredicate used as a column becomes a CASE routine around the same expansion. Scalar pairs
 * become null-aware boolean formulas. ExpandComposite first routes lists and subqueries to helpers
 * that split them into per-element comparisons or into a rewritten subquery, all of which call
 * back into BuildComparison.
 */
#pragma warning disable CS1591

namespace QueryRewriting {
    internal class DistinctFromRewriter : BaseRewriter {
        protected override NamedReference Rewrite(NamedReference column) {
            // A BinaryPredicate column becomes a CASE routine whose arguments are a null first
            // slot, the expanded condition, then RowMatch.E() and RowMatch.u(); GetQualifiedName
            // decides whether the NOT DISTINCT form is built.
            if (column is BinaryPredicate) {
                BinaryPredicate predicate = (BinaryPredicate)column;
                SchemaNode left = predicate.GetLeft();
                SchemaNode right = predicate.GetAlias();
                TableRef condition;
                if (predicate.GetQualifiedName()) {
                    condition = BuildNotDistinctFrom(left, right);
                } else {
                    condition = BuildDistinctFrom(left, right);
                }
                ColumnCollection<SchemaNode> arguments = new ColumnCollection<SchemaNode>();
                arguments.Add(null);
                arguments.Add(condition);
                arguments.Add(RowMatch.E());
                arguments.Add(RowMatch.u());
                string alias = ((NamedReference)predicate).GetAlias();
                // The predicate's alias is carried onto the CASE routine only when IsDelimited
                // holds.
                if (predicate.IsDelimited()) {
                    return new RoutineReference("CASE", alias, arguments);
                }
                return new RoutineReference("CASE", arguments);
            }
            return base.Rewrite(column);
        }

        protected override TableRef Rewrite(TableRef condition) {
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                SchemaNode left = Rewrite(logical.o());
                SchemaNode right = Rewrite(logical.s());
                // If neither operand changed by reference, the original node is returned, so
                // unchanged subtrees are not rebuilt.
                if (ReferenceEquals(left, logical.o()) && ReferenceEquals(right, logical.s())) {
                    return logical;
                }
                if (left != null && right != null) {
                    return new LogicalExpression(left, logical.F(), right);
                }
                // When one operand rewrote to null, the other is returned on its own, which
                // removes the And or Or around it; when both are null the result is null.
                if (left != null) {
                    return (TableRef)left;
                }
                if (right != null) {
                    return (TableRef)right;
                }
                return null;
            }
            if (condition is ComparisonExpression) {
                ComparisonExpression comparison = (ComparisonExpression)condition;
                if (comparison.W() == ComparisonOp.IsDistinctFrom) {
                    // The replacement is passed back through Rewrite so that its operands and any
                    // nested conditions are walked as well.
                    return Rewrite(ReplaceDistinctFrom(comparison));
                }
                if (comparison.W() == ComparisonOp.IsNotDistinctFrom) {
                    return Rewrite(ReplaceNotDistinctFrom(comparison));
                }
                SchemaNode left = Rewrite(comparison.D());
                SchemaNode right = Rewrite(comparison.L());
                if (ReferenceEquals(left, comparison.D()) && ReferenceEquals(right, comparison.L())) {
                    return comparison;
                }
                if (left != null && right != null) {
                    return new ComparisonExpression(left, comparison.W(), right);
                }
                // Unlike the logical case, a comparison is dropped as a whole if either operand
                // rewrote to null.
                return null;
            }
            return base.Rewrite(condition);
        }

        private TableRef ReplaceDistinctFrom(ComparisonExpression comparison) {
            // Guards against being called with a comparison that uses any other operator.
            if (comparison.W() != ComparisonOp.IsDistinctFrom) {
                ExceptionFactory.W("Incorrect criteria supplied to function 'replaceDistinctFrom'.");
            }
            SchemaNode left = comparison.D();
            SchemaNode right = comparison.L();
            return BuildDistinctFrom(left, right);
        }

        private TableRef BuildDistinctFrom(SchemaNode left, SchemaNode right) {
            TableRef expanded = ExpandComposite(left, right, false);
            if (expanded != null) {
                return expanded;
            }
            // A null literal on either side reduces the test to one IsNot comparison on the other
            // side; the right side is checked first.
            if (IsNullLiteral(right)) {
                return new ComparisonExpression(left, ComparisonOp.IsNot, (SchemaNode)RowMatch.W());
            }
            if (IsNullLiteral(left)) {
                return new ComparisonExpression(right, ComparisonOp.IsNot, (SchemaNode)RowMatch.W());
            }
            // The Is tests get cloned operands, so they do not share the left and right nodes used
            // by notEqual.
            ComparisonExpression leftIsNull = new ComparisonExpression((SchemaNode)left.Clone(), ComparisonOp.Is, (SchemaNode)RowMatch.W());
            ComparisonExpression rightIsNull = new ComparisonExpression((SchemaNode)right.Clone(), ComparisonOp.Is, (SchemaNode)RowMatch.W());
            ComparisonExpression notEqual = new ComparisonExpression(left, ComparisonOp.NotEqual, right);
            LogicalExpression eitherNull = new LogicalExpression(leftIsNull, LogicalOperator.Or, rightIsNull);
            LogicalExpression differs = new LogicalExpression(notEqual, LogicalOperator.Or, eitherNull);
            LogicalExpression bothNull = new LogicalExpression(leftIsNull, LogicalOperator.And, rightIsNull);
            NotNode notBothNull = new NotNode(bothNull);
            // The result is (notEqual Or eitherNull) And NOT bothNull. Traced by the variable
            // names: if only leftIsNull holds, eitherNull is true and bothNull is false, giving
            // true; if both hold, NOT bothNull makes it false; if neither holds, the result rests
            // on notEqual.
            return new LogicalExpression(differs, LogicalOperator.And, notBothNull);
        }

        private TableRef ReplaceNotDistinctFrom(ComparisonExpression comparison) {
            if (comparison.W() != ComparisonOp.IsNotDistinctFrom) {
                ExceptionFactory.W("Incorrect criteria supplied to function 'replaceNotDistinctFrom'.");
            }
            SchemaNode left = comparison.D();
            SchemaNode right = comparison.L();
            return BuildNotDistinctFrom(left, right);
        }

        private TableRef BuildNotDistinctFrom(SchemaNode left, SchemaNode right) {
            TableRef expanded = ExpandComposite(left, right, true);
            if (expanded != null) {
                return expanded;
            }
            // Mirror of BuildDistinctFrom: a null literal side becomes a single Is comparison on
            // the other side.
            if (IsNullLiteral(right)) {
                return new ComparisonExpression(left, ComparisonOp.Is, (SchemaNode)RowMatch.W());
            }
            if (IsNullLiteral(left)) {
                return new ComparisonExpression(right, ComparisonOp.Is, (SchemaNode)RowMatch.W());
            }
            ComparisonExpression leftIsNull = new ComparisonExpression((SchemaNode)left.Clone(), ComparisonOp.Is, (SchemaNode)RowMatch.W());
            ComparisonExpression rightIsNull = new ComparisonExpression((SchemaNode)right.Clone(), ComparisonOp.Is, (SchemaNode)RowMatch.W());
            ComparisonExpression notEqual = new ComparisonExpression(left, ComparisonOp.NotEqual, right);
            LogicalExpression eitherNull = new LogicalExpression(leftIsNull, LogicalOperator.Or, rightIsNull);
            LogicalExpression bothNull = new LogicalExpression(leftIsNull, LogicalOperator.And, rightIsNull);
            LogicalExpression differs = new LogicalExpression(notEqual, LogicalOperator.Or, eitherNull);
            NotNode same = new NotNode(differs);
            // The result is NOT (notEqual Or eitherNull) Or bothNull: true when both Is tests
            // hold, false when exactly one holds, and otherwise true only when notEqual is false.
            return new LogicalExpression(same, LogicalOperator.Or, bothNull);
        }

        private TableRef BuildComparison(SchemaNode left, SchemaNode right, bool notDistinct) {
            return notDistinct ? BuildNotDistinctFrom(left, right) : BuildDistinctFrom(left, right);
        }

        private TableRef ExpandComposite(SchemaNode left, SchemaNode right, bool notDistinct) {
            bool leftList = left is ArrayExpression;
            bool rightList = right is ArrayExpression;
            bool leftQuery = left is ColumnReference;
            bool rightQuery = right is ColumnReference;
            // The order of cases matters: two lists, then a list with a subquery on either side,
            // then two subqueries, then a list with a plain value, then a plain value on the left
            // with a subquery on the right. Anything else, including a subquery on the left with a
            // plain value on the right, returns null, and the caller then builds the scalar
            // formula.
            if (leftList && rightList) {
                return CompareLists((ArrayExpression)left, (ArrayExpression)right, notDistinct);
            }
            if ((leftList || rightList) && (leftQuery || rightQuery)) {
                return CompareListToSubquery(left, right, notDistinct);
            }
            if (leftQuery && rightQuery) {
                return CompareSubqueries((ColumnReference)left, (ColumnReference)right, notDistinct);
            }
            if (leftList || rightList) {
                return CompareValueToList(left, right, notDistinct);
            }
            if (!leftQuery && !leftList && rightQuery) {
                return CompareValueToSubquery(left, right, notDistinct);
            }
            return null;
        }

        private TableRef CompareValueToSubquery(SchemaNode value, SchemaNode subquery, bool notDistinct) {
            // A single value is wrapped as a one-element list so that the list-to-subquery path
            // handles it.
            SchemaNode[] items = new SchemaNode[1];
            items[0] = value;
            ArrayExpression list = new ArrayExpression(items);
            return CompareListToSubquery(list, subquery, notDistinct);
        }

        private TableRef CompareLists(ArrayExpression left, ArrayExpression right, bool notDistinct) {
            // Both lists must have the same number of elements.
            if (left.GetItems().Length != right.GetItems().Length) {
                string format = "Number of elements in DISTINCT FROM lists must be equal. Left length = {0}, Right length = {1}.";
                string[] lengths = new string[2];
                lengths[0] = left.GetItems().Length.ToString();
                lengths[1] = right.GetItems().Length.ToString();
                ExceptionFactory.W(StringUtil.Eb(format, lengths));
            }
            // Nesting is judged from the first element of each list only.
            bool leftNested = left.GetItems()[0] is ArrayExpression;
            bool rightNested = right.GetItems()[0] is ArrayExpression;
            TableRef result = null;
            // Flat or equally nested lists are compared pairwise. NOT DISTINCT joins the pairs
            // with And, so every pair must match, and DISTINCT joins them with Or, so one
            // differing pair suffices; (a, b) IS DISTINCT FROM (c, d) becomes distinct(a, c) Or
            // distinct(b, d).
            if (!leftNested && !rightNested) {
                result = BuildComparison(left.GetItems()[0], right.GetItems()[0], notDistinct);
                for (int i = 1; i < left.GetItems().Length; i++) {
                    result = new LogicalExpression(result, notDistinct ? LogicalOperator.And : LogicalOperator.Or, BuildComparison(left.GetItems()[i], right.GetItems()[i], notDistinct));
                }
            } else if (leftNested && rightNested) {
                result = BuildComparison(left.GetItems()[0], right.GetItems()[0], notDistinct);
                for (int i = 1; i < left.GetItems().Length; i++) {
                    result = new LogicalExpression(result, notDistinct ? LogicalOperator.And : LogicalOperator.Or, BuildComparison(left.GetItems()[i], right.GetItems()[i], notDistinct));
                }
            } else {
                // When only one side is nested, each inner list of that side is compared with the
                // whole other list, joined with Or for NOT DISTINCT and with And for DISTINCT, the
                // reverse of the pairwise case.
                ArrayExpression nested = leftNested ? left : right;
                ArrayExpression other = leftNested ? right : left;
                for (int i = 0; i < nested.GetItems().Length; i++) {
                    if (i == 0) {
                        result = BuildComparison(nested.GetItems()[i], other, notDistinct);
                    } else {
                        result = new LogicalExpression(result, notDistinct ? LogicalOperator.Or : LogicalOperator.And, BuildComparison(nested.GetItems()[i], other, notDistinct));
                    }
                }
            }
            return result;
        }

        private TableRef CompareSubqueries(ColumnReference left, ColumnReference right, bool notDistinct) {
            // Subquery-to-subquery comparison is rejected for both operators.
            ExceptionFactory.W("Subquery to subquery comparisons are not supported for the " + (notDistinct ? "NOT " : "") + "DISTINCT FROM operator.");
            return null;
        }

        private TableRef CompareValueToList(SchemaNode left, SchemaNode right, bool notDistinct) {
            ArrayExpression list = left is ArrayExpression ? (ArrayExpression)left : (ArrayExpression)right;
            SchemaNode value = left is ArrayExpression ? right : left;
            // The value is compared with each item: NOT DISTINCT joins with Or and DISTINCT with
            // And, so x IS NOT DISTINCT FROM (1, 2) becomes notDistinct(x, 1) Or notDistinct(x,
            // 2).
            TableRef result = BuildComparison(value, list.GetItems()[0], notDistinct);
            for (int i = 1; i < list.GetItems().Length; i++) {
                result = new LogicalExpression(result, notDistinct ? LogicalOperator.Or : LogicalOperator.And, BuildComparison(value, list.GetItems()[i], notDistinct));
            }
            return result;
        }

        private TableRef CompareListToSubquery(SchemaNode left, SchemaNode right, bool notDistinct) {
            ArrayExpression list = (ArrayExpression)(left is ArrayExpression ? left : right);
            ColumnReference subquery = (ColumnReference)(left is ColumnReference ? left : right);
            // The list length must equal the count taken from the subquery's definition columns,
            // because items are paired with those columns by position.
            if (list.GetItems().Length != subquery.i().GetDefinitionColumns().j()) {
                ExceptionFactory.W("Cannot normalize NOT DISTINCT FROM. The number of values on either side of the expression do not match.");
            }
            // outer is the original subquery object and is changed in place; inner is a clone
            // taken before any change, so it still holds the subquery as it was.
            ColumnReference outer = subquery;
            ColumnReference inner = (ColumnReference)subquery.Clone();
            string suffix = "__EVDEFEN";
            ColumnCollection<NamedReference> columns = outer.i().GetDefinitionColumns();
            ColumnCollection<NamedReference> innerColumns = new ColumnCollection<NamedReference>();
            ColumnCollection<NamedReference> outerColumns = new ColumnCollection<NamedReference>();
            // nestedTable wraps inner's source under the fixed name NESTED_QRY__EVDEFEN_1 and
            // later becomes outer's identifier.
            MappingSpec.CX builder = new MappingSpec.CX("NESTED_QRY__EVDEFEN_1");
            builder.B("NESTED_QRY__EVDEFEN_1");
            builder.u(inner.i());
            MappingSpec nestedTable = builder.v();
            for (int i = 0; i < columns.j(); i++) {
                NamedReference column = columns.N(i);
                NamedReference innerColumn = null;
                // Aliases are made unique by position. For example, column "ID" at index 2 becomes
                // "ID__EVDEFEN2".
                string alias = column.GetName() + suffix + i;
                NamedExpression outerColumn = new NamedExpression(alias);
                // Each inner column is rebuilt as the same kind of node under the positional
                // alias; IgnorableRoutineReference is tested before RoutineReference because its
                // branch also casts it to RoutineReference.
                if (column is ConstNode) {
                    innerColumn = new ConstNode(alias, (RowMatch)((ConstNode)column).GetParentNode(), true);
                } else if (column is IgnorableRoutineReference) {
                    innerColumn = new IgnorableRoutineReference(column.GetName(), alias, ((IgnorableRoutineReference)column).GetArguments(), true, ((RoutineReference)column).GetName(), ((IgnorableRoutineReference)column).GetIgnoreOption());
                } else if (column is RoutineReference) {
                    innerColumn = new RoutineReference(column.GetName(), alias, ((RoutineReference)column).GetArguments(), true, ((RoutineReference)column).GetName());
                } else if (column is ComputedColumn) {
                    // Wildcard and unrecognised column kinds are rejected.
                    ExceptionFactory.W("Cannot normalize NOT DISTINCT FROM. A wildcard cannot be used in a subquery with DISTINCT FROM.");
                } else if (column is NamedExpression) {
                    innerColumn = new NamedExpression(column.GetOwner(), column.GetName(), alias, column.GetReferencedNode(), true, ((NamedExpression)column).GetAlias2());
                } else if (column is ExprWrapper) {
                    innerColumn = new ExprWrapper(alias, (ColumnPair)((ExprWrapper)column).GetParentNode(), true);
                } else if (column is ExistsPredicate) {
                    innerColumn = new ExistsPredicate(alias, true, (ColumnReference)((ExistsPredicate)column).GetParentNode());
                } else {
                    ExceptionFactory.W("Cannot normalize NOT DISTINCT FROM. Unknown SqlColumn type. Please add handling for this new type here.");
                }
                innerColumns.Add(innerColumn);
                outerColumns.Add(outerColumn);
            }
            // After these two calls, inner selects the aliased columns and outer selects plain
            // references to those aliases from nestedTable.
            inner.i().ApplyColumns(innerColumns);
            outer.i().ApplyColumns(outerColumns);
            outer.i().SetIdentifier(nestedTable);
            TableRef combined = null;
            LogicalOperator op = LogicalOperator.And;
            // Each list item is paired with the outer column at the same position through
            // ReplaceNotDistinctFrom, and each new comparison goes on the left of the chain, so
            // three columns give c2 And (c1 And c0).
            for (int i = 0; i < innerColumns.j(); i++) {
                TableRef comparison = ReplaceNotDistinctFrom(new ComparisonExpression(list.GetItems()[i], ComparisonOp.IsNotDistinctFrom, (SchemaNode)outerColumns.N(i)));
                if (combined == null) {
                    combined = comparison;
                } else {
                    combined = new LogicalExpression(comparison, op, combined);
                }
            }
            // The combined condition is attached to outer with AddRelation. The per-column tests
            // are always NOT DISTINCT FROM; the DISTINCT FROM case comes only from wrapping the
            // ColumnOperand in NotNode.
            outer.i().AddRelation(combined);
            if (notDistinct) {
                return new ColumnOperand(outer.i());
            }
            return new NotNode(new ColumnOperand(outer.i()));
        }

        private static bool IsNullLiteral(SchemaNode node) {
            // Only a RowMatch whose GetSqlValue().r() equals LiteralKind.Null counts; every other
            // node is not a null literal.
            if (node is RowMatch) {
                return node.GetSqlValue().r() == LiteralKind.Null;
            }
            return false;
        }
    }
}
