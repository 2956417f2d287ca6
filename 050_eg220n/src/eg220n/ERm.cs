/*
 * Models a SELECT-style query with a column list, an extra condition, a WHERE condition, sort and
 * group lists, the FROM tables and the joins derived from the first table. The first table is also
 * held in the inherited epi field. The joins list is rebuilt by Emw.gk from that table whenever
 * the table list changes through a, vC or cloning. vl resolves a name to a table by searching the
 * first table's join chain, then the tables, then the joins, and prefers alias matches over name
 * matches.
 */
using System;
using System.Data.Common;

namespace eg220n
{
	internal class ERm : ERR
	{
		public ERm(cIP context) : base(context)
		{
		}

		public ERm(cIP context, int value) : base(context)
		{
			epk = value;
		}

		/// <summary>
		/// Takes the table list as given and uses its first element as the first table, so
		/// tableList must not be null.
		/// </summary>
		public ERm(EIT<EIJ> columnList, EIq extraCondition, EIq whereCondition, EIT<ERw> sortList, EIT<EID> groupList, bool groupOption, EIT<ERZ> tableList, EIT<EqJ> parameters, bool selectOption, EID firstValue, EID secondValue, bool option, cIP context) : base(context)
		{
			columns = columnList;
			extraClause = extraCondition;
			whereClause = whereCondition;
			sortItems = sortList;
			groupItems = groupList;
			groupFlag = groupOption;
			tables = tableList;
			epj = parameters;
			epi = tableList.w(0);
			selectFlag = selectOption;
			eqn = firstValue;
			J = secondValue;
			eqp = option;
			// Fills joins from the first table's join chain, which is why epi must already be set.
			Emw.gk(joins, epi);
		}

		public ERm(EIT<EIJ> columnList, EIq extraCondition, EIq whereCondition, EIT<ERw> sortList, EIT<EID> groupList, bool groupOption, ERZ table, EIT<EqJ> parameters, bool selectOption, EID firstValue, EID secondValue, bool option, cIP context) : base(context)
		{
			columns = columnList;
			extraClause = extraCondition;
			whereClause = whereCondition;
			sortItems = sortList;
			groupItems = groupList;
			groupFlag = groupOption;
			epi = table;
			tables.Add(table);
			epj = parameters;
			selectFlag = selectOption;
			eqn = firstValue;
			J = secondValue;
			eqp = option;
			Emw.gk(joins, epi);
		}

		/// <summary>
		/// Visits in this order: this query, each column, the table list or epl, the extra clause,
		/// and the WHERE clause.
		/// </summary>
		public override void vn(Enw visitor)
		{
			visitor.vu((EnZ)this);
			EIS<EIJ> columnEnumerator = Xz().Q();
			try
			{
				while (columnEnumerator.MoveNext())
				{
					EIJ column = columnEnumerator.Current;
					column.vn(visitor);
				}
			}
			finally
			{
				if (columnEnumerator != null)
				{
					((IDisposable)columnEnumerator).Dispose();
				}
			}
			// The table list is visited only when epl is null or empty, so epl entries take its
			// place when present.
			if (epl == null || epl.M() == 0)
			{
				EIS<ERZ> tableEnumerator = tables.Q();
				try
				{
					while (tableEnumerator.MoveNext())
					{
						ERZ table = tableEnumerator.Current;
						table.vn(visitor);
					}
				}
				finally
				{
					if (tableEnumerator != null)
					{
						((IDisposable)tableEnumerator).Dispose();
					}
				}
			}
			if (epl != null)
			{
				EIS<ERZ> tableEnumerator = epl.Q();
				try
				{
					while (tableEnumerator.MoveNext())
					{
						ERZ table = tableEnumerator.Current;
						table.vn(visitor);
					}
				}
				finally
				{
					if (tableEnumerator != null)
					{
						((IDisposable)tableEnumerator).Dispose();
					}
				}
			}
			if (extraClause != null)
			{
				extraClause.vn(visitor);
			}
			if (whereClause != null)
			{
				whereClause.vn(visitor);
			}
		}

