/*
 * Runs NegationPusher over the SQL text of nodes that HasTerms accepts, logging any exception into
 * the shared errors list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ProofCheckRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public ProofCheckRule(Context context, IList<Exception> errors) : base(VisitKind.ProofCheck, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // SqlText is built outside the try block, so an exception from its constructor is not
            // caught here and leaves Apply.
            SqlText text = new SqlText(node);
            try
            {
                (new NegationPusher()).ProcessQuery(text);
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
