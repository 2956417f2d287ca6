/*
 * Runs a ProjectionRewriter2 over nodes that HasTerms accepts; the same class serves
 * VisitKind.RotateFull and VisitKind.Rotate.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class RotateRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public RotateRule(Context context, IList<Exception> errors, VisitKind kind) : base(kind, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // RotateFull maps to ResolveMode.Strict and every other kind to Lenient. The node is
            // traversed without a cast.
            ProjectionRewriter2 rewriter = new ProjectionRewriter2(null, errors, (Kind == VisitKind.RotateFull ? ResolveMode.Strict : ResolveMode.Lenient));
            rewriter.Traverse(node, Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
