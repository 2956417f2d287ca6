/*
 * Qualifies table names. It matches plain selects and insert, query-block or delete statements
 * that have a source, then runs one AliasAssignStep that has no parent step.
 */
using System;

namespace QueryRewriting
{
	internal sealed class AliasAssignRule : RewriteRule
	{
		public AliasAssignRule(QueryContext a, ValueList<Exception> b)
			: base(RewriteKind.AliasAssign, a, b)
		{
		}

		public override void Apply(DbObject a, RewriteContext b)
		{
			AliasAssignStep d = (new AliasAssignStep(null, this.Errors));
			d.Run(a, this.Context, b);
		}

		protected internal override bool Matches(DbObject a)
		{
			bool b = RewriteRule.IsPlainSelect(a) || RewriteRule.HasAliasedSource(a);
			return b;
		}
	}
}
