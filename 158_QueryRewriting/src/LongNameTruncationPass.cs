/*
 * Rule of kind TruncateLongNames. It runs a new LongNameTruncator with no parent over each node
 * that RewriteRule.IsPlainSelect accepts.
 */
using System;

namespace QueryRewriting
{
	internal sealed class LongNameTruncationPass : RewriteRule
	{
		public LongNameTruncationPass(QueryContext context, ValueList<Exception> errors) : base(RewriteKind.TruncateLongNames, context, errors)
		{
		}

		public override void Apply(DbObject node, RewriteContext rewriteContext)
		{
			new LongNameTruncator(null, this.Errors).Run(node, this.Context, rewriteContext);
		}

		protected internal override bool Matches(DbObject node)
		{
			return RewriteRule.IsPlainSelect(node);
		}
	}
}
