/*
 * Runs ExpressionSimplifier over the SQL text of nodes that HasTerms accepts. Any exception is
 * recorded in the shared errors list instead of ending the pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ValidateRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public ValidateRule(Context context, IList<Exception> errors) : base(VisitKind.Validate, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            try
            {
                (new ExpressionSimplifier()).ProcessQuery((new SqlText(node)));
            }
            catch (Exception ex)
            {
                this.errors.Add(ex);
            }
        }

        protected internal override bool Matches(IQueryNode node)
        {
            bool matches = RewriteRule.HasTerms(node);
            return matches;
        }
    }
}
