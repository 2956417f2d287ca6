/*
 * Applies three chained visitors to nodes that HasTerms accepts: QueryNormalizer innermost,
 * wrapped by ColumnExpander, wrapped by SubqueryFlattener3, with Traverse called on the last.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class PipelineRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public PipelineRule(Context context, IList<Exception> errors) : base(VisitKind.Pipeline, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            ChainedVisitor visitor = new QueryNormalizer(null, errors);
            // This ColumnExpander uses the two-argument constructor, unlike FoldRule and
            // DeferRule, which pass true as a third argument.
            visitor = (new ColumnExpander(visitor, errors));
            visitor = (new SubqueryFlattener3(visitor, errors));
            visitor.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
