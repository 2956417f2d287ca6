/*
 * Runs ResultTypeFilter over the SQL text of a node that HasTerms accepts. Any exception is added
 * to the shared errors list instead of propagating, so the pass continues.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class NormalizeRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public NormalizeRule(Context context, IList<Exception> errors) : base(VisitKind.Normalize, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            try
            {
                (new ResultTypeFilter()).ProcessQuery((new SqlText(node)));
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
