/*
 * Holds a query statement's parts: select columns, WHERE and HAVING conditions, GROUP BY and ORDER
 * BY lists, the FROM tables, and a join list derived from the first table. bzw mirrors the first
 * table, and joins is rebuilt by EmB.KR whenever that table changes, so setters that replace
 * tables must keep all three in step. BZ feeds every part to a visitor in a fixed order. SN
 * resolves a name to a table by searching the first table's join chain, then the table list, then
 * joins. lG gives a deep copy through Sy.
 */
namespace sx230X
{
	internal class ERF : ERh
	{
		private EIZ<EvW> columns;

		private Eva having;

		private Eva where;

		private EIZ<ERT> orderBy = new EIZ<ERT>();

		private EIZ<EvT> groupBy = new EIZ<EvT>();

		/// <summary>
		/// Element 0 is the main table; lF, i, Sw and Sy all treat position 0 specially.
		/// </summary>
		private EIZ<ERR> tables = new EIZ<ERR>();

		/// <summary>
		/// Derived from bzw by EmB.KR; Sy rebuilds it rather than copying it from the source.
		/// </summary>
		private EIZ<Ega> joins = new EIZ<Ega>();

		private bool distinct = false;

		private bool groupByOption = false;

		public ERF(IU context) : base(context)
		{
		}

		public ERF(IU context, int value) : base(context)
		{
			this.bzy = value;
		}

		public ERF(EIZ<EvW> columns, Eva having, Eva where, EIZ<ERT> orderBy, EIZ<EvT> groupBy, bool groupByOption, EIZ<ERR> tables, EIZ<Epl> parameters, bool distinct, EvT first, EvT second, bool flag, IU context) : base(context)
		{
			this.columns = columns;
			this.having = having;
			this.where = where;
			this.orderBy = orderBy;
			this.groupBy = groupBy;
			this.groupByOption = groupByOption;
			this.tables = tables;
			this.bzx = parameters;
			// Reads element 0 without a size check, so the tables list passed here must be
			// non-empty.
			this.bzw = tables.o(0);
			this.distinct = distinct;
			this.cbu = first;
			this.r = second;
			this.cbv = flag;
			EmB.KR(this.joins, this.bzw);
		}

		public ERF(EIZ<EvW> columns, Eva having, Eva where, EIZ<ERT> orderBy, EIZ<EvT> groupBy, bool groupByOption, ERR table, EIZ<Epl> parameters, bool distinct, EvT first, EvT second, bool flag, IU context) : base(context)
		{
			this.columns = columns;
			this.having = having;
			this.where = where;
			this.orderBy = orderBy;
			this.groupBy = groupBy;
			this.groupByOption = groupByOption;
			this.bzw = table;
			this.tables.Add(table);
			this.bzx = parameters;
			this.distinct = distinct;
			this.cbu = first;
			this.r = second;
			this.cbv = flag;
			EmB.KR(this.joins, this.bzw);
		}

		public override void BZ(EIx visitor)
		{
			// The visitor sees the statement first, then columns, tables, bzz items, WHERE, GROUP
			// BY, HAVING and ORDER BY.
			visitor.SA((EII)this);
			using (EvE<EvW> enumerator = this.lK().t())
			{
				while (enumerator.MoveNext())
				{
					EvW current = enumerator.get_Current();
					current.BZ(visitor);
				}
			}
			using (EvE<ERR> enumerator2 = this.tables.t())
			{
				while (enumerator2.MoveNext())
				{
					ERR current2 = enumerator2.get_Current();
					current2.BZ(visitor);
				}
			}
			if (this.bzz != null)
			{
				using (EvE<EvB> enumerator3 = this.bzz.t())
				{
					while (enumerator3.MoveNext())
					{
						EvB current3 = enumerator3.get_Current();
						current3.BZ(visitor);
					}
				}
			}
			if (this.where != null)
			{
				this.where.BZ(visitor);
			}
			if (this.groupBy != null)
			{
				using (EvE<EvT> enumerator4 = this.groupBy.t())
				{
					while (enumerator4.MoveNext())
					{
						EvT current4 = enumerator4.get_Current();
						// GROUP BY and ORDER BY entries that are not columns are skipped, so those
						// expressions reach no visitor.
						if (current4 is EvW)
						{
							((EvW)current4).BZ(visitor);
						}
					}
				}
			}
			if (this.having != null)
			{
				this.having.BZ(visitor);
			}
			if (this.orderBy != null)
			{
				using (EvE<ERT> enumerator5 = this.orderBy.t())
				{
					while (enumerator5.MoveNext())
					{
						ERT current5 = enumerator5.get_Current();
						if (current5.X() is EvW)
						{
							((EvW)current5.X()).BZ(visitor);
						}
					}
				}
			}
		}

		public override EIZ<EvW> lK()
		{
			EIZ<EvW> result;
			// Returns a new empty list when columns is unset, so callers can enumerate without a
			// null check; adding to that list does not set columns.
			if (this.columns == null)
			{
				result = new EIZ<EvW>();
			}
			else
			{
				result = this.columns;
			}
			return result;
		}

		public override Eva lc()
		{
			return this.where;
		}

		public override void Sq(Eva condition)
		{
			this.where = condition;
		}

		public override bool Tl()
		{
			return this.distinct;
		}

		public override void SB(bool value)
		{
			this.distinct = value;
		}

		public override ERR lF()
		{
			ERR result;
			// Falls back to bzw when tables is null or empty.
			if (this.tables != null && this.tables.a() > 0)
			{
				result = this.tables.o(0);
			}
			else
			{
				result = this.bzw;
			}
			return result;
		}

		public override EIZ<EvT> TI()
		{
			return this.groupBy;
		}

