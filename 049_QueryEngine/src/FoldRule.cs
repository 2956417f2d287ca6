/*
 * Runs two chained visitors over query nodes that HasTerms accepts: a ColumnExpander, built with
 * true as its third argument, wrapped by a SubqueryFlattener3 on which Traverse is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class FoldRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public FoldRule(Context context, IList<Exception> errors) : base(VisitKind.Fold, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // This is the innermost visitor; it has no successor.
            ChainedVisitor visitor = new ColumnExpander(((ChainedVisitor) (null)), this.errors, true);
            visitor = (new SubqueryFlattener3(visitor, this.errors));
            visitor.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