		/// <summary>
		/// Never returns null. With no columns set, a new empty list is returned and not stored.
		/// </summary>
		public override EIT<EIJ> Xz()
		{
			EIT<EIJ> result;
			if (columns == null)
			{
				result = new EIT<EIJ>();
			}
			else
			{
				result = columns;
			}
			return result;
		}

		public override EIq Pk()
		{
			EIq result = whereClause;
			return result;
		}

		public override void vq(EIq condition)
		{
			whereClause = condition;
		}

		public override bool PX()
		{
			bool result = selectFlag;
			return result;
		}

		public override void vm(bool value)
		{
			selectFlag = value;
		}

		/// <summary>
		/// Falls back to epi when the table list is null or empty.
		/// </summary>
		public override ERZ XG()
		{
			ERZ result;
			if (tables != null && tables.M() > 0)
			{
				result = tables.w(0);
			}
			else
			{
				result = epi;
			}
			return result;
		}

		public override EIT<EID> Ph()
		{
			EIT<EID> result = groupItems;
			return result;
		}

		public override bool Pb()
		{
			bool result = groupFlag;
			return result;
		}

		public override void vF(EIT<ERw> items)
		{
			sortItems = items;
		}

		public override EIT<ERw> Pv()
		{
			EIT<ERw> result = sortItems;
			return result;
		}

		public override ERZ vl(string tableName)
		{
			ERZ found = base.vl(tableName);
			// The base lookup's result is returned directly only when cwn.sH(tableName) holds;
			// otherwise the local search below runs.
			bool flag = cwn.sH(tableName) && found != null;
			ERZ result;
			if (flag)
			{
				result = found;
			}
			else
			{
				// Slot 0 holds an alias match and slot 1 a name match. An alias match ends the
				// search and wins over any name match found earlier.
				ERZ[] matches = new ERZ[2];
				// The first table's join chain is searched first. Then each listed table is
				// searched until an alias match, and last each join's R() table.
				this.MatchTables(this.XG(), tableName, matches);
				bool flag2 = matches[0] == null && p() != null;
				if (flag2)
				{
					EIS<ERZ> tableEnumerator = p().Q();
					try
					{
						while (tableEnumerator.MoveNext())
						{
							ERZ table = tableEnumerator.Current;
							this.MatchTables(table, tableName, matches);
							bool flag3 = matches[0] != null;
							if (flag3)
							{
								break;
							}
						}
					}
					finally
					{
						if (tableEnumerator != null)
						{
							((IDisposable)tableEnumerator).Dispose();
						}
					}
				}
				bool flag4 = matches[0] == null && PP() != null;
				if (flag4)
				{
					EIS<Eoo> joinEnumerator = PP().Q();
					try
					{
						while (joinEnumerator.MoveNext())
						{
							Eoo join = joinEnumerator.Current;
							this.MatchTables(join.R(), tableName, matches);
							bool flag5 = matches[0] != null;
							if (flag5)
							{
								break;
							}
						}
					}
					finally
					{
						if (joinEnumerator != null)
						{
							((IDisposable)joinEnumerator).Dispose();
						}
					}
				}
				bool flag6 = matches[0] != null;
				if (flag6)
				{
					result = matches[0];
				}
				else
				{
					result = matches[1];
				}
			}
			return result;
		}

		/// <summary>
		/// Walks the given table and each table reached through its join's R(). For each one it
		/// checks the alias, then the name, then the nested join's alias and name; a nested join is
		/// not searched any deeper. A direct name match fills slot 1 only if it is empty, whereas a
		/// nested-join name match overwrites it.
		/// </summary>
		private void MatchTables(ERZ table, string tableName, ERZ[] matches)
		{
			while (table != null)
			{
				bool flag = cwn.@is(tableName, table.i());
				if (flag)
				{
					matches[0] = table;
					break;
				}
				bool flag2 = matches[1] == null && cwn.@is(tableName, table.x());
				if (flag2)
				{
					matches[1] = table;
				}
				bool flag3 = table.j() != null;
				if (flag3)
				{
					ERZ nested = table.j();
					bool flag4 = cwn.@is(tableName, nested.i());
					if (flag4)
					{
						matches[0] = table.j();
						break;
					}
					bool flag5 = cwn.@is(tableName, nested.x());
					if (flag5)
					{
						matches[1] = table.j();
					}
				}
				bool flag6 = table.VG();
				if (flag6)
				{
					table = table.L().R();
				}
				else
				{
					table = null;
				}
			}
		}

