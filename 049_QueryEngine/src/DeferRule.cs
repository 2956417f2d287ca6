/*
 * Rewrites a query through three chained visitors when an OccurrenceCollector walk over the node
 * sets its flag, which VisitHint does on meeting a ColumnSource whose n() is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class DeferRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public DeferRule(Context context, IList<Exception> errors) : base(VisitKind.Defer, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // Each visitor is built around the previous one: ProjectionExpander is innermost, then
            // ConstantLimitRewriter, then ColumnExpander. Traverse is called on the outermost one.
            ChainedVisitor visitor = new ProjectionExpander(null, errors);
            visitor = (new ConstantLimitRewriter(visitor, errors));
            visitor = (new ColumnExpander(visitor, errors, true));
            visitor.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            OccurrenceCollector collector = new OccurrenceCollector();
            // A failing walk is logged rather than thrown, and a flag set before the failure still
            // decides the match.
            try
            {
                node.Accept(collector);
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }

            bool matches = collector.HasFlag();
            return matches;
        }
    }
}
