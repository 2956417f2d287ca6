/*
 * Merges OR-ed comparisons on the same column into one IN. After the base rewrite, an OR node
 * whose two operands are equality or IN comparisons on one column, with names compared
 * case-insensitively, becomes a single IN with the values combined. When one side is such a
 * comparison and the other is a nested OR, the nested tree is searched for a comparison on the
 * same column. The two are merged, and the match is cut out of the nested tree by
 * ColumnSubstituter, which finds it by reference identity. When no shape fits, the node comes back
 * as the base rewrite left it.
 */
using System;

namespace DataProvider
{
    internal sealed class OperandMerger : QueryRewriterBase
    {
        protected override Predicate RewriteCondition(Predicate condition)
        {
            // The base rewrite runs first and only its result is inspected here, so at most one
            // merge happens at this node per call.
            Predicate rewritten = base.RewriteCondition(condition);

            if (rewritten is BinaryPredicate)
            {
                BinaryPredicate binary = (BinaryPredicate)rewritten;
                Expression left = binary.GetLeft();
                Expression right = binary.GetRight();

                // Only OR nodes are merged. Both operand orders are tried because TryMerge looks
                // for a nested OR only in its second argument.
                if (binary.GetOperator() == CompareOperator.Or)
                {
                    Predicate merged = TryMerge(binary, left, right);

                    if (merged != null)
                    {
                        Predicate result = merged;
                        return result;
                    }

                    merged = TryMerge(binary, right, left);

                    if (merged != null)
                    {
                        Predicate result = merged;
                        return result;
                    }
                }
            }

            return rewritten;
        }

        /// <summary>
        /// Tries the shapes in a fixed order: equality with equality, equality with IN, IN with IN,
        /// then one comparison against a nested OR. The &amp;&amp; chains short-circuit, so the
        /// casts to ComparePredicate run only after IsMergeable has confirmed the type. Returns
        /// null when no shape applies.
        /// </summary>
        private Predicate TryMerge(BinaryPredicate binary, Expression first, Expression second)
        {
            Predicate merged;

            if (IsMergeable(first, ComparisonKind.Equal) && IsMergeable(second, ComparisonKind.Equal) && SameColumn((ComparePredicate)first, (ComparePredicate)second))
            {
                merged = MergeEqualities((ComparePredicate)first, (ComparePredicate)second);
            }
            else
            {
                // Only equality-first is tested here. IN OR equality is caught when
                // RewriteCondition calls again with the operands swapped.
                if (IsMergeable(first, ComparisonKind.Equal) && IsMergeable(second, ComparisonKind.In) && SameColumn((ComparePredicate)first, (ComparePredicate)second))
                {
                    merged = MergeEqualityIntoIn((ComparePredicate)first, (ComparePredicate)second);
                }
                else
                {
                    if (IsMergeable(first, ComparisonKind.In) && IsMergeable(second, ComparisonKind.In) && SameColumn((ComparePredicate)first, (ComparePredicate)second))
                    {
                        merged = MergeInLists((ComparePredicate)first, (ComparePredicate)second);
                    }
                    else
                    {
                        if (((IsMergeable(first, ComparisonKind.Equal) || IsMergeable(first, ComparisonKind.In)) && second is BinaryPredicate) && ((BinaryPredicate)second).GetOperator() == CompareOperator.Or)
                        {
                            merged = MergeIntoNested(binary, (BinaryPredicate)second, (ComparePredicate)first);
                        }
                        else
                        {
                            merged = null;
                        }
                    }
                }
            }

            return merged;
        }

