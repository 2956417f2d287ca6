/*
 * Checks that each qualified column in a query points at a table in scope and uses that table's
 * alias correctly. Pcs walks a table's join chain and adds each joined table to the tables seen so
 * far, while PcM checks each join condition against the tables on both sides. A column holding a
 * subquery is checked by a new Pcs that sees the outer tables plus the subquery's own. Exceptions
 * raised during traversal are rethrown as yR tagged with the checker's name.
 */
namespace dgp230B {

	internal sealed class Pcs : PHI {
		private readonly PTk<PcF> outerTables;

		public Pcs(PTk<PcF> tables) {
			outerTables = tables;
		}

		/// <summary>
		/// The n-th join condition is checked against all earlier tables as the left side and only
		/// that join's tables as the right side. For A JOIN B ON .. JOIN C ON .., the second
		/// condition sees {A, B} and {C}.
		/// </summary>
		public void TH(PcF table) {
			var leftTables = new PTk<PcF>();
			var leftCollector = new PNL(leftTables, new PND());
			PcM.W(table);
			try {
				table.TN(leftCollector);
			} catch(global::System.Exception ex) {
				throw new yR ("SqlQueryChecker", Ga.Ld (ex));
			}

			while(table.co()) {
				var join = table.h();
				var rightTables = new PTk<PcF>();
				var rightCollector = new PNL(rightTables, new PND());
				try {
					join.R().TN(rightCollector);
				} catch(global::System.Exception ex) {
					throw new yR ("SqlQueryChecker", Ga.Ld (ex));
				}

				if(join.q() != null) {
					PcM relationChecker = new PcM(leftTables, rightTables);
					try {
						join.q().TN(relationChecker);
					} catch(global::System.Exception ex) {
						throw new yR ("SqlQueryChecker", Ga.Ld (ex));
					}
				}

				table = join.R();
				PcM.W(table);
				leftTables.G(rightTables);
			}
		}

		public void TH(PHR node) {
		}

		/// <summary>
		/// Subqueries, lists and ranges are checked through their parts. Any other column is
		/// resolved against outerTables, with no secondary list.
		/// </summary>
		public void TH(PTG column) {
			if(column is PcQ) {
				PcQ subquery = (PcQ)column;
				// The copy lets the subquery's tables extend the outer scope without adding them
				// to this visitor's list.
				PTk<PcF> tables = (PTk<PcF>)outerTables.Ag();
				var collector = new PNL(tables, new PNG());
				PcH query = ((Pca)subquery.sM()).G();
				try {
					query.TN(collector);
					query.TN(new Pcs(tables));
				} catch(global::System.Exception ex) {
					throw new yR ("SqlQueryChecker", Ga.Ld (ex));
				}
			} else if(column is PLb) {
				PLb list = (PLb)column;
				PTk<PTX> items = list.y();
				foreach (PTX item in items) {
					CheckOperand(item);
				}
			} else if(column is PcI) {
				PcI range = (PcI)column;
				var bounds = (Pcb)range.sM();
				if(bounds.b() != null) {
					CheckOperand(bounds.b());
				}

				if(bounds.U() != null) {
					CheckOperand(bounds.U());
				}
			} else {
				v(column, outerTables, null);
			}
		}

		/// <summary>
		/// Only comparisons are examined, and each side only when it is a column.
		/// </summary>
		public void TH(PTM condition) {
			if(condition is PTL) {
				PTL comparison = (PTL)condition;
				if(comparison.G() is PTG) {
					this.TH((PTG)comparison.G());
				}

				if(comparison.m() is PTG) {
					this.TH((PTG)comparison.m());
				}
			}
		}

		public void TH(PTs node) {
		}

