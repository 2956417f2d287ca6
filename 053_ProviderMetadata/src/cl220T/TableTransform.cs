/*
 * Xk resolves a table from the configured name and connection, XW hands that table and the
 * target's XP result to HOg.c, then marks it applied.
 */
namespace cl220T
{
	internal class TableTransform : Vmf
	{
		public override void Xk(iSQ settings)
		{
			TableName = settings.NR("transform:tableName");
			Table = HOg.E((HuP)settings.ND("connection"), TableName);
		}

		public override void XW(iTk target)
		{
			HOg.c(target.XP(), Table, "other:internalname");
			Applied = true;
		}

		public override bool Zl()
		{
			// True until XW has run once, or whenever forced is set.
			return forced || !Applied;
		}

		protected internal HQZ Table;

		protected internal string TableName;

		protected internal bool Applied;

		private bool forced;
	}
}
