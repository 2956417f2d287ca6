/*
 * Runs a parentless ColumnBindingRewriter on plain selects. The exception is a SelectStatement2
 * whose identifier passes wL() and whose CollectNames() j() is 1.
 */
using System;

namespace QueryRewriting
{
	internal sealed class SubqueryFlattenRule : RewriteRule
	{
		public SubqueryFlattenRule(QueryContext a, ValueList<Exception> b)
			: base(RewriteKind.SubqueryFlatten, a, b)
		{
		}

		public override void Apply(DbObject a, RewriteContext b)
		{
			RewriteStep d = (new ColumnBindingRewriter(null, this.Errors));
			d.Run(a, this.Context, b);
		}

		protected internal override bool Matches(DbObject a)
		{
			SourceItem b;
			bool d;
			bool h = RewriteRule.IsPlainSelect(a);
			if (!h)
			{
				d = false;
			}
			else
			{
				b = (SourceItem)a;
				// IsPlainSelect has already ensured the identifier is non-null before wL() is
				// called.
				h = !(b is SelectStatement2) || !b.GetIdentifier().wL() || !(((SelectStatement2)b).CollectNames().j() == 1);
				if (!h)
				{
					d = false;
				}
				else
				{
					d = true;
				}
			}
			return d;
		}
	}
}
