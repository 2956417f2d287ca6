/*
 * Rewrites a WHERE condition by walking its AND/OR tree and replacing one CASE pattern with plain
 * comparisons. Simplify passes only through BinaryPredicate nodes and inspects ComparePredicate
 * leaves; every other predicate kind comes back unchanged. The pattern is a CASE whose WHEN is (x
 * IN list OR y IS NULL) and whose THEN is a literal, compared with <> against that same literal.
 * It becomes (x NOT IN list AND y IS NOT NULL).
 */
namespace DataProvider
{
    internal sealed class CaseExpressionRewriter : QueryRewriterBase
    {
        protected override Predicate RewriteCondition(Predicate condition)
        {
            Predicate result = Simplify(condition);
            return result;
        }

        private static Predicate Simplify(Predicate condition)
        {
            // Both children are simplified before the node is rebuilt, so matches deep in nested
            // AND/OR trees are found. A new BinaryPredicate is returned even when neither child
            // changed.
            if (condition is BinaryPredicate)
            {
                BinaryPredicate binary = (BinaryPredicate)condition;
                Expression left = binary.GetLeft();
                Expression right = binary.GetRight();

                if (left is Predicate)
                {
                    left = Simplify((Predicate)left);
                }

                if (right is Predicate)
                {
                    right = Simplify((Predicate)right);
                }

                return new BinaryPredicate(left, binary.GetOperator(), right);
            }

            if (condition is ComparePredicate)
            {
                ComparePredicate comparison = (ComparePredicate)condition;

                if (comparison.GetLeftOperand() is FunctionCall && comparison.GetRightOperand() is ValueExpression)
                {
                    FunctionCall function = (FunctionCall)comparison.GetLeftOperand();
                    // Values are compared as strings, with AsString("") as the fallback, so the
                    // compared literal and the THEN literal must render to the same text.
                    string compared = comparison.GetRightOperand().GetValue().AsString("");

                    if (function.GetFunctionName().Equals("CASE"))
                    {
                        ItemList2<Expression> arguments = function.GetArguments();

                        // Argument 1 is read as the WHEN condition and argument 2 as the THEN
                        // literal; any other layout leaves the comparison as it is.
                        if (arguments.GetAt(1) is BinaryPredicate && arguments.GetAt(2) is ValueExpression)
                        {
                            BinaryPredicate whenClause = (BinaryPredicate)arguments.GetAt(1);

                            if (whenClause.GetLeft() is ComparePredicate && whenClause.GetRight() is ComparePredicate)
                            {
                                ComparePredicate inClause = (ComparePredicate)whenClause.GetLeft();
                                ComparePredicate isClause = (ComparePredicate)whenClause.GetRight();

                                if (whenClause.GetOperator() == CompareOperator.Or && inClause.GetComparison() == ComparisonKind.In && isClause.GetComparison() == ComparisonKind.Is && isClause.GetRightOperand().GetValue().IsNull())
                                {
                                    string thenValue = arguments.GetAt(2).GetValue().AsString("");

                                    if (comparison.GetComparison() == ComparisonKind.NotEqual && thenValue.Equals(compared))
                                    {
                                        // Both new comparisons reuse the original operands, and
                                        // the OR becomes AND. Example: CASE WHEN (s IN (1, 2) OR s
                                        // IS NULL) THEN 'Y' ... <> 'Y' yields s NOT IN (1, 2) AND
                                        // s IS NOT NULL.
                                        ComparePredicate notIn = new ComparePredicate(inClause.GetLeftOperand(), ComparisonKind.NotIn, inClause.GetRightOperand());
                                        ComparePredicate isNot = new ComparePredicate(isClause.GetLeftOperand(), ComparisonKind.IsNot, isClause.GetRightOperand());
                                        BinaryPredicate combined = new BinaryPredicate(notIn, CompareOperator.And, isNot);
                                        return combined;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return condition;
        }
    }
}
