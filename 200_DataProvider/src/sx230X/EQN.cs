/*
 * Gives a plain select that has no table the table #DUMMY, after the EmT visitor has run over it.
 * Unions recurse into both sides, and statements that are not ERh are left alone.
 */
using System;
using System.Collections.Generic;

namespace sx230X
{
	internal sealed class EQN : Epm
	{
		private static readonly string DummyTableName = "#DUMMY";

		public EQN(Epm parent, IList<Exception> errors)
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
			EmT visitor = new EmT(this, N, context);
			statement.BZ(visitor);
			ERF select = (ERF)statement;
			if (select.lF() == null)
			{
				select.Sw(new ERR(DummyTableName));
			}
		}
	}
}
