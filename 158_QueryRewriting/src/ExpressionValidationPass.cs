/*
 * Runs a ValidationVisitor built from the rule's context over each node that IsPlainSelect
 * accepts. Any exception thrown during Accept is added to Errors instead of leaving Apply.
 */
using System;

namespace QueryRewriting
{
	internal sealed class ExpressionValidationPass : RewriteRule
	{
		public ExpressionValidationPass(QueryContext context, ValueList<Exception> errors) : base(RewriteKind.ValidateExpressions, context, errors)
		{
		}

		public override void Apply(DbObject node, RewriteContext rewriteContext)
		{
			ValidationVisitor visitor = new ValidationVisitor(this.Context);
			try
			{
				node.Accept(visitor);
			}
			catch (Exception item)
			{
				this.Errors.Add(item);
			}
		}

		protected internal override bool Matches(DbObject node)
		{
			return RewriteRule.IsPlainSelect(node);
		}
	}
}
