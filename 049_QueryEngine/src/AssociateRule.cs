/*
 * Rewrites a query with a ColumnResolver2 traversal, but only when RewriteRule.HasTerms accepts
 * the node; the shared errors list is handed on to the visitor.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class AssociateRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public AssociateRule(Context context, IList<Exception> errors) : base(VisitKind.Associate, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // No next visitor is chained. The ColumnSource cast below holds when this runs through
            // Apply, because HasTerms is true only for a ColumnSource.
            ChainedVisitor visitor = new ColumnResolver2(null, this.errors);
            visitor.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
