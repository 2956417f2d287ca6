/*
 * Runs ComparisonFlipper over the SQL text of nodes that HasTerms accepts; failures inside
 * ProcessQuery are added to the shared errors list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class SortCheckRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public SortCheckRule(Context context, IList<Exception> errors) : base(VisitKind.SortCheck, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // Only ProcessQuery is guarded, so an exception from the SqlText constructor leaves
            // Apply.
            SqlText text = new SqlText(node);
            try
            {
                (new ComparisonFlipper()).ProcessQuery(text);
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
