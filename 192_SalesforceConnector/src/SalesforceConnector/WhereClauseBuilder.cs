/*
 * Joins WHERE condition strings into one SqlBuilder, placing " AND " between successive
 * non-skipped conditions; ToString returns the accumulated text. The static helpers share no state
 * with the instance. They format a single comparison, a pair joined by AND or OR, or an aggregate
 * subquery, and can optionally prefix NOT or wrap the result in parentheses.
 */
namespace SalesforceConnector
{
    /// <summary>
    /// A StringBuilder utility to build sql Query
    /// </summary>
    internal sealed class WhereClauseBuilder
    {
        private readonly SqlBuilder builder = new SqlBuilder();
        /// <summary>
        /// Appends the specified value.
        /// </summary>
        /// <param name="value">The specified value.</param>
        /// <returns>This instance</returns>
        public WhereClauseBuilder AppendCondition(string value)
        {
            // A value that passes sg is dropped without adding a separator.
            if (StringUtil.sg(value))
            {
                return this;
            }

            // The separator pieces are written only when X() already reports content, so the first
            // condition gets no leading AND.
            if (builder.X() > 0)
            {
                builder.Rb(" ")
                    .Rb("AND")
                    .Rb(" ");
            }

            builder.Rb(value);
            return this;
        }

        /// <summary>
        /// Gets the criteria clause represented by this instance.
        /// </summary>
        /// <returns>The text at the current position of this instance.</returns>
        public override string ToString()
        {
            string clause = builder.ToString();
            return clause;
        }

        /// <summary>
        /// Makes a criteria clause for relational operator.
        /// </summary>
        /// <param name="leftOperand">The left operand.</param>
        /// <param name="cmpOp">The OR/AND relational single operator.</param>
        /// <param name="rightoperand">The right operand.</param>
        /// <param name="isGroup">if set to <c>true</c> indicate the table join condition is a groupby.</param>
        /// <returns>Constructed condition.</returns>
        public static string BuildLogicalClause(string leftOperand, LogicalOperator cmpOp, string rightoperand, bool isGroup)
        {
            SqlBuilder sb = new SqlBuilder(leftOperand).Rb(" ")
                                         .Rb(GetOperatorText(cmpOp))
                                         .Rb(" ")
                                         .Rb(rightoperand);
            if (isGroup)
            {
                // When isGroup is set, "(" goes to Nw at position 0 and ")" goes to Rb.
                sb.Nw(0, "(")
                    .Rb(")");
            }

            string v = sb.ToString();
            return v;
        }

        /// <summary>
        /// Makes a criteria clause for equal condition.
        /// </summary>
        /// <param name="leftOperand">The left operand.</param>
        /// <param name="cmpOp">The OR/AND relational single operator.</param>
        /// <param name="rightoperand">The right operand.</param>
        /// <returns>Constructed condition.</returns>
        public static string BuildPlainClause(string leftOperand, string cmpOp, string rightoperand)
        {
            // This is BuildClause with both isGroup and isNegative false.
            string condition = BuildClause(leftOperand, cmpOp, rightoperand, false, false);
            return condition;
        }

        /// <summary>
        /// Comparisons the operation.
        /// </summary>
        /// <param name="leftOperand">The left operand.</param>
        /// <param name="cmpOp">The comparison operatoion.</param>
        /// <param name="rightoperand">The right operand.</param>
        /// <param name="isGroup">if set to <c>true</c> [is group].</param>
        /// <returns>Comparison operation.</returns>
        public static string BuildGroupedClause(string leftOperand, string cmpOp, string rightoperand, bool isGroup)
        {
            // This is BuildClause with isNegative false.
            string cmpOperation = BuildClause(leftOperand, cmpOp, rightoperand, isGroup, false);
            return cmpOperation;
        }

        /// <summary>
        /// Comparisons operation with the specified left operand, comparison operation, right operand, isGroup and isNegative .
        /// </summary>
        /// <param name="leftOperand">The left operand.</param>
        /// <param name="cmpOp">The comparison operation.</param>
        /// <param name="rightoperand">The right operand.</param>
        /// <param name="isGroup">if set to <c>true</c> [is group].</param>
        /// <param name="isNegative">if set to <c>true</c> [is negative].</param>
        /// <returns>Comparison operation.</returns>
        public static string BuildClause(string leftOperand, string cmpOp, string rightoperand, bool isGroup, bool isNegative)
        {
            SqlBuilder sb = new SqlBuilder(leftOperand).Rb(" ")
                                         .Rb(cmpOp)
                                         .Rb(" ")
                                         .Rb(rightoperand);
            if (isNegative)
            {
                // "NOT " is handed to Nw at position 0 before the parenthesis calls, so the
                // negation is applied first and the grouping second.
                sb.Nw(0, "NOT ");
            }

            if (isGroup)
            {
                sb.Nw(0, "(")
                    .Rb(")");
            }

            string comparisonOperation = sb.ToString();
            return comparisonOperation;
        }

        /// <summary>
        /// Format a SELECT aggregate subquery as a string, given a list of aggregate functions, a table, and the WHERE clause.
        /// </summary>
        /// <param name="aggregates">The comma-delimited list of aggregate functions separated by a ',' and a space.</param>
        /// <param name="tableName">The server-side table name.</param>
        /// <param name="whereCriteria">The WHERE clause.  Without the 'WHERE'. </param>
        /// <returns>A subquery string.</returns>
        public static string BuildSubquery(string aggregates, string tableName, string whereCriteria)
        {
            SqlBuilder results = new SqlBuilder("(SELECT ")
                              .Rb(aggregates)
                              .Rb(" FROM ")
                              .Rb(tableName);
            // The WHERE pieces are added only when whereCriteria fails sg. The closing ")" is
            // added either way.
            if (!StringUtil.sg(whereCriteria))
            {
                results.Rb(" WHERE ")
                        .Rb(whereCriteria);
            }

            results.Rb(")");
            string concatenatedResults = results.ToString();
            return concatenatedResults;
        }

        /// <summary>
        /// Gets the logical operator string.
        /// </summary>
        /// <param name="cmpOp">Logical operator.</param>
        /// <returns>Logical operator string.</returns>
        private static string GetOperatorText(LogicalOperator cmpOp)
        {
            string condition;
            if (cmpOp == LogicalOperator.AND)
            {
                condition = "AND";
            }
            else
            {
                // Any operator other than AND produces "OR".
                condition = "OR";
            }

            return condition;
        }
    }
}
