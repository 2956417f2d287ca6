/*
 * Rewrites a select that has a table and for which a() is true, clearing that flag with W(false).
 * When EKI.t accepts the columns, the select is pushed down as a derived table, and the outer
 * query groups by plain references to the column names. Otherwise, when there is no grouping yet
 * and EKI.i rejects the columns, the columns themselves become the grouping.
 */
using System;
using System.Collections.Generic;

namespace sx230X
{
	internal sealed class EQh : Epm
	{
		public EQh(Epm parent, IList<Exception> errors)
			: base(parent, errors)
		{
		}

		public override void wy(EII statement, KJ context)
		{
			if (statement is ERI)
			{
				wy(((ERI)statement).t(), context);
				wy(((ERI)statement).a(), context);
				return;
			}
			EmT visitor = new EmT(this, N, context);
			statement.BZ(visitor);
			ERF select = (ERF)statement;
			if (select.lF() == null)
			{
				return;
			}
			if (select.a() && EKI.t(select.lK()))
			{
				EIZ<EvW> outerColumns = new EIZ<EvW>();
				EIZ<EvW> innerColumns = new EIZ<EvW>();
				EvE<EvW> columnEnumerator = select.lK().t();
				try
				{
					while (columnEnumerator.MoveNext())
					{
						EvW column = columnEnumerator.get_Current();
						innerColumns.Add(column);
						outerColumns.Add(new EgT(column.m()));
					}
				}
				finally
				{
					if (columnEnumerator != null)
					{
						((IDisposable)columnEnumerator).Dispose();
					}
				}
				EIZ<EvT> groupBy = new EIZ<EvT>();
				columnEnumerator = outerColumns.t();
				try
				{
					while (columnEnumerator.MoveNext())
					{
						EvW column = columnEnumerator.get_Current();
						groupBy.Add(column);
					}
				}
				finally
				{
					if (columnEnumerator != null)
					{
						((IDisposable)columnEnumerator).Dispose();
					}
				}
				// The inner select takes the original WHERE, table and other clauses, so the outer
				// one drops its WHERE below. The derived table reuses the name the original table
				// returns from E().
				ERF inner = new ERF(innerColumns, select.i(), select.lc(), select.TS(), select.TI(), select.TD(), select.lF(), select.n(), select.Tl(), ((ERh)select).i(), select.C(), false, ((EII)select).d());
				ERR derivedTable = new ERR((ERh)inner, select.lF().E());
				select.SR(outerColumns);
				select.k(groupBy, select.TD());
				select.Sw(derivedTable);
				select.W(false);
				select.Sq(null);
			}
			else if (select.a() && select.TI().a() == 0 && !EKI.i(select.lK()))
			{
				// The existing empty grouping list is filled in place. Columns with Tx() true are
				// grouped by a new EgT built from m(), the others by themselves: for x and y, with
				// Tx() true only on y, the list is [x, EgT(y.m())].
				EIZ<EvT> groupBy = select.TI();
				EvE<EvW> columnEnumerator = select.lK().t();
				try
				{
					while (columnEnumerator.MoveNext())
					{
						EvW column = columnEnumerator.get_Current();
						if (column.Tx())
						{
							groupBy.Add(new EgT(column.m()));
						}
						else
						{
							groupBy.Add(column);
						}
					}
				}
				finally
				{
					if (columnEnumerator != null)
					{
						((IDisposable)columnEnumerator).Dispose();
					}
				}
				select.W(false);
				select.k(groupBy, select.TD());
			}
		}
	}
}
