/*
 * Applies a SimplifyingVisitor traversal to query nodes that have table sources and a primary
 * field, as RewriteRule.HasTerms requires.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class CollapseRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public CollapseRule(Context context, IList<Exception> errors) : base(VisitKind.Collapse, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // This is a lone visitor with no successor; the errors list it receives is the one
            // shared by every rule of the pass.
            SimplifyingVisitor visitor = new SimplifyingVisitor(null, errors);
            visitor.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
