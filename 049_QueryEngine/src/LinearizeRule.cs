/*
 * Normalizes joins with a JoinNormalizer given VisitKind.Linearize, on nodes that HasTerms
 * accepts. PruneRule and ReplaceRule use the same visitor with their own kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class LinearizeRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public LinearizeRule(Context context, IList<Exception> errors) : base(VisitKind.Linearize, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // The kind comes first; null means no next visitor.
            JoinNormalizer normalizer = new JoinNormalizer(VisitKind.Linearize, null, errors);
            normalizer.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
