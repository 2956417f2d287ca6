/*
 * Turns a select whose table carries a join of type ALL into a UNION_ALL of two copies. In one
 * copy the ALL joins become DEFAULT and in the other UNION, and each copy keeps the select's other
 * clauses. The union becomes a derived table with a generated alias, and the outer select is cut
 * down to one column over it, with its other clauses cleared. Unions recurse into both sides.
 */
using System;
using System.Collections.Generic;

namespace sx230X
{
	internal sealed class EQF : Epm
	{
		/// <summary>
		/// Counts rewrites made by this instance so each derived table gets its own alias: the
		/// first is q0, the next q1.
		/// </summary>
		private int aliasCounter = 0;

		public EQF(Epm parent, IList<Exception> errors)
			: base(parent, errors)
		{
		}

		public override void wy(EII statement, KJ context)
		{
			if (!(statement is ERI))
			{
				ERF select = (ERF)statement;
				if (select.lF() == null)
				{
					return;
				}
				EmT visitor = new EmT(this, N, context);
				select.BZ(visitor);
				// Only the join hanging directly on the table (lF().L()) is tested; the chains are
				// then built from the whole TT() list.
				if (select.lF().AE() && select.lF().L().P() == EIE.ALL)
				{
					EIZ<Ega> joins = select.TT();
					ERR leftChain = BuildJoinChain(select.lF(), joins, EIE.DEFAULT);
					ERR rightChain = BuildJoinChain(select.lF(), joins, EIE.UNION);
					// Both copies read the select's clauses here, before the clearing below
					// replaces them.
					ERI union = new ERI(CopySelect(leftChain, select), statement.d());
					union.g(EpI.UNION_ALL);
					union.n(CopySelect(rightChain, select));
					ERI unionQuery = union;
					string text = "q";
					int num = aliasCounter;
					aliasCounter = num + 1;
					ERR derivedTable = new ERR((ERh)unionQuery, text + num);
					EpB item = new EpB(new ERR(derivedTable.E()));
					EIZ<EvW> columns = new EIZ<EvW>();
					columns.Add(item);
					select.SR(columns);
					select.Sw(derivedTable);
					select.v(null);
					select.k(new EIZ<EvT>(), false);
					select.Sq(null);
					select.SO(new EIZ<ERT>());
					((ERh)select).Y((EvT)null);
					((ERh)select).d((EvT)null);
				}
			}
			else
			{
				wy(((ERI)statement).t(), context);
				wy(((ERI)statement).a(), context);
			}
		}

		private ERR BuildJoinChain(ERR table, EIZ<Ega> joins, EIE joinType)
		{
			// The copy drops the join, so the chain is rebuilt; joins of type ALL take the chosen type.
			ERR chain = new ERR(table.d(), table.s(), table.E(), (Ega)null, table.o(), table.Q(), table.P(), table.Ax(), table.AA());
			EvE<Ega> joinEnumerator = joins.t();
			try
			{
				while (joinEnumerator.MoveNext())
				{
					Ega join = joinEnumerator.get_Current();
					chain = EQs.g(chain, join.a(), join.P() == EIE.ALL ? joinType : join.P(),
						join.h(), join.W(), join.Y());
				}
				return chain;
			}
			finally
			{
				if (joinEnumerator != null)
				{
					((IDisposable)joinEnumerator).Dispose();
				}
			}
		}

		private ERF CopySelect(ERR table, ERF source)
		{
			ERF copy = new ERF((IU)null);
			copy.SR(source.lK());
			copy.Sw(table);
			copy.v(source.i());
			copy.k(source.TI(), source.TD());
			copy.Sq(source.lc());
			copy.Y(((ERh)source).i());
			copy.d(source.C());
			copy.SO(source.TS());
			ERF result = copy;
			return result;
		}
	}
}
