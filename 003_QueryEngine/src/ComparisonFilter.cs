/*
 * Evaluates a single comparison condition in the filter tree, giving True, False or Unknown. The
 * constructor picks one OperatorStrategy from the condition's operator. Bind prepares that
 * strategy with the left and right child nodes, and after that ApplyOperator routes each pair of
 * values through its Test. Test returns True when a pseudo-column forces it, Unknown when the
 * strategy's null check fires, and otherwise the strategy's own comparison. ToSqlClause renders
 * the same condition as SQL text through the dialect.
 */
using System;
using System.Text.RegularExpressions;

namespace QueryEngine
{
    internal class ComparisonFilter : FilterNode, INodeBase, IItemMatcher
    {

        private ComparisonCondition condition;
        private ComparisonFilter.OperatorStrategy strategy;
        /// <summary>
        /// Alias of the table behind aliasRef, or null when there is no reference or no table.
        /// </summary>
        private string alias;
        /// <summary>
        /// Extra flag ORed with the base class's own flag in IsFlagged.
        /// </summary>
        private bool flagged;

        public ComparisonFilter(ComparisonCondition condition, INodeBase parent, AliasRef aliasRef, bool flagged) : base(condition.GetOperatorText(), parent)
        {

            this.condition = condition;
            this.AttachSource(condition);

            TableReference2 table = aliasRef == null ? null : aliasRef.GetTable();
            alias = table == null ? null : table.GetAlias();
            this.flagged = flagged;

            ToggleFlag op;

            // An ExistsCondition uses the value-set strategy whatever its operator.
            if (IsLiteral())
            {
                strategy = new InSubqueryStrategy();
            }
            else
            {

                op = condition.GetOperator();
                // Equal and Identical share one strategy, so they evaluate the same way here.
                if (op.Equals(ToggleFlag.Equal) || op.Equals(ToggleFlag.Identical))
                {
                    strategy = new EqualStrategy();
                }
                else if (op.Equals(ToggleFlag.Greater))
                {
                    strategy = new GreaterThanStrategy();
                }
                else if (op.Equals(ToggleFlag.GreaterOrEqual))
                {
                    strategy = new GreaterOrEqualStrategy();
                }
                else if (op.Equals(ToggleFlag.Less))
                {
                    strategy = new LessThanStrategy();
                }
                else if (op.Equals(ToggleFlag.LessOrEqual))
                {
                    strategy = new LessOrEqualStrategy();
                }
                else if (op.Equals(ToggleFlag.NotEqual))
                {
                    strategy = new NotEqualStrategy();
                }
                else if (op.Equals(ToggleFlag.Is))
                {
                    // Is compares like Equal but skips the null check, so null operands are still
                    // compared.
                    strategy = new EqualNoNullCheckStrategy();
                }
                else if (op.Equals(ToggleFlag.IsNotNull))
                {
                    // This strategy returns True for a non-null left value and False for a null
                    // one.
                    strategy = new IsNullStrategy();
                }
                else if (op.Equals(ToggleFlag.Like))
                {
                    strategy = new LikeStrategy();
                }
                else if (op.Equals(ToggleFlag.In))
                {
                    strategy = new InStrategy();
                }
                else if (op.Equals(ToggleFlag.NotIn))
                {
                    strategy = new NotInStrategy();
                }
                else
                {
                    // Any other operator gets a strategy that yields Unknown for every pair.
                    strategy = new AlwaysTrueStrategy();
                }
            }

        }

        public ToggleFlag GetOperatorType()
        {
            return condition.GetOperator();
        }

        public bool IsLiteral()
        {
            return condition is ExistsCondition;
        }

        /// <summary>
        /// The strategy's Prepare needs the bound child nodes, so it runs after the base binding; a
        /// LIKE compiles its pattern at this point.
        /// </summary>
        public override void Bind(IResultBatch batch)
        {
            base.Bind(batch);
            strategy.Prepare(this, batch, GetLeft(), GetRight());
        }

        public override bool IsFixed()
        {
            return true;
        }

        /// <summary>
        /// True when either the base class or the constructor argument marks the node, which is how
        /// GetPrimaryRows routes such a root to the secondary rows.
        /// </summary>
        public override bool IsFlagged()
        {
            return base.IsFlagged() || flagged;
        }

        public override bool HasAlias()
        {
            return alias != null || base.HasAlias();
        }

        public override string GetAlias()
        {
            return alias;
        }

