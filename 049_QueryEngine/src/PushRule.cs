/*
 * Runs a ColumnProjectionRewriter over nodes that HasTerms accepts; one class serves both
 * VisitKind.PushFull and VisitKind.Push.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class PushRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public PushRule(Context context, IList<Exception> errors, VisitKind kind) : base(kind, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // PushFull selects ResolveMode.Strict; Push, or any other kind, selects Lenient. The
            // node is traversed without a cast.
            ColumnProjectionRewriter rewriter = new ColumnProjectionRewriter(null, errors, (Kind == VisitKind.PushFull ? ResolveMode.Strict : ResolveMode.Lenient));
            rewriter.Traverse(node, Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