        /// <summary>
        /// Finds a same-column comparison inside the nested OR and merges the outer comparison with
        /// it. The result is the nested tree minus that operand, joined by the outer operator to
        /// the merged IN. Example: a = 1 OR (b = 2 OR a = 3) gives b = 2 OR a IN (1, 3). Returns
        /// null when no operand matches or the two kinds give no merge.
        /// </summary>
        private Predicate MergeIntoNested(BinaryPredicate binary, BinaryPredicate nested, ComparePredicate comparison)
        {
            ComparePredicate match = FindMatchingOperand(comparison, nested);

            if (match != null)
            {
                Predicate merged = null;

                if (match.GetComparison() == ComparisonKind.Equal)
                {
                    if (comparison.GetComparison() == ComparisonKind.Equal)
                    {
                        merged = MergeEqualities(comparison, match);
                    }
                    else
                    {
                        if (comparison.GetComparison() == ComparisonKind.In)
                        {
                            // MergeEqualityIntoIn takes the equality first and the IN second, so
                            // the arguments are ordered here by kind, not by position.
                            merged = MergeEqualityIntoIn(match, comparison);
                        }
                    }
                }
                else
                {
                    if (match.GetComparison() == ComparisonKind.In)
                    {
                        if (comparison.GetComparison() == ComparisonKind.Equal)
                        {
                            merged = MergeEqualityIntoIn(comparison, match);
                        }
                        else
                        {
                            if (comparison.GetComparison() == ComparisonKind.In)
                            {
                                merged = MergeInLists(comparison, match);
                            }
                        }
                    }
                }

                if (merged != null)
                {
                    Expression remaining = RemoveOperand(nested, match);
                    BinaryPredicate result = new BinaryPredicate(remaining, binary.GetOperator(), merged);
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes one comparison from the nested tree. The tree is placed as the WHERE of a
        /// throwaway parsed statement, visited with ColumnSubstituter, and the WHERE is read back.
        /// Any exception from the visit is wrapped in ParseException.
        /// </summary>
        private Expression RemoveOperand(BinaryPredicate nested, ComparePredicate operand)
        {
            ParsedStatement statement = ParsedStatement.ParseSingle("SELECT * FROM T");
            statement.GetNode().SetWhere(nested);

            try
            {
                new OperandMerger.ColumnSubstituter(operand).VisitNode(statement);
            }
            catch (Exception ex)
            {
                throw new ParseException(ex);
            }

            Expression result = statement.GetNode().GetWhere();
            return result;
        }

        /// <summary>
        /// Checks the direct operands first, left then right, then descends into child OR nodes,
        /// left subtree first; AND subtrees are not entered. The instance returned is the one held
        /// in the tree, which ColumnSubstituter later finds by reference.
        /// </summary>
        private ComparePredicate FindMatchingOperand(ComparePredicate comparison, BinaryPredicate nested)
        {
            ComparePredicate found;

            if ((IsMergeable(nested.GetLeft(), ComparisonKind.Equal) || IsMergeable(nested.GetLeft(), ComparisonKind.In)) && SameColumn(comparison, (ComparePredicate)nested.GetLeft()))
            {
                return (ComparePredicate)nested.GetLeft();
            }

            if ((IsMergeable(nested.GetRight(), ComparisonKind.Equal) || IsMergeable(nested.GetRight(), ComparisonKind.In)) && SameColumn(comparison, (ComparePredicate)nested.GetRight()))
            {
                return (ComparePredicate)nested.GetRight();
            }

            found = null;

            if ((nested.GetLeft() is BinaryPredicate) && ((BinaryPredicate)nested.GetLeft()).GetOperator() == CompareOperator.Or)
            {
                found = FindMatchingOperand(comparison, (BinaryPredicate)nested.GetLeft());
            }

            if (found == null)
            {
                if ((nested.GetRight() is BinaryPredicate) && ((BinaryPredicate)nested.GetRight()).GetOperator() == CompareOperator.Or)
                {
                    found = FindMatchingOperand(comparison, (BinaryPredicate)nested.GetRight());
                }
            }

            return found;
        }

        /// <summary>
        /// Compares column names case-insensitively. Callers must have passed both through
        /// IsMergeable, because the left operands are cast to ColumnExpression.
        /// </summary>
        private static bool SameColumn(ComparePredicate first, ComparePredicate second)
        {
            bool same = StringUtil.EqualsIgnoreCase(((ColumnExpression)first.GetLeftOperand()).GetColumnName(), ((ColumnExpression)second.GetLeftOperand()).GetColumnName());
            return same;
        }

        /// <summary>
        /// A comparison qualifies when it has the given kind, a column on the left, and either a
        /// single value or an ExpressionGroup on the right.
        /// </summary>
        private static bool IsMergeable(Expression expression, ComparisonKind kind)
        {
            bool mergeable = expression is ComparePredicate && ((ComparePredicate)expression).GetComparison() == kind && (((ComparePredicate)expression).GetLeftOperand() is ColumnExpression) && (((ComparePredicate)expression).GetRightOperand() is ValueExpression || ((ComparePredicate)expression).GetRightOperand() is ExpressionGroup);
            return mergeable;
        }

        /// <summary>
        /// Builds col IN (v1, v2) from two equalities using the first one's column; duplicate
        /// values are not removed.
        /// </summary>
        private static Predicate MergeEqualities(ComparePredicate first, ComparePredicate second)
        {
            ValueExpression firstValue = (ValueExpression)first.GetRightOperand();
            ValueExpression secondValue = (ValueExpression)second.GetRightOperand();
            Expression[] values = new Expression[2];
            values[0] = firstValue;
            values[1] = secondValue;
            Predicate result = new ComparePredicate(first.GetLeftOperand(), ComparisonKind.In, (Expression)new ExpressionGroup(values));
            return result;
        }

        /// <summary>
        /// Appends the equality's value after the existing list, so a IN (1, 2) merged with a = 3
        /// gives a IN (1, 2, 3).
        /// </summary>
        private static Predicate MergeEqualityIntoIn(ComparePredicate equality, ComparePredicate inList)
        {
            Expression[] existing = ((ExpressionGroup)inList.GetRightOperand()).GetItems();
            Expression[] values = new Expression[existing.Length + 1];

            for (int index = 0; index < existing.Length; index++)
            {
                values[index] = existing[index];
            }

            values[values.Length - 1] = equality.GetRightOperand();
            Predicate result = new ComparePredicate(inList.GetLeftOperand(), ComparisonKind.In, (Expression)new ExpressionGroup(values));
            return result;
        }

        /// <summary>
        /// Concatenates the lists, first then second, keeping duplicates: (1, 2) and (2, 3) give
        /// (1, 2, 2, 3).
        /// </summary>
        private static Predicate MergeInLists(ComparePredicate first, ComparePredicate second)
        {
            Expression[] firstValues = ((ExpressionGroup)first.GetRightOperand()).GetItems();
            Expression[] secondValues = ((ExpressionGroup)second.GetRightOperand()).GetItems();
            Expression[] values = new Expression[firstValues.Length + secondValues.Length];

            for (int index = 0; index < firstValues.Length + secondValues.Length; index++)
            {
                if (index < firstValues.Length)
                {
                    values[index] = firstValues[index];
                }
                else
                {
                    values[index] = secondValues[index - firstValues.Length];
                }
            }

            Predicate result = new ComparePredicate(first.GetLeftOperand(), ComparisonKind.In, (Expression)new ExpressionGroup(values));
            return result;
        }

        /// <summary>
        /// Replaces the BinaryPredicate that holds the removed operand as a direct child with that
        /// node's other child.
        /// </summary>
        internal sealed class ColumnSubstituter : QueryRewriterBase
        {
            private readonly ComparePredicate operand;

            public ColumnSubstituter(ComparePredicate removed)
            {
                operand = removed;
            }

            protected override Predicate RewriteCondition(Predicate condition)
            {
                if (condition is BinaryPredicate)
                {
                    BinaryPredicate binary = (BinaryPredicate)condition;
                    Expression left = binary.GetLeft();
                    Expression right = binary.GetRight();

                    // Matching is by reference, not by equality, so only the exact instance
                    // FindMatchingOperand returned is dropped; every other node goes to the base
                    // rewrite.
                    if (left is ComparePredicate && ReferenceEquals(left, operand))
                    {
                        Predicate result = (Predicate)right;
                        return result;
                    }

                    if (right is ComparePredicate && ReferenceEquals(right, operand))
                    {
                        Predicate result = (Predicate)left;
                        return result;
                    }
                }

                return base.RewriteCondition(condition);
            }
        }
    }
}
