/*
 * Gives table specs in plain selects a prefixed alias. Because ColumnAliasStep is passed as the
 * parent step, Run then goes on to give select-list expressions generated aliases.
 */
using System;

namespace QueryRewriting
{
	internal sealed class AnonymousAliasRule : RewriteRule
	{
		public AnonymousAliasRule(QueryContext a, ValueList<Exception> b)
			: base(RewriteKind.AnonymousAlias, a, b)
		{
		}

		public override void Apply(DbObject a, RewriteContext b)
		{
			AnonymousAliasStep d = (new AnonymousAliasStep(new ColumnAliasStep(null, this.Errors), this.Errors));
			d.Run(a, this.Context, b);
		}

		protected internal override bool Matches(DbObject a)
		{
			bool b = RewriteRule.IsPlainSelect(a);
			return b;
		}
	}
}
