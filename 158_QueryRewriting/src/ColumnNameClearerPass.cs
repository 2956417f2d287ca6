/*
 * Rule of kind ClearColumnOwners. It runs a new ColumnNameClearer with no parent over each node
 * that RewriteRule.IsPlainSelect accepts and reports into the rule's error list.
 */
using System;

namespace QueryRewriting
{
	internal sealed class ColumnNameClearerPass : RewriteRule
	{
		public ColumnNameClearerPass(QueryContext context, ValueList<Exception> errors) : base(RewriteKind.ClearColumnOwners, context, errors)
		{
		}

		public override void Apply(DbObject node, RewriteContext rewriteContext)
		{
			new ColumnNameClearer(null, this.Errors).Run(node, this.Context, rewriteContext);
		}

		protected internal override bool Matches(DbObject node)
		{
			return RewriteRule.IsPlainSelect(node);
		}
	}
}
