/*
 * Applies a CountDistinctRewriter traversal to each query node that HasTerms accepts; the rewriter
 * has no next visitor and shares the pass's errors list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class FixRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public FixRule(Context context, IList<Exception> errors) : base(VisitKind.Fix, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // Exceptions that escape Traverse are not caught here or in NormalizationPass.Run.
            CountDistinctRewriter rewriter = new CountDistinctRewriter(null, errors);
            rewriter.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
