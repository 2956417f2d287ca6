/*
 * Rewrites a query whose select items are all COUNT or SUM over the integer 1 and whose condition
 * compares such an aggregate with an integer constant. The rewrite computes a single COUNT in an
 * inner copy of the query. The outer query reads that one column for every item, and the condition
 * moves to the outer level. Xj returns null whenever a precondition fails, and
 * IsSupportedAggregate records matching calls as it checks them.
 */
using System;

namespace ljo230d
{
	internal sealed class uoK : uDC
	{
		private static string SumFunction = "SUM";
		private static string CountFunction = "COUNT";

		/// <summary>
		/// Calls that passed IsSupportedAggregate and for which c() is true; the rewrite needs at
		/// least one of them.
		/// </summary>
		private Car<CtE> matchedAggregates = new Car<CtE>();

		public uoK(uEt statement, Br context) : base(statement, context)
		{
		}

		private CtE CreateCountAll()
		{
			CQa<CQt> arguments = new CQa<CQt>();
			arguments.Add(new CoW());
			CtE call = new CtE(CountFunction, arguments);
			return call;
		}

		private CtE CountAll()
		{
			CtE call = CreateCountAll();
			return call;
		}

		/// <summary>
		/// An integer literal has type code 11; with requireOne, the value read through Y(-1000)
		/// must also be 1.
		/// </summary>
		private bool IsIntegerConstant(CQt expression, bool requireOne)
		{
			CoH literal = expression.Xy();
			return literal != null && literal.Y() == 11 && (!requireOne || literal.Y(-1000) == 1);
		}

		private bool IsSupportedAggregate(CQt expression)
		{
			oG function = this.K(expression);
			if (function == null)
			{
				return false;
			}
			if (!uHY.Q(function.RW(), CountFunction) && !uHY.Q(function.RW(), SumFunction))
			{
				return false;
			}
			CQa<CQt> arguments = ((CtE)(object)expression).U();
			// Exactly one argument is allowed, and it must be the integer 1, as in COUNT(1) or
			// SUM(1).
			if (arguments == null || arguments.B() != 1 || !IsIntegerConstant(arguments.Q(0), true))
			{
				return false;
			}
			if (c(function))
			{
				matchedAggregates.Add((CtE)(object)expression);
			}
			return true;
		}

		/// <summary>
		/// Accepts only a Ctu comparison with a supported aggregate on one side and an integer
		/// constant on the other. The aggregate side is replaced by a reference named after the
		/// COUNT call's N(), and the operator g() and the side order are kept.
		/// </summary>
		private Ctu RewriteCondition(CQz condition)
		{
			if (!(condition is Ctu))
			{
				return null;
			}
			Ctu comparison = (Ctu)(object)condition;
			if (IsSupportedAggregate(comparison.P()) && IsIntegerConstant(comparison.K(), false))
			{
				return new Ctu((CQt)new Ctt(CountAll().N()), comparison.g(), comparison.K());
			}
			if (IsSupportedAggregate(comparison.K()) && IsIntegerConstant(comparison.P(), false))
			{
				return new Ctu(comparison.P(), comparison.g(), (CQt)new Ctt(CountAll().N()));
			}
			return null;
		}

		protected override CoN Xj(uEt statement)
		{
			CoN select = statement.tD().U().g();
			if (!(select is CoI))
			{
				return null;
			}
			// Queries with XX or Xl entries, or with a source for which eo, ey, eg or eU holds,
			// are left alone.
			if (select.XX() != null && select.XX().B() > 0)
			{
				return null;
			}
			if (select.Xl() != null && select.Xl().B() > 0)
			{
				return null;
			}
			Col source = select.Wn();
			if (source.eo() || source.ey() || source.eg() || source.eU())
			{
				return null;
			}
			CQE<CQx> items = select.WD().K();
			try
			{
				while (items.MoveNext())
				{
					if (!IsSupportedAggregate(items.Current))
					{
						return null;
					}
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
			Ctu condition = RewriteCondition(((CoI)select).g());
			if (condition == null)
			{
				return null;
			}
			if (matchedAggregates.WM() == 0)
			{
				return null;
			}
			// Example: items COUNT(1) AS a and SUM(1) AS b give an inner copy that selects only
			// the COUNT call. The outer copy selects two references to that one column, named a
			// and b, from the derived table, which keeps the source's alias.
			CoI inner = (CoI)select.WO();
			Col derived = new Col((CoN)inner, select.x(), select.Wn().J());
			CQa<CQx> outerItems = new CQa<CQx>();
			items = select.WD().K();
			try
			{
				while (items.MoveNext())
				{
					CQx item = items.Current;
					CQx column = new Ctt(derived, CountAll().N(), item.N());
					outerItems.Add(column);
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
			CoI outer = (CoI)select.WO();
			// e(null) is applied to both copies before the new items, source and condition are
			// set.
			outer.e(null);
			CQa<CQx> innerItems = new CQa<CQx>();
			innerItems.Add(CountAll());
			inner.e(null);
			inner.kE(innerItems);
			outer.kq(derived);
			outer.kt(condition);
			outer.kE(outerItems);
			return outer;
		}
	}
}
