/*
 * Runs an AliasDeduplicator traversal over query nodes that HasTerms accepts, passing the shared
 * errors list and using the rule's Context as configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class IndexCacheRule
        : RewriteRule
    {
        private IList<Exception> errors;
        internal static int[] indexCache;
        public IndexCacheRule(Context context, IList<Exception> errors) : base(VisitKind.IndexCache, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // Traversal starts at the node itself, cast to ColumnSource, which Matches guarantees
            // when this is called through Apply.
            ChainedVisitor visitor = new AliasDeduplicator(null, errors);
            visitor.Traverse(((ColumnSource) (node)), Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
