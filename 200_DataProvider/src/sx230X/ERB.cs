/*
 * Checks that each qualified column reference in a statement names a table in scope, walking the
 * statement as an EIx visitor. SA(ERR) builds the scope of a FROM item and its join chain step by
 * step, so each ON condition sees the tables to its left plus the table being joined. Columns
 * elsewhere are checked against outerTables through r. A subquery found as a column gets a new ERB
 * whose table list is a copy of outerTables plus the subquery's own tables. Any failure inside a
 * visit is rethrown as lU tagged "SqlQueryChecker".
 */
using System;

namespace sx230X
{
	internal sealed class ERB : EIx
	{
		/// <summary>
		/// Tables visible to column checks; never changed here, because subqueries clone it before
		/// adding their own.
		/// </summary>
		private readonly EIZ<ERR> outerTables;

		public ERB(EIZ<ERR> tables)
		{
			this.outerTables = tables;
		}

		public void SA(ERR table)
		{
			// Grows as joins are walked, so later ON conditions can refer to every table joined so
			// far.
			EIZ<ERR> scopeTables = new EIZ<ERR>();
			Epo collector = new Epo(scopeTables, new Epc());
			ERa.m(table);
			try
			{
				table.BZ(collector);
			}
			catch (Exception ex)
			{
				throw new lU("SqlQueryChecker", Ba.ji(ex));
			}
			// Walks the chain one join at a time; table moves to the joined table at the end of
			// each pass.
			while (table.AE())
			{
				Ega join = table.L();
				EIZ<ERR> joinTables = new EIZ<ERR>();
				Epo joinCollector = new Epo(joinTables, new Epc());
				try
				{
					join.a().BZ(joinCollector);
				}
				catch (Exception ex)
				{
					throw new lU("SqlQueryChecker", Ba.ji(ex));
				}
				if (join.Y() != null)
				{
					// The left list is the accumulated scope and the right list only the newly
					// joined table's tables; r searches them in that order.
					ERa relationChecker = new ERa(scopeTables, joinTables);
					try
					{
						join.Y().BZ(relationChecker);
					}
					catch (Exception ex)
					{
						throw new lU("SqlQueryChecker", Ba.ji(ex));
					}
				}
				table = join.a();
				ERa.m(table);
				// Added only after the ON check, so a condition cannot refer to a table that is
				// joined later in the chain.
				scopeTables.E(joinTables);
			}
		}

		public void SA(EII statement)
		{
		}

		public void SA(EvW column)
		{
			if (column is ERv)
			{
				// Cloned so the subquery's tables are added to a copy, leaving the outer scope
				// unchanged for sibling columns.
				EIZ<ERR> tables = (EIZ<ERR>)this.outerTables.lG();
				Epo collector = new Epo(tables, new EpW());
				ERh subquery = ((ERg)column.Ty()).E();
				try
				{
					subquery.BZ(collector);
					// Runs only after the collector has filled tables, so the nested checker sees
					// outer plus subquery tables.
					subquery.BZ(new ERB(tables));
				}
				catch (Exception ex)
				{
					throw new lU("SqlQueryChecker", Ba.ji(ex));
				}
			}
			else
			{
				if (column is EgE)
				{
					EIZ<EvT> arguments = ((EgE)column).Y();
					// Each argument goes through VisitExpression, so only column and comparison
					// arguments are checked.
					using (EvE<EvT> enumerator = arguments.t())
					{
						while (enumerator.MoveNext())
						{
							EvT current = enumerator.get_Current();
							this.VisitExpression(current);
						}
						return;
					}
				}
				if (column is ERx)
				{
					ERE caseExpression = (ERE)column.Ty();
					if (caseExpression.k() != null)
					{
						this.VisitExpression(caseExpression.k());
					}
					if (caseExpression.n() != null)
					{
						this.VisitExpression(caseExpression.n());
					}
				}
				else
				{
					// Plain columns are checked only against outerTables; no second table list
					// applies here.
					ERB.r(column, this.outerTables, null);
				}
			}
		}

		public void SA(Eva condition)
		{
			// Only comparisons are inspected, and only the sides that are columns; other condition
			// kinds pass unchecked.
			if (condition is Evo)
			{
				Evo comparison = (Evo)condition;
				if (comparison.n() is EvW)
				{
					this.SA((EvW)comparison.n());
				}
				if (comparison.m() is EvW)
				{
					this.SA((EvW)comparison.m());
				}
			}
		}

		public void SA(EvB item)
		{
		}

		public static void r(EvW column, EIZ<ERR> tables, EIZ<ERR> otherTables)
		{
			// Columns without a qualifier are not checked at all.
			if (column.Tq() == null)
			{
				return;
			}
			string alias = column.Tq().E();
			ERR table = null;
			if (tables != null)
			{
				table = ERB.FindTable(alias, tables);
			}
			if (table == null && otherTables != null)
			{
				table = ERB.FindTable(alias, otherTables);
			}
			ERR qualifier = column.Tq();
			string text = qualifier.E();
			if (table == null)
			{
				throw EKU.a("SqlQueryChecker", "No table found with the alias '{0}'.", new object[]
				{
					text
				});
			}
			// If the matched table has Ao() set and its E() matches the qualifier under Ba.nB, the
			// qualifier must hold nothing else, which is tested through Ba.ik on m() and r(). If
			// Ao() is set but E() differs, the match came through s(), and it is rejected because
			// an alias is given for the table.
			if (table.Ao() && Ba.nB(table.E(), text))
			{
				if (!Ba.ik(qualifier.m()) || !Ba.ik(qualifier.r()))
				{
					throw EKU.a("SqlQueryChecker", "The {0} qualifier is invalid because it has extra identifiers before the table alias identifier.", new object[]
					{
						column.o()
					});
				}
			}
			else if (table.Ao())
			{
				throw EKU.a("SqlQueryChecker", "The {0} qualifier is invalid because an alias is specified for the {1} table.", new object[]
				{
					column.o(),
					table.v()
				});
			}
		}

		/// <summary>
		/// Searches in three passes: the last table without Ao() whose s() matches, else the last
		/// table with Ao() whose E() matches, else the first table where either matches. For
		/// example, with A (no Ao, s()="t") and B (Ao, E()="t"), alias "t" returns A.
		/// </summary>
		private static ERR FindTable(string alias, EIZ<ERR> tables)
		{
			ERR byName = null;
			using (EvE<ERR> enumerator = tables.t())
			{
				while (enumerator.MoveNext())
				{
					ERR current = enumerator.get_Current();
					if (!current.Ao() && Ba.ne(alias, current.s()))
					{
						byName = current;
					}
				}
			}
			ERR byAlias = null;
			using (EvE<ERR> enumerator = tables.t())
			{
				while (enumerator.MoveNext())
				{
					ERR current = enumerator.get_Current();
					if (current.Ao() && Ba.ne(alias, current.E()))
					{
						byAlias = current;
					}
				}
			}
			if (byName != null)
			{
				return byName;
			}
			if (byAlias != null)
			{
				return byAlias;
			}
			using (EvE<ERR> enumerator = tables.t())
			{
				while (enumerator.MoveNext())
				{
					ERR current = enumerator.get_Current();
					if (Ba.ne(alias, current.s()) || Ba.ne(alias, current.E()))
					{
						return current;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Expression kinds other than columns and comparisons are ignored.
		/// </summary>
		private void VisitExpression(EvT expression)
		{
			if (expression is EvW)
			{
				this.SA((EvW)expression);
				return;
			}
			if (expression is Evo)
			{
				this.SA((Eva)expression);
			}
		}
	}
}
