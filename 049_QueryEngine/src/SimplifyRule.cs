/*
 * Runs ColumnReferenceRewriter over the SQL text of nodes that HasTerms accepts, logging
 * exceptions into the shared errors list so later rules still run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class SimplifyRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public SimplifyRule(Context context, IList<Exception> errors) : base(VisitKind.Simplify, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            try
            {
                (new ColumnReferenceRewriter()).ProcessQuery((new SqlText(node)));
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
