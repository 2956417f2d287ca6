/*
 * Rewrites join chains with a JoinChainRewriter whose mode and inner visitor depend on the rule's
 * kind, for nodes that HasTerms accepts. NormalizationPass adds at most one instance per Run, for
 * one of the four join-chain kinds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ScopedRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public ScopedRule(VisitKind kind, Context context, IList<Exception> errors) : base(kind, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            JoinChainRewriter rewriter = null;
            // JoinChainSimple uses ExecMode.Plain with no inner visitor. Merged, Full and Limited
            // each wrap a new JoinMerger and use ExecMode.Merged, Full and Outer respectively.
            if ((VisitKind.JoinChainSimple == Kind))
            {
                rewriter = (new JoinChainRewriter(null, errors, ExecMode.Plain));
            }
            else
            {
                if ((VisitKind.JoinChainMerged == Kind))
                {
                    rewriter = (new JoinChainRewriter((new JoinMerger(null, errors)), errors, ExecMode.Merged));
                }
                else
                {
                    if ((VisitKind.JoinChainFull == Kind))
                    {
                        rewriter = (new JoinChainRewriter((new JoinMerger(null, errors)), errors, ExecMode.Full));
                    }
                    else
                    {
                        if ((VisitKind.JoinChainLimited == Kind))
                        {
                            rewriter = (new JoinChainRewriter((new JoinMerger(null, errors)), errors, ExecMode.Outer));
                        }
                    }
                }
            }

            // Any other kind leaves the rewriter null, and ApplyTo then does nothing.
            if ((rewriter != null))
            {
                rewriter.Traverse(((ColumnSource) (node)), Config);
            }
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
