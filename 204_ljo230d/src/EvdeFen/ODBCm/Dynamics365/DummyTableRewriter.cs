/*
 * Gives a select that has no FROM table a placeholder table named by DummyTable, so the statement
 * has a table to refer to. Set operations are handled branch by branch, and nested selects are
 * passed first to a SubqueryRewriter built with this rewriter.
 */
using System;
using System.Collections.Generic;
using EvdeFen.ODBCm;

namespace EvdeFen.ODBCm.Dynamics365
{
    /// <summary>
    /// Gives a select without a FROM clause a placeholder table.
    /// </summary>
    internal sealed class DummyTableRewriter : TranslationRewriter
    {
        private static readonly string DummyTable = "#DUMMY";

        public DummyTableRewriter(TranslationRewriter next, IList<Exception> exceptions) : base(next, exceptions)
        {
        }

        public override void Rewrite(QueryStatement statement, RewriteContext context)
        {
            if (!(statement is QueryExpression))
            {
                return;
            }
            if (statement is SetOperation)
            {
                Rewrite(((SetOperation)statement).GetLeft(), context);
                Rewrite(((SetOperation)statement).GetNext(), context);
                return;
            }

            statement.Accept(new SubqueryRewriter(this, Exceptions, context));
            // Any QueryExpression that is not a SetOperation is cast to SelectStatement here.
            SelectStatement select = (SelectStatement)statement;
            // A select that already has a table is left unchanged.
            if (select.GetTable() == null)
            {
                select.SetTable(new TableReference(DummyTable));
            }
        }
    }
}