		public override bool TD()
		{
			return this.groupByOption;
		}

		public override void SO(EIZ<ERT> value)
		{
			this.orderBy = value;
		}

		public override EIZ<ERT> TS()
		{
			return this.orderBy;
		}

		public override ERR SN(string name)
		{
			// The base result is accepted only when Ba.ik(name) holds; otherwise the local search
			// below decides.
			ERR eRR = base.SN(name);
			if (Ba.ik(name) && eRR != null)
			{
				return eRR;
			}
			// Slot 0 takes a table whose E() matches the name and ends the search; slot 1 keeps an
			// s() match as a fallback. For example, for name "x" with T1 (s()="x") followed by T2
			// (E()="x") on a chain, T1 fills slot 1, then T2 fills slot 0 and is returned.
			ERR[] matches = new ERR[2];
			this.MatchTable(this.lF(), name, matches);
			if (matches[0] == null && this.X() != null)
			{
				using (EvE<ERR> enumerator = this.X().t())
				{
					while (enumerator.MoveNext())
					{
						ERR current = enumerator.get_Current();
						this.MatchTable(current, name, matches);
						if (matches[0] != null)
						{
							break;
						}
					}
				}
			}
			if (matches[0] == null && this.TT() != null)
			{
				using (EvE<Ega> enumerator2 = this.TT().t())
				{
					while (enumerator2.MoveNext())
					{
						Ega current2 = enumerator2.get_Current();
						this.MatchTable(current2.a(), name, matches);
						if (matches[0] != null)
						{
							break;
						}
					}
				}
			}
			if (matches[0] != null)
			{
				return matches[0];
			}
			return matches[1];
		}

		private void MatchTable(ERR table, string name, ERR[] matches)
		{
			// Follows the join chain through L().a() while AE() holds, also testing each table's
			// o() inner table.
			while (table != null)
			{
				if (Ba.nB(name, table.E()))
				{
					matches[0] = table;
					break;
				}
				if (matches[1] == null && Ba.nB(name, table.s()))
				{
					matches[1] = table;
				}
				if (table.o() != null)
				{
					ERR innerTable = table.o();
					if (Ba.nB(name, innerTable.E()))
					{
						matches[0] = table.o();
						break;
					}
					if (Ba.nB(name, innerTable.s()))
					{
						matches[1] = table.o();
					}
				}
				table = ((!table.AE()) ? null : table.L().a());
			}
		}

		public override EIZ<Ega> TT()
		{
			return this.joins;
		}

		public override bool lH()
		{
			return EmB.Y(this);
		}

		public void d(ERR table)
		{
			this.tables.Add(table);
		}

		public override void Se(Eva condition)
		{
			if (this.where == null)
			{
				this.where = condition;
				return;
			}
			// Each further condition is ANDed onto the existing WHERE, so repeated calls build a
			// left-nested chain: c1, then (c1 And c2), then ((c1 And c2) And c3).
			this.where = new Evh(this.where, EgJ.And, condition);
		}

		public EIZ<ERR> X()
		{
			return this.tables;
		}

		/// <summary>
		/// Replacing the list resets bzw and bzv from element 0, or to null when the list is empty,
		/// and rebuilds joins, keeping the derived state in step.
		/// </summary>
		public void i(EIZ<ERR> value)
		{
			this.tables = value;
			if (this.tables.a() > 0)
			{
				this.bzw = this.tables.o(0);
				this.bzv = ((this.bzw == null) ? null : this.bzw.s());
			}
			else
			{
				this.bzw = null;
				this.bzv = null;
			}
			this.joins.Clear();
			EmB.KR(this.joins, this.bzw);
		}

		public override void Sw(ERR table)
		{
			if (this.tables.a() == 0)
			{
				this.tables.Add(table);
			}
			else
			{
				// Replaces element 0 in place and leaves the other tables untouched.
				this.tables.u(0, table);
			}
			this.bzw = table;
			this.bzv = ((table == null) ? null : table.s());
			this.joins.Clear();
			EmB.KR(this.joins, this.bzw);
		}

		public Eva i()
		{
			return this.having;
		}

		public override void SR(EIZ<EvW> value)
		{
			this.columns = value;
		}

		public void v(Eva condition)
		{
			this.having = condition;
		}

		public void Y(EIZ<EvB> value)
		{
			this.bzz = value;
		}

		public void k(EIZ<EvT> value, bool option)
		{
			this.groupByOption = option;
			this.groupBy = value;
		}

		public override object lG()
		{
			ERF copy = new ERF(null);
			copy.Sy(this);
			return copy;
		}

		protected override void Sy(EII other)
		{
			base.Sy(other);
			ERF source = (ERF)other;
			// Each part is copied through lG, so the copy's lists and conditions are separate
			// objects from the source's.
			this.columns = ((source.columns == null) ? null : ((EIZ<EvW>)source.columns.lG()));
			this.having = ((source.having == null) ? null : ((Eva)source.having.lG()));
			this.where = ((source.where == null) ? null : ((Eva)source.where.lG()));
			this.orderBy = ((source.orderBy == null) ? null : ((EIZ<ERT>)source.orderBy.lG()));
			this.groupBy = ((source.groupBy == null) ? null : ((EIZ<EvT>)source.groupBy.lG()));
			this.tables = ((source.tables == null) ? null : ((EIZ<ERR>)source.tables.lG()));
			// joins is rebuilt from the copy's first table rather than copied, so it points at the
			// copy's own tables.
			this.joins = ((source.joins == null) ? null : new EIZ<Ega>());
			if (this.tables != null && this.tables.a() > 0)
			{
				EmB.KR(this.joins, this.tables.o(0));
			}
			this.distinct = source.distinct;
			this.groupByOption = source.groupByOption;
		}
	}
}
