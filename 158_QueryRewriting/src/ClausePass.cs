/*
 * Adapts a ClauseRewriter to the rule interface. The rule's kind picks which clause is rewritten,
 * and Apply runs a new rewriter over each node that IsPlainSelect accepts.
 */
using System;

namespace QueryRewriting
{
	internal sealed class ClausePass : RewriteRule
	{
		public ClausePass(QueryContext context, ValueList<Exception> errors, RewriteKind kind) : base(kind, context, errors)
		{
		}

		public override void Apply(DbObject node, RewriteContext rewriteContext)
		{
			BindingContext clause;
			// Any kind other than GroupBy or OrderBy falls through to Having, not only a Having
			// kind.
			if (this.Kind == RewriteKind.GroupBy)
			{
				clause = BindingContext.GroupBy;
			}
			else if (this.Kind == RewriteKind.OrderBy)
			{
				clause = BindingContext.OrderBy;
			}
			else
			{
				clause = BindingContext.Having;
			}
			new ClauseRewriter(null, this.Errors, clause).Run(node, this.Context, rewriteContext);
		}

		protected internal override bool Matches(DbObject node)
		{
			return RewriteRule.IsPlainSelect(node);
		}
	}
}
