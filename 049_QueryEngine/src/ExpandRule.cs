/*
 * Feeds a node's SQL text through ExpressionScanner. Any exception is caught into the shared
 * errors list, so the remaining rules still run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ExpandRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public ExpandRule(Context context, IList<Exception> errors) : base(VisitKind.Expand, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            try
            {
                (new ExpressionScanner()).ProcessQuery((new SqlText(node)));
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IQueryNode node)
        {
            // Unlike HasTerms, this accepts any ColumnSource even without table sources, and also
            // a CollateExpression. No cast is needed because the node is only wrapped in SqlText.
            bool matches = (((node is ColumnSource)
                        || (node is CollateExpression)));
            return matches;
        }
    }
}