        /// <summary>
        /// For an ExistsCondition whose right side is an InListQuery, this method builds
        /// 'quoted-left IN (...)' itself. If the list yields no clause, it writes 'IN (NULL)' and
        /// marks the result as known false. Every other case is formatted by the dialect.
        /// </summary>
        internal SqlCondition ToSqlClause(ExpressionClassifier classifier)
        {

            if (IsLiteral())
            {
                IContainerNode right = GetRight();
                if (right is InListQuery)
                {
                    bool? knownResult = null;
                    string inClause = ((InListQuery)right).BuildInClause(classifier);

                    if (inClause == null)
                    {
                        knownResult = false;
                        inClause = "IN (NULL)";
                    }

                    SqlBuilder sql = new SqlBuilder();
                    IDialect dialect = IDialect.GetInstance();
                    sql.Append(dialect.QuoteIdentifier(condition.Left()));
                    sql.Append(" ").Append(inClause);

                    return new SqlCondition(sql.ToString(), knownResult);
                }
            }

            return new SqlCondition(IDialect.GetInstance().FormatCondition(condition));
        }

        protected override INodeItem ApplyOperator(INodeItem left, INodeItem right)
        {
            return strategy.Test(left, right);
        }

        protected override INodeItem ApplyOperatorSafe(INodeItem left, INodeItem right)
        {
            return ApplyOperator(left, right);
        }

        private static char EscapeChar = '\\';
        /// <summary>
        /// Matches each regex metacharacter, backslash included, so that Escape can prefix it with
        /// a backslash.
        /// </summary>
        private static Regex SpecialChars = new Regex("[\\\\\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");

        private abstract class OperatorStrategy
        {

            /// <summary>
            /// Set by Prepare; once true, Test skips the comparison and returns True.
            /// </summary>
            private bool forceTrue = false;

            /// <summary>
            /// Checks run in order: the forced result, then the null check, then the comparison, so
            /// a forced True wins even over null operands.
            /// </summary>
            public NullMarker Test(INodeItem left, INodeItem right)
            {

                if (forceTrue)
                {
                    return BoolValues.True;
                }

                if (NeedsNullCheck(left, right))
                {
                    return BoolValues.Unknown;
                }
                return EvaluateCore(left, right);
            }

            protected abstract BoolValues EvaluateCore(INodeItem left, INodeItem right);
            /// <summary>
            /// By default, a null on either side makes the result Unknown.
            /// </summary>
            protected virtual bool NeedsNullCheck(INodeItem left, INodeItem right)
            {
                return left.IsNullValue() || right.IsNullValue();
            }

            public void Prepare(IContainerNode owner, IResultBatch batch, IContainerNode left, IContainerNode right)
            {

                // OnPrepare runs first, so a LIKE with a missing pattern throws even when the
                // result would be forced.
                OnPrepare(batch, left, right);
                // Forced only when an operand is a pseudo-column and this node has neither an
                // alias nor a flag.
                forceTrue = (left.IsPseudoColumn() || right.IsPseudoColumn()) && (!owner.HasAlias() && !owner.IsFlagged());

            }

            public virtual void OnPrepare(IResultBatch batch, IContainerNode left, IContainerNode right)
            {
            }

        }

        private sealed class GreaterThanStrategy : ComparisonFilter.OperatorStrategy
        {
            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                // The ordering strategies use only the sign of CompareValue; nulls never reach
                // them because the inherited check answers Unknown first.
                return left.CompareValue(right) > 0 ? BoolValues.True : BoolValues.False;
            }
        }

