/*
 * Takes its rewritten node from source.L() and builds its plan through the table rule, using
 * source.El() for pushDown instead of the caller's value.
 */
namespace eg220n
{
	internal sealed class DelegatingRewriteRule : TableRewriteRule
	{
		public DelegatingRewriteRule(bIS source, cnu context, cmI functionResolver) : base(context, functionResolver)
		{
			this.source = source;
		}

		protected override ERR Rewrite(cnu context)
		{
			ERR result = this.source.L();
			return result;
		}

		protected override bnh BuildPlan(bJE planner, bJP query, bool pushDown)
		{
			bnh result = base.BuildPlan(planner, query, this.source.El());
			return result;
		}

		private bIS source;
	}
}
