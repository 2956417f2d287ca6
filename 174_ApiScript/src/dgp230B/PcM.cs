/*
 * Defines the concrete select query and a variant that also carries a source table and a relation.
 * Pcc stores columns, tables, conditions, groupings and orderings. Its join list is rebuilt from
 * the first table through PQa.z whenever that table changes: in the constructors, t, TT and TA.
 * Visitors walk the query node and then its parts in a fixed order. Tx finds a table by alias or
 * by name across the main table chain, the table list and the joins.
 */
namespace dgp230B {

	internal class Pcc : PcH {
		private PTk<PTG> columns;
		private PTM extraCondition;
		private PTM criteria;
		private PTk<PcX> orderings = new PTk<PcX>();
		private PTk<PTX> groupings = new PTk<PTX>();
		private PTk<PcF> tables = new PTk<PcF>();
		private PTk<PLM> joins = new PTk<PLM>();
		private bool selectFlag = false;
		private bool groupingFlag = false;

		public Pcc(Hs context) : base (context) {
		}

		public Pcc(Hs context, int kind) : base (context) {
			cft = kind;
		}

		/// <summary>
		/// This constructor shares tableList and takes its first entry as cfr. The next constructor
		/// instead adds its single table to a new list.
		/// </summary>
		public Pcc(PTk<PTG> columnList, PTM extra, PTM where, PTk<PcX> orderList, PTk<PTX> groupList, bool grouped, PTk<PcF> tableList, PTk<PNe> parameters, bool flag, PTX first, PTX second, bool option, Hs context) : base (context) {
			columns = columnList;
			extraCondition = extra;
			criteria = where;
			orderings = orderList;
			groupings = groupList;
			groupingFlag = grouped;
			tables = tableList;
			cfs = parameters;
			cfr = tableList.f(0);
			selectFlag = flag;
			chh = first;
			chi = second;
			chk = option;
			// joins is derived from cfr, so it must be built after cfr is set.
			PQa.z(joins, cfr);
		}

		public Pcc(PTk<PTG> columnList, PTM extra, PTM where, PTk<PcX> orderList, PTk<PTX> groupList, bool grouped, PcF table, PTk<PNe> parameters, bool flag, PTX first, PTX second, bool option, Hs context) : base (context) {
			columns = columnList;
			extraCondition = extra;
			criteria = where;
			orderings = orderList;
			groupings = groupList;
			groupingFlag = grouped;
			cfr = table;
			tables.Add(table);
			cfs = parameters;
			selectFlag = flag;
			chh = first;
			chi = second;
			chk = option;
			PQa.z(joins, cfr);
		}

		/// <summary>
		/// The visit order is: this node, columns, tables, cfu items, criteria, grouping columns,
		/// extraCondition, then ordering columns. Groupings and ordering targets that are not PTG
		/// are skipped.
		/// </summary>
		public override void TN(PHI visitor) {
			visitor.TH(this);
			foreach (PTG column in columns) {
				column.TN(visitor);
			}

			foreach (PcF table in tables) {
				table.TN(visitor);
			}

			if(cfu != null) {
				foreach (PTs item in cfu) {
					item.TN(visitor);
				}
			}

			if(criteria != null) {
				criteria.TN(visitor);
			}

			if(groupings != null) {
				foreach (PTX grouping in groupings) {
					if(grouping is PTG) {
						((PTG)grouping).TN(visitor);
					}
				}
			}

			if(extraCondition != null) {
				extraCondition.TN(visitor);
			}

			if(orderings != null) {
				foreach (PcX ordering in orderings) {
					if(ordering.y() is PTG) {
						((PTG)ordering.y()).TN(visitor);
					}
				}
			}
		}

		/// <summary>
		/// Returns a new empty list rather than null when no columns are set.
		/// </summary>
		public override PTk<PTG> Al() {
			PTk<PTG> result;
			if(columns == null) {
				result = new PTk<PTG>();
			} else {
				result = columns;
			}

			return result;
		}

		public override PTM AQ() {
			var result = criteria;
			return result;
		}

		public override void TM(PTM condition) {
			criteria = condition;
		}

		public override bool ss() {
			bool result = selectFlag;
			return result;
		}

		public override void TI(bool value) {
			selectFlag = value;
		}

		/// <summary>
		/// Uses the first listed table, falling back to cfr when the list is null or empty.
		/// </summary>
		public override PcF AY() {
			PcF result;
			if((tables != null) && (tables.m() > 0)) {
				result = tables.f(0);
			} else {
				result = cfr;
			}

			return result;
		}

		public override PTk<PTX> sI() {
			var result = groupings;
			return result;
		}

		public override bool sr() {
			bool result = groupingFlag;
			return result;
		}

		public override void Td(PTk<PcX> orderList) {
			orderings = orderList;
		}

		public override PTk<PcX> sA() {
			var result = orderings;
			return result;
		}

		/// <summary>
		/// The base result is returned only when Ga.UG(name) holds and that result is not null.
		/// Otherwise the search covers AY()'s chain, then each listed table, then each join's right
		/// side, and stops at the first o() match. A D() match is used only when no o() match is
		/// found in any of them.
		/// </summary>
		public override PcF Tx(string name) {
			var found = base.Tx(name);
			if(Ga.UG(name) && (found != null)) {
				return found;
			}

			var matches = new PcF[]{
				null, null
			};
			FindTableByName(AY(), name, matches);
			if((matches[0] == null) && (b() != null)) {
				foreach (PcF table in b()) {
					FindTableByName(table, name, matches);
					if(matches[0] != null) {
						break;
					}
				}
			}

			if((matches[0] == null) && (sd() != null)) {
				foreach (PLM join in sd()) {
					FindTableByName(join.R(), name, matches);
					if(matches[0] != null) {
						break;
					}
				}
			}

			PcF result;
			if(matches[0] != null) {
				result = matches[0];
			} else {
				result = matches[1];
			}

			return result;
		}

