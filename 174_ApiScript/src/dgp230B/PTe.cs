/*
 * Checks that column references in a Pcc select statement resolve against its FROM sources, and
 * raises "Unknown column" when one does not. TH(PHR) first rebuilds the tables list by running
 * each FROM table through two PNL visitors built on the resolvers below. It then checks the select
 * list, AQ(), group items, f() and order items, in that order. Checking descends through
 * functions, PTH, PTL and Pcb nodes down to PLX references, which are matched against the
 * candidate tables' own select lists.
 */
using System;
using dgq230Bj;
using dp8B;
using dwb1k;

namespace dgp230B
{
	internal sealed class PTe : PHI
	{
		private readonly PNL tableSymbol;
		private readonly PNL derivedTableSymbol;
		/// <summary>
		/// Passed to both PNL visitors and read by CheckColumnReference. It is cleared at the start
		/// of each statement check.
		/// </summary>
		private readonly PTk<PcF> tables = new PTk<PcF>();

		public PTe()
		{
			this.tableSymbol = new PNL(this.tables, new PTe.TableResolver());
			this.derivedTableSymbol = new PNL(this.tables, new PTe.DerivedTableResolver());
			return;
		}

		public void TH(PcF table)
		{
			return;
		}

		public void TH(PHR statement)
		{
			Pcc select = default(Pcc);
			PTk<PcF> fromTables = default(PTk<PcF>);
			if (statement is Pcc)
			{
				select = (Pcc)statement;
				fromTables = select.b();
				// Clearing first keeps sources from an earlier statement from satisfying this
				// statement's columns.
				this.tables.Clear();
				PTb<PcF> tableEnumerator = fromTables.o();
				try
				{
					while (tableEnumerator.MoveNext())
					{
						PcF table = tableEnumerator.Current;
						try
						{
							table.TN(this.tableSymbol);
							table.TN(this.derivedTableSymbol);
						}
						catch (Exception ex)
						{
							// A failure on any FROM table is rethrown as yR tagged
							// "SqlColumnSourceChecker", so the check stops before any column is
							// examined.
							throw new yR("SqlColumnSourceChecker", Ga.Ld(ex));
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
				// Columns are checked only after every FROM table has been processed, because
				// CheckColumnReference searches the whole tables list.
				PTb<PTG> columnEnumerator = select.Al().o();
				try
				{
					while (columnEnumerator.MoveNext())
					{
						PTG column = columnEnumerator.Current;
						this.CheckColumn(column, PMQ.Select, select.Al());
					}
				}
				finally
				{
					if (columnEnumerator != null)
					{
						((IDisposable)columnEnumerator).Dispose();
					}
				}
				if (select.AQ() != null)
				{
					this.CheckExpression(select.AQ(), PMQ.Filter, select.Al());
				}
				if (select.sI() != null)
				{
					PTb<PTX> groupEnumerator = select.sI().o();
					try
					{
						while (groupEnumerator.MoveNext())
						{
							PTX groupItem = groupEnumerator.Current;
							if (groupItem is PTG)
							{
								this.CheckColumn((PTG)groupItem, PMQ.GroupBy, select.Al());
							}
						}
					}
					finally
					{
						if (groupEnumerator != null)
						{
							((IDisposable)groupEnumerator).Dispose();
						}
					}
				}
				if (select.f() != null)
				{
					this.CheckExpression(select.f(), PMQ.Filter, select.Al());
				}
				if (select.sA() != null)
				{
					PTb<PcX> orderEnumerator = select.sA().o();
					try
					{
						while (orderEnumerator.MoveNext())
						{
							PcX orderItem = orderEnumerator.Current;
							if (orderItem.y() is PTG)
							{
								this.CheckColumn((PTG)orderItem.y(), PMQ.OrderBy, select.Al());
							}
						}
					}
					finally
					{
						if (orderEnumerator != null)
						{
							((IDisposable)orderEnumerator).Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// PLb items have each argument checked, PNs items are accepted as they are, and other PTG
		/// kinds are not checked.
		/// </summary>
		private void CheckColumn(PTG column, PMQ position, PTk<PTG> selectColumns)
		{
			if (column is PLb)
			{
				PTb<PTX> argumentEnumerator = ((PLb)column).y().o();
				try
				{
					while (argumentEnumerator.MoveNext())
					{
						PTX argument = argumentEnumerator.Current;
						this.CheckExpression(argument, position, selectColumns);
					}
				}
				finally
				{
					if (argumentEnumerator != null)
					{
						((IDisposable)argumentEnumerator).Dispose();
					}
				}
			}
			else if (column is PNs)
			{
				return;
			}
			else if (column is PLX)
			{
				this.CheckColumnReference((PLX)column, position, selectColumns);
			}
			return;
		}

		/// <summary>
		/// Walks both operands of PTH and Pcb nodes, and G() and m() of PTL nodes, until it reaches
		/// PTG items. Any other expression type ends the walk without a check.
		/// </summary>
		private void CheckExpression(PTX expression, PMQ position, PTk<PTG> selectColumns)
		{
			if (expression is PTG)
			{
				this.CheckColumn((PTG)expression, position, selectColumns);
			}
			else if (expression is PTM)
			{
				if (expression is PTH)
				{
					this.CheckExpression(((PTH)expression).k(), position, selectColumns);
					this.CheckExpression(((PTH)expression).c(), position, selectColumns);
				}
				else if (expression is PTL)
				{
					this.CheckExpression(((PTL)expression).G(), position, selectColumns);
					this.CheckExpression(((PTL)expression).m(), position, selectColumns);
				}
			}
			else if (expression is Pcb)
			{
				Pcb operation = (Pcb)expression;
				this.CheckExpression(operation.b(), position, selectColumns);
				this.CheckExpression(operation.U(), position, selectColumns);
			}
			return;
		}

		private void CheckColumnReference(PLX column, PMQ position, PTk<PTG> selectColumns)
		{
			PTk<PcF> candidates = new PTk<PcF>();
			PTb<PcF> tableEnumerator = this.tables.o();
			try
			{
				while (tableEnumerator.MoveNext())
				{
					PcF table = tableEnumerator.Current;
					// If any collected table reports cs(), the column is accepted without
					// matching.
					if (table.cs())
					{
						return;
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
			// With a qualifier, the candidates are the tables whose o() Ga.uQ accepts against the
			// qualifier's o(). Without one, candidates is the tables list itself, not a copy.
			if (column.sw() != null)
			{
				PNy.b<PcF>(this.tables, candidates, new PTe.AliasMatcher<PcF>(column.sw().o()));
			}
			else
			{
				candidates = this.tables;
			}
			PTk<PTG> matches = new PTk<PTG>();
			tableEnumerator = candidates.o();
			try
			{
				while (tableEnumerator.MoveNext())
				{
					PcF candidate = tableEnumerator.Current;
					// A candidate with cD() accepts the column outright. A candidate with E()
					// accepts it when ColumnMatcher finds its name in X().Al(), and the first such
					// match ends the search.
					if (candidate.cD())
					{
						return;
					}
					if (candidate.E())
					{
						PNy.b<PTG>(candidate.X().Al(), matches, new PTe.ColumnMatcher<PTG>(column.U()));
						if (matches.m() > 0)
						{
							return;
						}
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
			// Unqualified ORDER BY references are also tried against the statement's own select
			// list. Example: for ORDER BY x with select item a AS x, if no source matches, the
			// item whose X() is x is offered to ColumnMatcher, and a match there accepts the
			// reference.
			if (position == PMQ.OrderBy && column.sw() == null)
			{
				PNy.b<PTG>(selectColumns, matches, new PTe.ColumnMatcher<PTG>(column.U()));
				if (matches.m() > 0)
				{
					return;
				}
			}
			// Reaching this point means no source and no select item matched. The message quotes
			// the column's X() and passes a null error code.
			string message = "Unknown column '{0}'.";
			object[] arguments = new object[1];
			arguments[0] = column.X();
			throw PFa.q(null, message, arguments);
		}

		public void TH(PTG column)
		{
			return;
		}

		public void TH(PTM condition)
		{
			return;
		}

		public void TH(PTs definition)
		{
			return;
		}

		/// <summary>
		/// Builds a new PcF for a table. When the table has ck(), its parent chain is walked to the
		/// first parent with E(), and that parent's X() is paired with the table's o(). The walk
		/// stops at a parent that lacks ck(); with no hit, the table's own X() is used.
		/// </summary>
		private sealed class TableResolver : RI
		{
			public PcF ws(PcF table, PNc kind)
			{
				PcF result = null;
				if (table.ck())
				{
					PcF parent = table.i();
					while (parent != null)
					{
						if (parent.E())
						{
							result = new PcF(parent.X(), table.o());
							break;
						}
						if (!parent.ck())
						{
							break;
						}
						parent = parent.i();
					}
				}
				if (result == null)
				{
					result = new PcF(table.X(), table.o());
				}
				return result;
			}

			/// <summary>
			/// Join kinds always qualify. Table kinds qualify only when a parent with E() is
			/// reached before a parent that lacks ck() or has co().
			/// </summary>
			public bool wd(PcF table, PNc kind)
			{
				bool result = false;
				if (PNc.Join == kind)
				{
					result = true;
				}
				else if (PNc.Table == kind)
				{
					PcF parent = table.i();
					while (null != parent)
					{
						if (parent.E())
						{
							result = true;
							break;
						}
						if (!parent.ck() || parent.co())
						{
							break;
						}
						parent = parent.i();
					}
				}
				return result;
			}

			public bool wI(PcF table, PNc kind)
			{
				bool result;
				if (PNc.Table == kind)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
		}

		/// <summary>
		/// Builds a PcF from the table's D() and o() with the first two arguments null. Only
		/// Subquery, View and Function kinds qualify.
		/// </summary>
		private sealed class DerivedTableResolver : RI
		{
			public PcF ws(PcF table, PNc kind)
			{
				PcF result = new PcF(null, null, table.D(), table.o());
				return result;
			}

			public bool wd(PcF table, PNc kind)
			{
				bool result = PNc.Subquery == kind || PNc.View == kind || PNc.Function == kind;
				return result;
			}

			public bool wI(PcF table, PNc kind)
			{
				bool result;
				if (kind == PNc.Table)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
		}

		private sealed class AliasMatcher<T> : PvL<T> where T : PHv
		{
			private readonly string alias;

			public AliasMatcher(string alias)
			{
				this.alias = alias;
				return;
			}

			/// <summary>
			/// Returns 0 for a match and -1 otherwise, null included. A non-null item that is not a
			/// PcF throws InvalidCastException.
			/// </summary>
			public int MZ(T item)
			{
				int result;
				if (null == (object)item)
				{
					result = -1;
				}
				else if (Ga.uQ(this.alias, ((PcF)(object)item).o()))
				{
					result = 0;
				}
				else
				{
					result = -1;
				}
				return result;
			}
		}

		private sealed class ColumnMatcher<T> : PvL<T> where T : PTG
		{
			private readonly string name;

			public ColumnMatcher(string name)
			{
				this.name = name;
				return;
			}

			public int MZ(T item)
			{
				int result;
				if (null == (object)item)
				{
					result = -1;
				}
				else if (Ga.uQ(this.name, item.X()))
				{
					result = 0;
				}
				else if ((object)item is PNs)
				{
					result = 0;
				}
				else
				{
					result = -1;
				}
				return result;
			}
		}
	}
}
