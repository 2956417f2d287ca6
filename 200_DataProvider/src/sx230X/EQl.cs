/*
 * For selects whose columns EKI.t accepts, replaces a COUNT call whose first argument is a
 * DISTINCT call with one COUNT_DISTINCT call. The new call keeps the COUNT's m() and takes the
 * DISTINCT's arguments. Unions recurse into both sides.
 */
using System;
using System.Collections.Generic;

namespace sx230X
{
	internal sealed class EQl : Epm
	{
		public EQl(Epm parent, IList<Exception> errors)
			: base(parent, errors)
		{
		}

		public override void wy(EII statement, KJ context)
		{
			if (!(statement is ERh))
			{
				return;
			}
			if (statement is ERI)
			{
				wy(((ERI)statement).t(), context);
				wy(((ERI)statement).a(), context);
				return;
			}
			ERF select = (ERF)statement;
			EmT visitor = new EmT(this, N, context);
			select.BZ(visitor);
			if (!EKI.t(select.lK()))
			{
				return;
			}
			for (int i = 0; i < select.lK().a(); i++)
			{
				EvW column = select.lK().o(i);
				if (!(column is EgE))
				{
					continue;
				}
				if (!Ba.nB("COUNT", column.r()))
				{
					continue;
				}
				EgE countCall = (EgE)column;
				// Only the first argument is inspected: COUNT(DISTINCT(a, b)) becomes
				// COUNT_DISTINCT(a, b).
				EvT argument = countCall.Y().o(0);
				if (!(argument is EgE))
				{
					continue;
				}
				EgE distinctCall = (EgE)argument;
				if (Ba.nB("DISTINCT", distinctCall.r()))
				{
					EgE countDistinct = new EgE("COUNT_DISTINCT", countCall.m(), distinctCall.Y());
					select.lK().u(i, countDistinct);
				}
			}
		}
	}
}
