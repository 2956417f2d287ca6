/*
 * Collects update statements into one command document s and sends it in qq. The first uE call
 * opens the document with update, the collection name and an updates array. Each call then adds an
 * element keyed by the running count n, holding the filter written by h, a $set of the column
 * values, and the multi and upsert flags. qq closes the document, sends it and returns an array
 * with one entry per added statement.
 */
using System;

namespace dgp220H
{
	/// <summary>Builds and runs a batched update command.</summary>
	internal sealed class lgX : lvc, rT
	{
		private static readonly lqO ResultFields = lqO.I("ok,n", "ok,n");

		public lgX(ba b, lmK c) : base(b, c)
		{
		}

		public void qu(XgT statement)
		{
			uE(statement, null);
		}

		public void uE(XgT statement, Xcv parameters)
		{
			if (s == null)
			{
				S = lqh.G(statement.II().bl(), d);
				s = new lrb(null);
				s.h();
				s.h("update", 2);
				s.h((object)statement.II().bl().Y());
				s.G();
				s.h("updates", 4);
				statement.II().gu(new lqu(N, d.O, statement.II().B()));
			}
			s.h(n.ToString(), 3);
			h(statement.II(), parameters);
			s.h("u", 3);
			s.h("$set", 3);
			using (Xqa<Xqj> columns = statement.II().bd().R())
			{
				while (columns.MoveNext())
				{
					Xqj column = columns.get_Current();
					int dataType = lga.Y(N, S, statement.II().bl().Y(), column.K(), column.n().n().S());
					XsT value = null;
					if (column.kN().kO())
					{
						value = column.kN().kE();
					}
					else if (parameters != null)
					{
						Xcr parameter = DT.h(parameters, ((Xsj)(object)column.kN()).D());
						if (parameter != null && parameter.C() != null)
						{
							value = new XsT((Xsw)2, parameter.C().ToString());
						}
					}
					if (value == null)
					{
						continue;
					}
					lga.L(column.K(), value, dataType, false, s);
				}
			}
			s.G();
			s.G();
			s.h("multi", 8);
			// The flags are written as the strings True or False.
			s.h((object)(d.s ? bool.TrueString : bool.FalseString));
			s.G();
			s.h("upsert", 8);
			s.h((object)(d.dkh ? bool.TrueString : bool.FalseString));
			s.G();
			s.G();
			n++;
		}

		public int[] qq()
		{
			try
			{
				// If m.L rejects the database by throwing jq, the error names the database S.
				m.L(S);
			}
			catch (jq)
			{
				throw lNg.X("executeQuery", "The database '{0}' doesn't exist.", new object[]
				{
					S
				});
			}
			// s only exists after at least one uE call, so qq needs one first.
			s.G();
			s.n();
			lhw request = new lhw(S, lND.E, d.dkd);
			request.L = -1;
			request.i = s;
			request.X = new byte[0];
			lhv handler = new lhm(d, ResultFields);
			lhj command = new lhj(m, request, handler);
			command.cH();
			command.ct();
			// The result arrays have one slot per statement added through uE.
			die = new int[n];
			dif = new Exception[n];
			lqr.I(die, dif, null);
			int[] counts = die;
			return counts;
		}
	}

}
