/*
 * Rewrites a query whose items are all MIN, or all MAX, of one and the same column. The result is
 * an outer aggregate over an inner copy that orders by that column and is given B with the literal
 * 1. Xj checks every precondition, collecting matched calls in IsSupportedAggregate, and returns
 * null when one fails. Ep decides from the kind of the table's Cmx plan whether planning goes on.
 */
using System;

namespace ljo230d
{
	internal sealed class uoW : uDC
	{
		private static string MinFunction = "MIN";
		private static string MaxFunction = "MAX";

		/// <summary>
		/// Calls for which c() is false; only these become inner items.
		/// </summary>
		private Car<CtE> matchedAggregates = new Car<CtE>();

		public uoW(uEt statement, Br context) : base(statement, context)
		{
		}

		private bool IsSupportedAggregate(CQt expression)
		{
			oG function = this.K(expression);
			if (function == null)
			{
				return false;
			}
			if (!uHY.Q(function.RW(), MinFunction) && !uHY.Q(function.RW(), MaxFunction))
			{
				return false;
			}
			CQa<CQt> arguments = ((CtE)(object)expression).U();
			// The single argument must be a plain column reference (Ctt).
			if (arguments == null || arguments.B() != 1 || !(arguments.Q(0) is Ctt))
			{
				return false;
			}
			if (!c(function))
			{
				matchedAggregates.Add((CtE)(object)expression);
			}
			return true;
		}

		protected override CoN Xj(uEt statement)
		{
			CoN select = statement.tD().U().g();
			if (!(select is CoI))
			{
				return null;
			}
			if (select.XX() != null && select.XX().B() > 0)
			{
				return null;
			}
			if (select.Xl() != null && select.Xl().B() > 0)
			{
				return null;
			}
			// Only a CoI with no condition g() and exactly one source from o() qualifies.
			CoI query = (CoI)select;
			if (query.g() != null)
			{
				return null;
			}
			CQa<Col> sources = query.o();
			if (sources == null || sources.B() != 1)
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
			Ctt argument = null;
			CtE aggregate = null;
			CQa<CQx> innerItems = null;
			IIx<CtE> aggregates = matchedAggregates.x();
			try
			{
				while (aggregates.MoveNext())
				{
					CtE call = aggregates.Current;
					CQa<CQt> arguments = call.U();
					if (arguments == null || arguments.B() > 1)
					{
						return null;
					}
					CQt first = arguments.Q(0);
					if (!(first is Ctt))
					{
						return null;
					}
					Ctt column = (Ctt)(object)first;
					// The first matched call fixes the column and the function. A later call with
					// a different column name or function name cancels the rewrite, so MIN(a) with
					// MAX(a), or MIN(a) with MIN(b), returns null.
					if (argument == null)
					{
						argument = column;
						aggregate = call;
					}
					else if (!(uHY.Q(argument.L(), column.L()) && uHY.Q(aggregate.L(), call.L())))
					{
						return null;
					}
					// Each inner item refers to the column on a clone of the source and is aliased
					// with the call's N().
					CQx item = new Ctt((Col)source.WO(), column.L(), call.N());
					if (innerItems == null)
					{
						innerItems = new CQa<CQx>();
					}
					innerItems.Add(item);
				}
			}
			finally
			{
				if (aggregates != null)
				{
					((IDisposable)aggregates).Dispose();
				}
			}
			if (argument == null)
			{
				return null;
			}
			bool isMin = uHY.Q(aggregate.L(), MinFunction);
			CoI inner = (CoI)select.WO();
			inner.kE(innerItems);
			CQx orderColumn = new Ctt((Col)source.WO(), argument.L());
			// Direction code 0 is used for MIN and 1 for MAX.
			Cxt order = new Cxt(orderColumn, (CQI)(isMin ? 0 : 1), true, false);
			CQa<Cxt> orders = new CQa<Cxt>();
			orders.Add(order);
			inner.kW(orders);
			inner.B((CQt)new CoB((CoK)4, "1"));
			// Example: MIN(a) AS x and MIN(a) AS y on source t give an inner copy selecting t.a AS
			// x and t.a AS y, ordered by a. The outer query then selects MIN(x) and MIN(y) from
			// that copy under t's alias J().
			CQa<CQx> outerItems = new CQa<CQx>();
			items = innerItems.K();
			try
			{
				while (items.MoveNext())
				{
					CQx item = items.Current;
					CQa<CQt> callArguments = new CQa<CQt>();
					callArguments.Add(new Ctt(item.N()));
					CtE call = new CtE(isMin ? MinFunction : MaxFunction, callArguments);
					outerItems.Add(call);
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
			Col derived = new Col((CoN)inner, source.J());
			CoI outer = new CoI(select.e());
			outer.kq(derived);
			outer.kE(outerItems);
			return outer;
		}

		/// <summary>
		/// Plan kind 1 stops with null. Kind 2 runs a uxm analysis, applies its Q() to the plan
		/// through uEE.e, and stops with null when analyzer.e() is false. Other kinds, and a kind-2
		/// plan whose analysis passes, go on to the base.
		/// </summary>
		protected override utS Ep(uED builder, uEt statement, bool flag)
		{
			uCY table = statement.tD();
			Cmx plan = builder.Mn(table);
			switch (plan.lq())
			{
			case (uCC)2:
				uxm analyzer = new uxm(table.U().K(), builder.Af(), builder.AC());
				analyzer.N(plan, false);
				uEE.e(plan, analyzer.Q());
				if (!analyzer.e())
				{
					return null;
				}
				break;
			case (uCC)1:
				return null;
			}
			return base.Ep(builder, statement, flag);
		}
	}
}
