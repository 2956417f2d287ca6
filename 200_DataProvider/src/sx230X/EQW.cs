/*
 * In each select, replaces every column that the EQY rewriter changes, turning chains of
 * EQUAL-operator ERE nodes into CONCAT calls. Unions recurse into both sides, and statements that
 * are not ERh are skipped.
 */
using System;
using System.Collections.Generic;

namespace sx230X
{
	internal sealed class EQW : Epm
	{
		private readonly EQY concatRewriter = new EQY();

		public EQW(Epm parent, IList<Exception> errors)
			: base(parent, errors)
		{
		}

		public override void wy(EII statement, KJ context)
		{
			if (statement is ERh)
			{
				if (statement is ERI)
				{
					wy(((ERI)statement).t(), context);
					wy(((ERI)statement).a(), context);
					return;
				}
				EIZ<EvW> columns = statement.lK();
				for (int i = 0; i < columns.a(); i++)
				{
					EvW column = statement.lK().o(i);
					EvW rewritten = (EvW)EQs.g(column, null, concatRewriter);
					if (column != rewritten)
					{
						columns.u(i, rewritten);
					}
				}
				statement.SR(columns);
			}
		}
	}
}
