/*
 * After the EmT visitor runs, a select with a table, with a() true and exactly one EvI column,
 * gets W(false) and the shared string literal 1 set through Y. Unions recurse into both sides.
 */
using System;
using System.Collections.Generic;

namespace sx230X
{
	internal sealed class EQa : Epm
	{
		public EQa(Epm parent, IList<Exception> errors)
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
			if (select.lF() != null && select.a() && select.lK().a() == 1 && select.lK().o(0) is EvI)
			{
				select.W(false);
				select.Y((EvT)OneLiteral);
			}
		}

		private static readonly Epl OneLiteral = new Epl(new EpY(EpU.STRING, "1"));
	}
}
