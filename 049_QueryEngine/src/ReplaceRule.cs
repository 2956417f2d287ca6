/*
 * Runs the same four-visitor chain as PruneRule, with JoinNormalizer set to VisitKind.Replace, but
 * only when an OccurrenceCollector walk sees a ChildRef expression.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ReplaceRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public ReplaceRule(Context context, IList<Exception> errors) : base(VisitKind.Replace, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            ChainedVisitor visitor = new JoinNormalizer(VisitKind.Replace, null, this.errors);
            visitor = (new QueryNormalizer(visitor, this.errors));
            visitor = (new ColumnExpander(visitor, this.errors));
            visitor = (new SubqueryFlattener3(visitor, this.errors));
            // Traverse is called on the outermost SubqueryFlattener3, which was built last.
            visitor.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            // A walk that throws is logged in the errors list. A ChildRef met before the exception
            // still makes the rule match; one that was never reached does not.
            OccurrenceCollector collector = new OccurrenceCollector();
            try
            {
                node.Accept(collector);
            }
            catch (Exception ex)
            {
                this.errors.Add(ex);
            }

            bool matches = collector.HasMarker();
            return matches;
        }
    }
}
