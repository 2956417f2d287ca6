/*
 * Turns a SELECT DISTINCT whose only column is a literal into a plain select limited to one row,
 * because such a column has the same value in every row. Set operations are handled branch by
 * branch and subqueries through a SubqueryRewriter first. Statements with no FROM table are left
 * alone.
 */
using System;
using System.Collections.Generic;
using EvdeFen.ODBCm;

namespace EvdeFen.ODBCm.Dynamics365
{
    /// <summary>
    /// Replaces a DISTINCT select of a single constant column with a select limited to one row.
    /// </summary>
    internal sealed class QueryDistinctTransform : TranslationRewriter
    {
        /// <summary>
        /// One shared literal 1 serves as the LIMIT for every rewritten statement.
        /// </summary>
        private static readonly Literal One = new Literal(new Token(TokenType.Number, "1"));

        /// <summary>
        /// Constructs a new QueryDistinctTransform
        /// </summary>
        public QueryDistinctTransform(TranslationRewriter next, IList<Exception> exceptions) : base(next, exceptions)
        {
        }


        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override void Rewrite(QueryStatement statement, RewriteContext context)
        {
            if (statement is SetOperation)
            {
                Rewrite(((SetOperation)statement).GetLeft(), context);
                Rewrite(((SetOperation)statement).GetNext(), context);
                return;
            }

            statement.Accept(new SubqueryRewriter(this, Exceptions, context));
            SelectStatement select = statement as SelectStatement;
            if (select == null || select.GetTable() == null)
            {
                return;
            }

            // Example: SELECT DISTINCT 'x' FROM t becomes SELECT 'x' FROM t with a limit of 1, and
            // an empty t still yields no rows. Any limit the select already had is replaced by
            // One.
            if (select.IsDistinct() && select.GetColumns().Size() == 1 && select.GetColumns().Get(0) is LiteralColumn)
            {
                select.SetDistinct(false);
                select.SetLimit(One);
            }
        }

    }
}
