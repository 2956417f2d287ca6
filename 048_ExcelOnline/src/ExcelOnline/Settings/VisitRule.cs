/*
 * Sends a ProbeVisitor, built from the rule's options, through the expression via pN for
 * REUSE_AC_SCHEMA whenever IsSimpleCall accepts it.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class VisitRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public VisitRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REUSE_AC_SCHEMA, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            var visitor = new ProbeVisitor(options);
            // Failures during the visit go to the shared errors list, so Normalize carries on with
            // later rules.
            try
            {
                expression.pN(visitor);
            }
            catch (System.Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}
