/*
 * Checks table references in join conditions and checks subquery-based tables. As a visitor it
 * acts only on comparisons whose two sides are both columns, checking each column against
 * leftTables and then rightTables through ERB.r. The static m checks a table that Am() marks as
 * holding a subquery, or wraps an Ar() table's inner table in a one-column ERF. Either statement
 * is then walked by an ERB over its own collected tables.
 */
namespace sx230X
{
	internal sealed class ERa : EIx
	{
		private readonly EIZ<ERR> leftTables;

		private readonly EIZ<ERR> rightTables;

		public ERa(EIZ<ERR> left, EIZ<ERR> right)
		{
			this.leftTables = left;
			this.rightTables = right;
		}

		public void SA(ERR table)
		{
		}

		public void SA(EII statement)
		{
		}

		public void SA(EvW column)
		{
		}

		public void SA(Eva condition)
		{
			if (condition is Evo)
			{
				Evo comparison = (Evo)condition;
				if (comparison.n() is EvW && comparison.m() is EvW)
				{
					EvW leftColumn = (EvW)comparison.n();
					EvW rightColumn = (EvW)comparison.m();
					ERB.r(leftColumn, this.leftTables, this.rightTables);
					ERB.r(rightColumn, this.leftTables, this.rightTables);
				}
			}
		}

		public void SA(EvB item)
		{
		}

		public static void m(ERR table)
		{
			if (table.Am())
			{
				ERh subquery = table.Q();
				try
				{
					ERa.CheckStatement(subquery);
					return;
				}
				catch (System.Exception ex)
				{
					throw new lU("SqlTableRelationChecker", Ba.ji(ex));
				}
			}
			if (table.Ar())
			{
				ERR innerTable = table.o();
				try
				{
					EIZ<EvW> columns = new EIZ<EvW>();
					columns.Add(new EpB());
					// Builds a statement over the inner table so that the same statement checker
					// applies to it.
					ERh statement = new ERF(columns, null, null, new EIZ<ERT>(), new EIZ<EvT>(), false, innerTable, new EIZ<Epl>(), false, null, null, false, null);
					ERa.CheckStatement(statement);
				}
				catch (System.Exception ex)
				{
					throw new lU("SqlTableRelationChecker", Ba.ji(ex));
				}
			}
		}

		private static void CheckStatement(ERh statement)
		{
			EIZ<ERR> tables = new EIZ<ERR>();
			Epo collector = new Epo(tables, new EpW());
			statement.BZ(collector);
			statement.BZ(new ERB(tables));
		}
	}
}
