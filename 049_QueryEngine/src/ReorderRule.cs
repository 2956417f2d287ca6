/*
 * Traverses nodes that HasTerms accepts with an AnonymousAliasRewriter wrapped around an
 * UnnamedColumnRenamer, both sharing the errors list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ReorderRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public ReorderRule(Context context, IList<Exception> errors) : base(VisitKind.Reorder, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            AnonymousAliasRewriter rewriter = new AnonymousAliasRewriter(new UnnamedColumnRenamer(null, errors), errors);
            // The node is passed without a ColumnSource cast.
            rewriter.Traverse(node, Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
