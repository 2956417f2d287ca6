/*
 * Tells the planner which statements the REST connection can push down and scores filterable
 * columns. qS builds a dry-run WorkdayQuery for the current statement; when that succeeds, every
 * item left in its x() list is passed to P and the result is Partial, or Supported when none
 * remain.
 */
using System;

namespace alviNor
{
	internal class WorkdayRestConnection : Wii
	{
		public WorkdayRestConnection() : base("REST")
		{
		}

		protected internal override RxR qS()
		{
			// Only a statement that passes these checks on T is probed; any other gets
			// NotSupported.
			if (!(T != null && T.Sk() && T.V() == null))
			{
				return x(xWe.NotSupported);
			}
			WorkdayQuery query;
			try
			{
				query = new WorkdayQuery("", "", S, k(), this.e());
				query.T(true);
				query.h(J);
				((WBO)query).V();
			}
			catch (Exception)
			{
				// A query that fails to build still reports Supported.
				return x(xWe.Supported);
			}
			xWe support = xWe.Supported;
			using (WMi<WgR> items = ((WBO)query).x().T())
			{
				while (items.MoveNext())
				{
					WgR item = items.Current;
					support = xWe.Partial;
					if (item.j is RiB)
					{
						item.j = ((RiB)item.j).n();
					}
					this.P(item.j, item.u);
				}
			}
			x(support);
			return null;
		}

		protected internal override bool pK(RLL statement)
		{
			return statement is Rkt;
		}

		protected internal override bool pr(RLN statement)
		{
			return true;
		}

		protected internal override bool pW(RLN statement)
		{
			return true;
		}

		protected internal override bool pX(RLN statement)
		{
			return true;
		}

		protected internal override bool pd(RLN statement)
		{
			return false;
		}

		protected internal override bool pE(Riv statement)
		{
			return false;
		}

		protected internal override bool pl(RzM statement)
		{
			return false;
		}

		/// <summary>
		/// Scores 1 for columns Wku.C accepts, -1 for non-filterable ones, 100 when IN is
		/// supported, and 1 when J, the flag that enables IN expansion in the probe, is set.
		/// </summary>
		protected internal override int Ml(xxY column)
		{
			if (Wku.C(k(), column))
			{
				return 1;
			}
			if (!sR.RY(column.KO("other:filterable"), false))
			{
				return -1;
			}
			if (column.KO("other:supportedoperators").Contains("IN"))
			{
				return 100;
			}
			if (J)
			{
				return 1;
			}
			return -1;
		}

		protected internal override bool Md(xxY column)
		{
			return false;
		}
	}
}