        private sealed class GreaterOrEqualStrategy : ComparisonFilter.OperatorStrategy
        {
            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                return left.CompareValue(right) >= 0 ? BoolValues.True : BoolValues.False;
            }

        }

        private class EqualStrategy : ComparisonFilter.OperatorStrategy
        {
            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                return left.CompareValue(right) == 0 ? BoolValues.True : BoolValues.False;
            }

        }

        private sealed class NotEqualStrategy : ComparisonFilter.OperatorStrategy
        {
            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                // Equal values give False and all others True.
                return left.CompareValue(right) == 0 ? BoolValues.False : BoolValues.True;
            }

        }

        private sealed class LessThanStrategy : ComparisonFilter.OperatorStrategy
        {
            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                return left.CompareValue(right) < 0 ? BoolValues.True : BoolValues.False;
            }

        }

        private sealed class LessOrEqualStrategy : ComparisonFilter.OperatorStrategy
        {
            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                return left.CompareValue(right) <= 0 ? BoolValues.True : BoolValues.False;
            }

        }

        private sealed class EqualNoNullCheckStrategy : ComparisonFilter.EqualStrategy
        {
            protected override bool NeedsNullCheck(INodeItem left, INodeItem right)
            {
                return false;
            }
        }

        private sealed class IsNullStrategy : ComparisonFilter.OperatorStrategy
        {
            protected override bool NeedsNullCheck(INodeItem left, INodeItem right)
            {
                return false;
            }
            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                return left.IsNullValue() ? BoolValues.False : BoolValues.True;
            }
        }

        private sealed class LikeStrategy : ComparisonFilter.OperatorStrategy
        {
            private Regex pattern;

            private String Escape(string text)
            {
                // The $0 in the replacement puts the matched character back after a backslash.
                return ComparisonFilter.SpecialChars.Replace(text, @"\$0");
            }

            /// <summary>
            /// Turns a LIKE pattern into an anchored regex. Metacharacters are escaped, % becomes
            /// .* and _ becomes ., and then escaped [, ] and ^ are restored so bracket classes keep
            /// working. For example, 'a_b%' gives '^a.b.*$' and '[ab]%' gives '^[ab].*$'.
            /// </summary>
            private String ToRegex(string text)
            {

                text = Escape(text);
                // Escaping runs first, so the dot and star added here stay regex operators.
                text = text.Replace("%", ".*");
                text = text.Replace("_", ".");

                text = text.Replace(ComparisonFilter.EscapeChar + "[", "[");
                text = text.Replace(ComparisonFilter.EscapeChar + "]", "]");
                text = text.Replace(ComparisonFilter.EscapeChar + "^", "^");
                return "^" + text + "$";

            }

            public override void OnPrepare(IResultBatch batch, IContainerNode left, IContainerNode right)
            {

                // A LIKE without a pattern value is an error at bind time rather than an Unknown
                // result.
                if (!right.HasSource() || right.IsNullValue())
                {
                    throw new Exception("Absent LIKE pattern");
                }

                string likePattern = right.GetValue().ToString();
                string expression = ToRegex(likePattern);

                // Compiled once per Bind and matched case-insensitively.
                pattern = new Regex(expression, RegexOptions.IgnoreCase);

            }

            protected override bool NeedsNullCheck(INodeItem left, INodeItem right)
            {
                // Only the left value is checked, because the pattern was taken from the right
                // side at prepare time.
                return left.IsNullValue();
            }

            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                // The left value's text must match the whole pattern, because of the ^ and $
                // anchors.
                return pattern.IsMatch(left.GetValue().ToString()) ? BoolValues.True : BoolValues.False;
            }

        }

        private class InStrategy : ComparisonFilter.OperatorStrategy
        {
            /// <summary>
            /// Nulls are not turned into Unknown here; EvaluateCore answers a null left value with
            /// False.
            /// </summary>
            protected override bool NeedsNullCheck(INodeItem left, INodeItem right)
            {
                return false;
            }
            protected virtual bool ContainsMatch(INodeItem left, INodeItem right)
            {

                // A right side that is not an IRowKey holds no values, so nothing matches and the
                // result is False.
                if (right is IRowKey)
                {
                    foreach (INodeItem value in ((IRowKey)right))
                    {
                        if (value.CompareValue(left) == 0)
                        {
                            return true;
                        }
                    }
                }

                return false;

            }
            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                return left.IsNullValue() || !ContainsMatch(left, right) ? BoolValues.False : BoolValues.True;
            }

        }

        private sealed class InSubqueryStrategy : ComparisonFilter.InStrategy
        {

            /// <summary>
            /// Only a null value set gives Unknown; a null left value still gives False through
            /// EvaluateCore.
            /// </summary>
            protected override bool NeedsNullCheck(INodeItem left, INodeItem right)
            {
                return right.IsNullValue();
            }

            protected override bool ContainsMatch(INodeItem left, INodeItem right)
            {
                return ((ValueSet)right).Contains(left);
            }

        }

        private sealed class NotInStrategy : ComparisonFilter.InStrategy
        {
            /// <summary>
            /// Negates the membership test, but a null left value gives False, the same as for IN.
            /// </summary>
            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                return left.IsNullValue() || ContainsMatch(left, right) ? BoolValues.False : BoolValues.True;
            }

        }

        private sealed class AlwaysTrueStrategy : ComparisonFilter.OperatorStrategy
        {
            /// <summary>
            /// Returns Unknown for every pair of values.
            /// </summary>
            protected override BoolValues EvaluateCore(INodeItem left, INodeItem right)
            {
                return BoolValues.Unknown;
            }

        }

    }
}
