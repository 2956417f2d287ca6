/*
 * Rewrites a copied sub-query so that qualified column references naming an outer argument become
 * literal values. It also records which arguments were used.
 */
namespace DataProvider {
    using System;

    internal sealed class CorrelationMatcher
     : QueryRewriterBase
     {
        private RecordList2<ColumnSource>
        arguments;

        private int[]
        matched;

        public CorrelationMatcher(ExecutionState2 state)
        {
            this.arguments = state.q();
            // One slot per argument; a slot becomes 1 the first time its argument replaces a
            // column reference.
            this.matched = new int[this.arguments.Length()];
        }

        protected override Expression RewriteValueExpression(Expression expression)
        {
            if (expression is SqlNode)
            {
                SqlNode column = (SqlNode)expression;
                // Unqualified columns are never replaced, since matching needs a table alias on
                // both sides.
                if (column.Gk() != null)
                {
                    for (int index = 0; index < this.arguments.Length(); index++)
                    {
                        ColumnSource argument = this.arguments.GetAt(index);
                        Expression target = argument.I().MZ();
                        if (target is SqlNode)
                        {
                            SqlNode candidate = (SqlNode)target;
                            if (candidate.Gk() == null)
                            {
                                continue;
                            }
                            String table = candidate.Gk().GetAlias();
                            String columnName = candidate.l();
                            // Table alias and column name must both match, ignoring case, so T.ID
                            // matches an argument t.id. The first matching argument in list order
                            // wins.
                            if (StringHelper2.EqualsIgnoreCase(table, column.Gk().GetAlias()) && StringHelper2.EqualsIgnoreCase(columnName, column.l()))
                            {
                                // The argument is evaluated with a null row, and its depth and
                                // value are copied into a new literal with no date formats.
                                IElement value = argument.Wrap(null);
                                ValueExpression literal = new ValueExpression(new SqlValue(value.GetDepth(), value.GetValue(), (DateFormats)null));
                                this.matched[index] = 1;
                                Expression rewritten = literal;
                                return rewritten;
                            }
                        }
                    }
                }
            }
            return base.RewriteValueExpression(expression);
        }

        /// <summary>
        /// With no arguments the loop is skipped and the result is true.
        /// </summary>
        public bool AllMatched()
        {
            for (int index = 0; index < this.matched.Length; index++)
            {
                if (this.matched[index] == 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
