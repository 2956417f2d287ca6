/*
 * Rebuilds a select's join chain from comparisons found in WHERE. Every join must be INTERSECT or
 * MINUS, and its table must not report Ar(). The tables are copied without joins, and EQs.L splits
 * WHERE into comparisons and other conditions. Each later table is joined back as INTERSECT, with
 * its original join condition combined with one comparison linking it to an earlier table; that
 * comparison is taken out of the list. Everything left over is ANDed together as the new WHERE.
 */
using System;
using System.Collections.Generic;

namespace sx230X
{
	internal sealed class EQo : Epm
	{
		public EQo(Epm parent, IList<Exception> errors)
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
			ERF select = (ERF)statement;
			if (select.lF() == null)
			{
				return;
			}
			EmT visitor = new EmT(this, N, context);
			select.BZ(visitor);
			bool supported = true;
			EIZ<Ega> joins = select.TT();
			EIZ<ERR> tables = new EIZ<ERR>();
			ERR firstTable = select.lF();
			// Copies pass null for the join, so the chain can be rebuilt from the flat list.
			tables.Add(new ERR(firstTable.m(), firstTable.r(), firstTable.s(), firstTable.E(), (Ega)null, (ERR)null, firstTable.Q(), firstTable.P(), firstTable.Ax(), firstTable.AA()));
			EIZ<Eva> joinConditions = new EIZ<Eva>();
			EvE<Ega> joinEnumerator = joins.t();
			try
			{
				while (joinEnumerator.MoveNext())
				{
					Ega join = joinEnumerator.get_Current();
					if ((join.P() != EIE.INTERSECT && join.P() != EIE.MINUS) || join.a().Ar())
					{
						supported = false;
						break;
					}
					ERR joinedTable = join.a();
					tables.Add(new ERR(joinedTable.m(), joinedTable.r(), joinedTable.s(), joinedTable.E(), (Ega)null, (ERR)null, joinedTable.Q(), joinedTable.P(), joinedTable.Ax(), joinedTable.AA()));
					joinConditions.Add(join.Y());
				}
			}
			finally
			{
				if (joinEnumerator != null)
				{
					((IDisposable)joinEnumerator).Dispose();
				}
			}
			if (!supported)
			{
				return;
			}
			EIZ<Evo> comparisons = new EIZ<Evo>();
			EIZ<Eva> otherConditions = new EIZ<Eva>();
			EQs.L(statement.lc(), comparisons, otherConditions);
			// With a single table or no comparisons there is nothing to pair up, so the statement
			// is left as it is.
			if (tables.a() < 2 || comparisons.a() == 0)
			{
				return;
			}
			ERR result = tables.o(0);
			for (int i = 0; i < tables.a() - 1; i++)
			{
				Eva joinCondition = joinConditions.o(i);
				// For table i+1 the earlier tables 0..i are tried in order: with A, B and C, the
				// step for C tries A, then B. When nothing matches, the comparison passed on is
				// null.
				Eva condition = FindComparison(comparisons, 0, i, i + 1, tables);
				condition = (Eva)EQs.t(joinCondition, condition);
				ERR nextTable = tables.o(i + 1);
				result = EQs.g(result, nextTable, EIE.INTERSECT, false, false, condition);
			}
			Eva where = null;
			EvE<Evo> comparisonEnumerator = comparisons.t();
			try
			{
				while (comparisonEnumerator.MoveNext())
				{
					Evo comparison = comparisonEnumerator.get_Current();
					// Unused comparisons go after the other conditions, and all are folded
					// left-deep with EgJ.UNION, so [p, q, r] becomes ((p AND q) AND r). An empty
					// list leaves WHERE null.
					otherConditions.Add(comparison);
				}
			}
			finally
			{
				if (comparisonEnumerator != null)
				{
					((IDisposable)comparisonEnumerator).Dispose();
				}
			}
			EvE<Eva> conditionEnumerator = otherConditions.t();
			try
			{
				while (conditionEnumerator.MoveNext())
				{
					Eva remaining = conditionEnumerator.get_Current();
					if (where == null)
					{
						where = remaining;
						continue;
					}
					where = new Evh(where, EgJ.UNION, remaining);
				}
			}
			finally
			{
				if (conditionEnumerator != null)
				{
					((IDisposable)conditionEnumerator).Dispose();
				}
			}
			statement.Sw(result);
			statement.Sq(where);
		}

		private Evo FindComparison(EIZ<Evo> comparisons, int start, int end, int target, EIZ<ERR> tables)
		{
			ERR targetTable = tables.o(target);
			for (int i = start; i <= end; i++)
			{
				Evo comparison = TakeComparison(comparisons, tables.o(i), targetTable);
				if (comparison != null)
				{
					return comparison;
				}
			}
			return null;
		}

		private Evo TakeComparison(EIZ<Evo> comparisons, ERR first, ERR second)
		{
			int found = -1;
			for (int i = 0; i < comparisons.a(); i++)
			{
				// Assumes both operands of every comparison are EgT, or the casts throw. A match
				// needs the tables' E() names to pair with first and second in either order.
				ERR rightTable = ((EgT)comparisons.o(i).n()).Tq();
				ERR leftTable = ((EgT)comparisons.o(i).m()).Tq();
				if (Ba.nB(rightTable.E(), first.E()) && Ba.nB(leftTable.E(), second.E()))
				{
					found = i;
					break;
				}
				if (Ba.nB(rightTable.E(), second.E()) && Ba.nB(leftTable.E(), first.E()))
				{
					found = i;
					break;
				}
			}
			Evo result = null;
			if (found != -1)
			{
				result = comparisons.o(found);
				// Removing the match keeps it from being used for another join or written back
				// into WHERE.
				comparisons.RemoveAt(found);
			}
			return result;
		}
	}
}
