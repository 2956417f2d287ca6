/*
 * Runs a JoinMerger traversal over a query node that HasTerms accepts, handing the shared errors
 * list to the merger.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ClosureRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public ClosureRule(Context context, IList<Exception> errors) : base(VisitKind.Closure, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // JoinMerger is built with no next visitor. The ColumnSource cast relies on Matches
            // having run first through Apply.
            JoinMerger merger = new JoinMerger(null, errors);
            merger.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
