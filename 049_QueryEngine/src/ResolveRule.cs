/*
 * Flattens subqueries with a SubqueryFlattener2 traversal on nodes that HasTerms accepts;
 * FlattenRule, FoldRule and PipelineRule use SubqueryFlattener3 instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ResolveRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public ResolveRule(Context context, IList<Exception> errors) : base(VisitKind.Resolve, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // No next visitor is chained.
            SubqueryFlattener2 flattener = new SubqueryFlattener2(null, errors);
            flattener.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
