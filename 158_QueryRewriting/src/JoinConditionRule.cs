/*
 * Applies JoinConditionStep to plain selects. The root object is passed in as the step's
 * statement, so column metadata is always read from the root's table spec.
 */
using System;

namespace QueryRewriting
{
	internal sealed class JoinConditionRule : RewriteRule
	{
		public JoinConditionRule(QueryContext a, ValueList<Exception> b)
			: base(RewriteKind.JoinCondition, a, b)
		{
		}

		public override void Apply(DbObject a, RewriteContext b)
		{
			JoinConditionStep d = (new JoinConditionStep(null, this.Errors, a));
			d.Run(a, this.Context, b);
		}

		protected internal override bool Matches(DbObject a)
		{
			bool b = RewriteRule.IsPlainSelect(a);
			return b;
		}
	}
}
