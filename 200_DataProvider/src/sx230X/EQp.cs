/*
 * Collapses the table list from EKI.X into a single right-nested join of the type given at
 * construction, keeping the WHERE. Unions recurse into both sides.
 */
using System;
using System.Collections.Generic;

namespace sx230X
{
	internal sealed class EQp : Epm
	{
		private EIE joinType;

		public EQp(Epm parent, IList<Exception> errors, EIE joinType)
			: base(parent, errors)
		{
			this.joinType = joinType;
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
			if (!EKI.X(select))
			{
				return;
			}
			EIZ<ERR> tables = select.X();
			Eva where = statement.lc();
			ERR joined = tables.o(tables.a() - 1);
			// Folds from the right: A, B and C give A joined to (B joined to C). With DEFAULT,
			// UNION or ALL, a joined part whose AE() is true is first wrapped in an unnamed ERR.
			for (int index = tables.a() - 1; index >= 1; index--)
			{
				ERR left = tables.o(index - 1);
				bool needsWrapping = joinType == EIE.DEFAULT || joinType == EIE.UNION || joinType == EIE.ALL;
				if (joined.AE() && needsWrapping)
				{
					joined = new ERR((string)null, joined);
				}
				joined = EQs.g(left, joined, joinType, false, false, null);
			}
			EIZ<ERR> result = new EIZ<ERR>();
			result.Add(joined);
			select.i(result);
			select.Sq(where);
		}
	}
}