		/// <summary>
		/// A column with no qualifier passes. Otherwise secondaryTables is searched only when
		/// primaryTables gives no table. A table with ch() set must be named by its o() and have
		/// empty k() and c() parts.
		/// </summary>
		public static void v(PTG column, PTk<PcF> primaryTables, PTk<PcF> secondaryTables) {
			if(column.sw() == null) return;
			string alias = column.sw().o();
			PcF table = null;
			if(primaryTables != null) {
				table = FindTable(alias, primaryTables);
			}

			if((table == null) && (secondaryTables != null)) {
				table = FindTable(alias, secondaryTables);
			}

			var qualifier = column.sw();
			string qualifierName = qualifier.o();
			if(table == null) {
				throw PFa.q("SqlQueryChecker", "No table found with the alias '{0}'.", new object[]{qualifierName});
			}

			if(table.ch()) {
				if(Ga.uQ(table.o(), qualifierName)) {
					if(!(Ga.UG(qualifier.k()) && Ga.UG(qualifier.c()))) {
						throw PFa.q("SqlQueryChecker", "The {0} qualifier is invalid because it has extra identifiers before the table alias identifier.", new object[]{column.S()});
					}
				} else {
					throw PFa.q("SqlQueryChecker", "The {0} qualifier is invalid because an alias is specified for the {1} table.", new object[]{column.S(), table.U()});
				}
			}
		}

		/// <summary>
		/// Three tiers are tried in order: a D() match among tables without ch(), then an o() match
		/// among tables with ch(), then the first table matching either name. The first two loops
		/// do not break, so with two tables named T and no ch(), the second one wins.
		/// </summary>
		private static PcF FindTable(string alias, PTk<PcF> tables) {
			PcF byName = null;
			foreach (PcF table in tables) {
				if(!table.ch()) {
					if(Ga.uB(alias, table.D())) {
						byName = table;
					}
				}
			}

			PcF byAlias = null;
			foreach (PcF table in tables) {
				if(table.ch()) {
					if(Ga.uB(alias, table.o())) {
						byAlias = table;
					}
				}
			}

			PcF result = null;
			if(byName != null) {
				result = byName;
			} else if(byAlias != null) {
				result = byAlias;
			} else {
				foreach (PcF table in tables) {
					if(Ga.uB(alias, table.D())) {
						result = table;
						break;
					} else if(Ga.uB(alias, table.o())) {
						result = table;
						break;
					}
				}
			}

			return result;
		}

		private void CheckOperand(PTX operand) {
			if(operand is PTG) {
				this.TH((PTG)operand);
			} else if(operand is PTL) {
				this.TH((PTM)operand);
			}
		}
	}

	/// <summary>
	/// Checks one join condition, and only when both sides of a comparison are columns.
	/// </summary>
	internal sealed class PcM : PHI {
		private readonly PTk<PcF> leftTables;
		private readonly PTk<PcF> rightTables;

		public PcM(PTk<PcF> left, PTk<PcF> right) {
			leftTables = left;
			rightTables = right;
		}

		public void TH(PcF table) {
		}

		public void TH(PHR node) {
		}

		public void TH(PTG column) {
		}

		public void TH(PTM condition) {
			if(condition is PTL) {
				PTL comparison = (PTL)condition;
				if((comparison.G() is PTG) && (comparison.m() is PTG)) {
					PTG leftColumn = (PTG)comparison.G();
					PTG rightColumn = (PTG)comparison.m();
					Pcs.v(leftColumn, leftTables, rightTables);
					Pcs.v(rightColumn, leftTables, rightTables);
				}
			}
		}

		public void TH(PTs node) {
		}

		/// <summary>
		/// A table with E() set is checked through its own query. A table with ck() set has its
		/// inner table wrapped in a one-column select so it follows the same path. Any other table
		/// is skipped.
		/// </summary>
		public static void W(PcF table) {
			if(table.E()) {
				PcH query = table.X();
				try {
					CheckQuery(query);
				} catch(global::System.Exception ex) {
					throw new yR ("SqlTableRelationChecker", Ga.Ld (ex));
				}
			} else if(table.ck()) {
				PcF innerTable = table.i();
				try {
					var columns = new PTk<PTG>();
					columns.Add(new PNs ());
					var query = new Pcc(columns, null, null, new PTk<PcX>(), new PTk<PTX>(), false, innerTable, new PTk<PNe>(), false, null, null, false, null);
					CheckQuery(query);
				} catch(global::System.Exception ex) {
					throw new yR ("SqlTableRelationChecker", Ga.Ld (ex));
				}
			}
		}

		/// <summary>
		/// The collector must fill tables before Pcs runs, because Pcs resolves qualifiers against
		/// that same list.
		/// </summary>
		private static void CheckQuery(PcH query) {
			var tables = new PTk<PcF>();
			var collector = new PNL(tables, new PNG());
			query.TN(collector);
			query.TN(new Pcs(tables));
		}
	}
}
