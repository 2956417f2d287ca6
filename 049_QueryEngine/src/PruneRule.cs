/*
 * When an OccurrenceCollector walk finds a ParentRef expression, the query is rewritten through
 * four chained visitors. They are JoinNormalizer for VisitKind.Prune, then QueryNormalizer,
 * ColumnExpander and SubqueryFlattener3, each wrapping the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class PruneRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public PruneRule(Context context, IList<Exception> errors) : base(VisitKind.Prune, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            ChainedVisitor visitor = new JoinNormalizer(VisitKind.Prune, null, errors);
            visitor = (new QueryNormalizer(visitor, errors));
            visitor = (new ColumnExpander(visitor, errors));
            visitor = (new SubqueryFlattener3(visitor, errors));
            // Only the outermost SubqueryFlattener3, built last, is traversed directly.
            visitor.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            OccurrenceCollector collector = new OccurrenceCollector();
            // An exception from the walk is logged, and a ParentRef seen before it still counts as
            // a match.
            try
            {
                node.Accept(collector);
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }

            bool matches = collector.HasLiteral();
            return matches;
        }
    }
}
