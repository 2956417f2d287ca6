/*
 * Passes query nodes that HasTerms accepts through one NormalizingVisitor traversal, using the
 * rule's Context as the traversal configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class CopyRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public CopyRule(Context context, IList<Exception> errors) : base(VisitKind.Copy, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // The ColumnSource cast on the next line is only guaranteed when ApplyTo is reached
            // through Apply, which checks Matches first.
            NormalizingVisitor visitor = new NormalizingVisitor(null, this.errors);
            visitor.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