		/// <summary>
		/// matches[0] takes an o() match and ends the walk, while matches[1] keeps a D() match. The
		/// walk follows the join chain through h().R(). A matching inner table i() overwrites
		/// matches[1], but a matching outer table fills it only when it is empty.
		/// </summary>
		private void FindTableByName(PcF table, string name, PcF[] matches) {
			while(table != null) {
				if(Ga.uQ(name, table.o())) {
					matches[0] = table;
					return;
				}

				if((matches[1] == null) && Ga.uQ(name, table.D())) {
					matches[1] = table;
				}

				if(table.i() != null) {
					var inner = table.i();
					if(Ga.uQ(name, inner.o())) {
						matches[0] = table.i();
						return;
					} else if(Ga.uQ(name, inner.D())) {
						matches[1] = table.i();
					}
				}

				if(table.co()) {
					table = table.h().R();
				} else {
					table = null;
				}
			}
		}

		public override PTk<PLM> sd() {
			var result = joins;
			return result;
		}

		public override bool AV() {
			var result = PQa.p(this);
			return result;
		}

		public void q(PcF table) {
			tables.Add(table);
		}

		/// <summary>
		/// Repeated calls nest to the left: adding c1, then c2, then c3 gives ((c1 AND c2) AND c3).
		/// </summary>
		public override void Tj(PTM condition) {
			if(criteria == null) {
				criteria = condition;
			} else {
				criteria = new PTH(criteria, PLN.And, condition);
			}
		}

		public PTk<PcF> b() {
			var result = tables;
			return result;
		}

		/// <summary>
		/// Replaces the list and resyncs cfr, cfq and joins from its first entry. An empty list
		/// sets cfr and cfq to null.
		/// </summary>
		public void t(PTk<PcF> tableList) {
			tables = tableList;
			if(tables.m() > 0) {
				cfr = tables.f(0);
				cfq = (cfr != null) ? cfr.D() : null;
			} else {
				cfr = null;
				cfq = null;
			}

			joins.Clear();
			PQa.z(joins, cfr);
		}

		/// <summary>
		/// Replaces the first list entry, or adds the table to an empty list, and keeps cfr, cfq
		/// and joins in step with it.
		/// </summary>
		public override void TT(PcF table) {
			if(tables.m() == 0) {
				tables.Add(table);
			} else {
				tables.c(0, table);
			}

			cfr = table;
			cfq = (table != null) ? table.D() : null;
			joins.Clear();
			PQa.z(joins, cfr);
		}

		public PTM f() {
			var result = extraCondition;
			return result;
		}

		public override void TC(PTk<PTG> columnList) {
			columns = columnList;
		}

		public void U(PTM condition) {
			extraCondition = condition;
		}

		public void c(PTk<PTs> items) {
			cfu = items;
		}

		public void U(PTk<PTX> groupList, bool grouped) {
			groupingFlag = grouped;
			groupings = groupList;
		}

		public override object Ag() {
			var copy = new Pcc((Hs)null);
			copy.TA(this);
			object result = copy;
			return result;
		}

		/// <summary>
		/// Lists and conditions are deep-copied. joins is not copied; it is rebuilt from the copied
		/// first table.
		/// </summary>
		protected override void TA(PHR source) {
			base.TA(source);
			Pcc other = (Pcc)source;
			columns = (other.columns == null) ? null : (PTk<PTG>)other.columns.Ag();
			extraCondition = (other.extraCondition == null) ? null : (PTM)other.extraCondition.Ag();
			criteria = (other.criteria == null) ? null : (PTM)other.criteria.Ag();
			orderings = (other.orderings == null) ? null : (PTk<PcX>)other.orderings.Ag();
			groupings = (other.groupings == null) ? null : (PTk<PTX>)other.groupings.Ag();
			tables = (other.tables == null) ? null : (PTk<PcF>)other.tables.Ag();
			joins = (other.joins == null) ? null : (new PTk<PLM>());
			if((tables != null) && (tables.m() > 0)) {
				PQa.z(joins, tables.f(0));
			}

			selectFlag = other.selectFlag;
			groupingFlag = other.groupingFlag;
		}
	}

	internal class PcN : Pcc {
		private PcF sourceTable;
		private PNe relation;

		public PcN(Hs context) : base (context) {
		}

		public PcN(PcF source, PNe relationValue, PTk<PTG> columnList, PTM extra, PTM where, PTk<PcX> orderList, PTk<PTX> groupList, bool grouped, PTk<PcF> tableList, PTk<PNe> parameters, bool flag, PTX first, PTX second, bool option, Hs context) : base (columnList, extra, where, orderList, groupList, grouped, tableList, parameters, flag, first, second, option, context) {
			sourceTable = source;
			relation = relationValue;
		}

		/// <summary>
		/// This b() hides the inherited ones. Through a PcN reference it returns the relation,
		/// through a Pcc reference the table list, and through a PcH reference chh.
		/// </summary>
		public new PNe b() {
			var result = relation;
			return result;
		}

		public PcF o() {
			var result = sourceTable;
			return result;
		}

		public override object Ag() {
			var copy = new PcN((Hs)null);
			copy.TA(this);
			object result = copy;
			return result;
		}

		protected override void TA(PHR source) {
			base.TA(source);
			PcN other = (PcN)source;
			sourceTable = (other.sourceTable == null) ? null : (PcF)other.sourceTable.Ag();
			relation = (other.relation == null) ? null : (PNe)other.relation.Ag();
		}
	}
}