		public override EIT<Eoo> PP()
		{
			EIT<Eoo> result = joins;
			return result;
		}

		public override bool Pn()
		{
			bool result = Emw.Y(this);
			return result;
		}

		public void M(ERZ table)
		{
			tables.Add(table);
		}

		/// <summary>
		/// With no WHERE clause yet the condition becomes the clause; otherwise both are combined
		/// into an EIl with Eou.erj.
		/// </summary>
		public override void vo(EIq condition)
		{
			bool flag = whereClause == null;
			if (flag)
			{
				whereClause = condition;
			}
			else
			{
				whereClause = new EIl(whereClause, Eou.erj, condition);
			}
		}

		public EIT<ERZ> p()
		{
			EIT<ERZ> result = tables;
			return result;
		}

		/// <summary>
		/// Replaces the table list and resets epi, eph and joins from its first entry, or clears
		/// them for an empty list. Joins are derived, so they are cleared before Emw.gk refills
		/// them.
		/// </summary>
		public void a(EIT<ERZ> tableList)
		{
			tables = tableList;
			bool flag = tables.M() > 0;
			if (flag)
			{
				epi = tables.w(0);
				eph = ((epi != null) ? epi.x() : null);
			}
			else
			{
				epi = null;
				eph = null;
			}
			joins.Clear();
			Emw.gk(joins, epi);
		}

		/// <summary>
		/// Appends the table to an empty list, or otherwise passes it to tables.K at index 0. Then
		/// epi, eph and joins are recomputed from it.
		/// </summary>
		public override void vC(ERZ table)
		{
			bool flag = tables.M() == 0;
			if (flag)
			{
				tables.Add(table);
			}
			else
			{
				tables.K(0, table);
			}
			epi = table;
			eph = ((table != null) ? table.x() : null);
			joins.Clear();
			Emw.gk(joins, epi);
		}

		public EIq i()
		{
			EIq result = extraClause;
			return result;
		}

		public override void vy(EIT<EIJ> columnList)
		{
			columns = columnList;
		}

		public void f(EIq condition)
		{
			extraClause = condition;
		}

		public void c(EIT<EID> groupList, bool groupOption)
		{
			groupFlag = groupOption;
			groupItems = groupList;
		}

		public override object XS()
		{
			// Builds a shell with a null context, which vI then fills from this instance.
			ERm erm = new ERm(null);
			erm.vI(this);
			return erm;
		}

		protected override void vI(EnZ eval)
		{
			base.vI(eval);
			ERm erm = (ERm)eval;
			columns = ((erm.columns == null) ? null : ((EIT<EIJ>)erm.columns.XS()));
			extraClause = ((erm.extraClause == null) ? null : ((EIq)erm.extraClause.XS()));
			whereClause = ((erm.whereClause == null) ? null : ((EIq)erm.whereClause.XS()));
			sortItems = ((erm.sortItems == null) ? null : ((EIT<ERw>)erm.sortItems.XS()));
			groupItems = ((erm.groupItems == null) ? null : ((EIT<EID>)erm.groupItems.XS()));
			tables = ((erm.tables == null) ? null : ((EIT<ERZ>)erm.tables.XS()));
			// Joins are not copied but rebuilt from the cloned first table; they stay null if the
			// source's joins were null.
			joins = ((erm.joins == null) ? null : new EIT<Eoo>());
			bool flag = tables != null && tables.M() > 0;
			if (flag)
			{
				Emw.gk(joins, tables.w(0));
			}
			selectFlag = erm.selectFlag;
			groupFlag = erm.groupFlag;
		}

		private EIT<EIJ> columns;

		private EIq whereClause;

		private EIT<ERw> sortItems = new EIT<ERw>();

		private EIT<EID> groupItems = new EIT<EID>();

		private EIT<ERZ> tables = new EIT<ERZ>();

		/// <summary>
		/// Derived from the first table's join chain and rebuilt whenever that table changes.
		/// </summary>
		private EIT<Eoo> joins = new EIT<Eoo>();

		private EIq extraClause;

		private bool selectFlag = false;

		private bool groupFlag = false;
	}
}
