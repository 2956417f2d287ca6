/*
 * One rule class covers REMOVE_UQ, REMOVE_PK, EXPAND_ID_PK and ADD_UQ. The kind picks the JoinKind
 * given to an ExpressionRewriter, which then runs L on expressions that IsSimpleCall accepts,
 * without catching exceptions.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class WrapperRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public WrapperRule(RuleKind kind, RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(kind, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            ExpressionRewriter rewriter = null;
            // REMOVE_UQ uses NOT_NULL with no inner rewriter. The other three each wrap a fresh
            // OperandFolder and use NOT_NULL_SUBOPT, NOT_NULL_BASIC_TABLE and
            // NOT_NULL_AS_BASIC_TABLE respectively.
            if (RuleKind.REMOVE_UQ == kind)
            {
                rewriter = new ExpressionRewriter(null, errors, JoinKind.NOT_NULL);
            }
            else if (RuleKind.REMOVE_PK == kind)
            {
                rewriter = new ExpressionRewriter(new OperandFolder(null, errors), errors, JoinKind.NOT_NULL_SUBOPT);
            }
            else if (RuleKind.EXPAND_ID_PK == kind)
            {
                rewriter = new ExpressionRewriter(new OperandFolder(null, errors), errors, JoinKind.NOT_NULL_BASIC_TABLE);
            }
            else if (RuleKind.ADD_UQ == kind)
            {
                rewriter = new ExpressionRewriter(new OperandFolder(null, errors), errors, JoinKind.NOT_NULL_AS_BASIC_TABLE);
            }
            // Any other kind leaves rewriter null, and Apply returns without doing anything.
            if ((rewriter == null))
            {
                return;
            }
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}
