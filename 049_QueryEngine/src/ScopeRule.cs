/*
 * Applies an AggregateRewriter traversal, with no next visitor, to query nodes that have table
 * sources and a primary field.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ScopeRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public ScopeRule(Context context, IList<Exception> errors) : base(VisitKind.Scope, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            AggregateRewriter rewriter = new AggregateRewriter(null, errors);
            // The ColumnSource cast holds because Apply runs Matches first.
            rewriter.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
