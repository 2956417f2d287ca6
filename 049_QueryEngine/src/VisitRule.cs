/*
 * Walks a node that HasTerms accepts with a ReferenceVisitor built from the rule's Context, and
 * logs any exception from the walk in the shared errors list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class VisitRule
        : RewriteRule
    {
        private IList<Exception> errors;
        public VisitRule(Context context, IList<Exception> errors) : base(VisitKind.Visit, context)
        {
            this.errors = errors;
        }

        protected internal override void ApplyTo(IQueryNode node)
        {
            // Unlike the ChainedVisitor rules, this one gives the Context to the visitor's
            // constructor rather than to Traverse.
            ReferenceVisitor visitor = new ReferenceVisitor(Config);
            try
            {
                node.Accept(visitor);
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
