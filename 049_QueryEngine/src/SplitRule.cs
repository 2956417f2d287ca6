/*
 * Runs a GroupByClearer traversal over the node, but only when HasTerms accepts it and its join
 * list is non-null with a C() equal to 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class SplitRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public SplitRule(Context context, IList<Exception> errors) : base(VisitKind.Split, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            (new GroupByClearer(null, errors)).Traverse(node, Config);
        }

        protected internal override bool Matches(IQueryNode node)
        {
            // The ColumnSource casts hold because the && chain reaches them only after HasTerms is
            // true, and the null check comes before C().
            bool matches = ((RewriteRule.HasTerms(node) && (((ColumnSource) (node)).GetJoinList() != null) && (((ColumnSource) (node)).GetJoinList().C() == 1)));
            return matches;
        }
    }
}
