/*
 * Adds a stored table that BuildPlan passes to query.hv before wrapping the planner, query and
 * pushDown in a bnh; the table stays null unless SetTable is called.
 */
namespace eg220n
{
	internal abstract class TableRewriteRule : RewriteRule
	{
		protected TableRewriteRule(cnu context, cmI functionResolver) : base(context, functionResolver)
		{
		}

		protected void SetTable(ERZ table)
		{
			this.table = table;
		}

		protected override bnh BuildPlan(bJE planner, bJP query, bool pushDown)
		{
			query.hv(this.table);
			return new bnh(planner, query, pushDown);
		}

		private ERZ table = null;
	}
}
