using System;
using CS;

namespace QueryEngine {
	/// <summary>
	/// Produces a copy of the specified query with modification for correctly slicing over the count of entries.
	/// </summary>
	internal sealed class SelfJoinRewriter : ColumnResolverBase {

		// The alias SQL root
		private readonly QueryPlan2 aliasRoot;

		// Set true if this is a nested query
		private bool isNested = false;

		/// <summary>
		/// Initializes a query copy optimiser.
		/// </summary>
		/// <param name="a">The system data holder.</param>
		/// <param name="b">The execution context.</param>
		/// <param name="e">The aliases context.</param>
		public SelfJoinRewriter(ExecutableCommand a, ICommandFactory b, QueryPlan2 e) : base(a, b) {
			aliasRoot = e;
		}

		/// <summary>
		/// Makes an outer query name for the paritcular column index.
		/// </summary>
		/// <param name="a">The column index.</param>
		/// <returns>the outer query column name.</returns>
		private String MakeGroupAlias(int a) {
			// Each slicing group gets an alias prefix followed by its first column index.
			String b = RowProvider.M("VST_") + a;
			return b;
		}

		/// <summary>
		/// Adds the primary key columns of the specified table reference to the list.
		/// </summary>
		/// <param name="a">The table reference.</param>
		/// <param name="b">The values list.</param>
		/// <param name="e">The aliases context.</param>
		private void AddPrimaryKeyColumns(TableInfo a, NodeList<Expression> b, QueryPlan2 e) {
			// Key columns are gathered from this table and recursively from its joined and nested
			// references.
			if (a.IC() || a.ID()) {
				IColumnInfo[] f = e.Y().yD(a.I(), a.V(), a.A());
				bool g = false;
				foreach (IColumnInfo h in f) {
					if (h.Xy()) {
						b.Add(new ColumnExpression(a, h.mf()));
						g = true;
					}
				}
				// Slicing needs a key to join the slices back together, so a table without one is
				// rejected.
				if (!g) {
					throw new Exception("Primary key not found in '" + a.A() + "' in order to calculate " +
						"a self-join query.");
				}
			}
			if (a.ID()) {
				AddPrimaryKeyColumns(a.R().U(), b, e);
			}
			if (a.IV()) {
				AddPrimaryKeyColumns(a.H(), b, e);
			}
		}

		/// <summary>
		/// Collects the primary key columns of all specified table references.
		/// </summary>
		/// <param name="a">The table references.</param>
		/// <param name="b">The list for saving the primary key columns.</param>
		/// <param name="e">The aliases context.</param>
		/// <returns>the filled columns list.</returns>
		private NodeList<Expression> CollectPrimaryKeyColumns(NodeList<TableInfo> a, NodeList<Expression> b, QueryPlan2 e) {

			// For each table reference
			foreach (TableInfo f in a) {
				AddPrimaryKeyColumns(f, b, e);
			}

			return b;

		}

		private NodeList<Expression> BuildAliasedColumns(NodeList<Expression> a, String b, NodeList<Expression> e, NodeList<Expression> f) {

			// Build table short names
			SyncHashtable<TableInfo, TableInfo> g = new SyncHashtable<TableInfo, TableInfo>();

			NodeList<Expression> h = new NodeList<Expression>();
			foreach (Expression i in a) {
				TableInfo n = i.fv();
				// Each source table maps to one alias table, so columns of the same table share
				// it.
				TableInfo o = g.Get(n);
				if (o == null) {
					o = new TableInfo(b);
					g.Put(n, o);
				}
				Expression p = null;
				foreach (Expression r in e) {
					if (r is ColumnExpression) {
						if (!IdentifierUtil.NamesEqual(r.e(), i.e())) {
							continue;
						}
						TableInfo s = r.fv();
						TableInfo t = i.fv();
						// A projected column matches when the names agree and both tables match by
						// name or both are absent.
						if ((s != null && t != null && IdentifierUtil.NamesEqual(s.C(), t.C())) || (s == null && t == null)) {
							p = r;
							break;
						}
					}
				}
				// A key column not already projected is added under a new alias to this group and
				// to the outer query.
				if (p == null) {
					p = new ColumnExpression(n, i.e(), RowProvider.M("VSPK"));
					e.Add(p);
					f.Add(p);
				}
				ColumnExpression v = new ColumnExpression(o, p.n());
				h.Add(v);
			}
			return h;

		}

		/// <summary>
		/// Rebuilds the query statement with replaced source table reference with
		/// it's slicing sub-query.
		/// </summary>
		/// <param name="a">The query contex.</param>
		protected override ColumnSet ResolveSource(ExecutableCommand a) {

			// Must be a query like SELECT ... FROM (table reference) and have no 
			// slicing conditions in the outer query.
			DbObject b = a.qX().C().U();
			// Only a single join statement source can be sliced; anything else returns null and
			// the query runs unchanged.
			if (b is IndexedNode) {
				ItemList<ColumnSet> e = ((IndexedNode)b).W(); // Get all associated statements

				// Must be a single element
				if (e == null || e.CountItems() != 1 || !(e.GetAt(0) is JoinStatement)) {
					return null;
				}
				JoinStatement f = (JoinStatement)e.GetAt(0);

				// Get the source table
				NodeList<Expression> g = f.fJ();

				// Get the primary key count
				int h = ((IndexedNode)b).GetIndex();

				// Get the table name refences slicing alias, if defined
				Expr i = a.GetAttachment(f.fu());

				// Make a separate alas for each slicing parameter
				SyncHashtable<string, string> n = new SyncHashtable<string, string>();

				// Slicing groups conditions
				ItemList<NodeList<Expression>> o = new ItemList<NodeList<Expression>>();
				ItemList<string> p = new ItemList<string>();

				// Make each criteria equals a group of parameters
				NodeList<Expression> r = new NodeList<Expression>();
				o.Add(r);
				string s = MakeGroupAlias(0);
				p.Add(s);
				// Projected columns are split into groups of at most the key count; with 7 columns
				// and 3 keys the groups hold 3, 3 and 1.
				for (int t = 0; t < g.fv(); ++t) {
					Expression v = g.A(t);
					string w = s;
					string z = null;
					TableInfo to = v.fv();
					if (to == null) {
						to = f.fu();
					}
					z = to.C();
					w += z;
					n.Put(w, z);
					r.Add(v);
					if (t + 1 == g.fv()) {
						// When everything fits into one group there is nothing to slice.
						if (o.CountItems() == 1) {
							if (ExecutionModel.tracingEnabled) {
								ExecutionModel.W("Slicing is not required");
							}
							return null;
						}
						break;
					}
					if (r.fv() == h) {
						r = new NodeList<Expression>();
						o.Add(r);
						s = MakeGroupAlias(t + 1);
						p.Add(s);
					}
				}

				// Get the source search conditions
				NodeList<Expression> ag = CollectPrimaryKeyColumns(f.H(), new NodeList<Expression>(), aliasRoot);

				// Make sliced from the latest group
				TableInfo ah = null;
				NodeList<Expression> ai = null;

				// Make nested queries for each group
				JoinStatement aj = new JoinStatement(f.C());
				NodeList<Expression> ak = new NodeList<Expression>();
				ak.Add(new ProjectionClause());
				aj.KX(ak);
				ScopedNode k = new ScopedNode(aj, false, false);
				// Groups are built from last to first, each new one joined to the one built before
				// it.
				for (int bg = o.CountItems() - 1; bg >= 0; --bg) {

					// Get the group
					NodeList<Expression> bh = o.GetAt(bg);
					String bi = p.GetAt(bg);

					// Add the group aliases to the source
					JoinStatement bj = (JoinStatement)f.fq();
					// Each group runs as its own copy of the source query, projecting only that
					// group's columns.
					bj = new ScopedNode(bj, false, false);
					bj.KX(bh);

					// Decorate the query source with all columns definitions
					if (i != null) {
						bj = ParameterFreePlan.CreateWrapperQuery(bj, "NESTED_QUERY", i);
					}

					// Make a shorter alias for the inner query
					if (bg == o.CountItems() - 1) {
						// The last group is the innermost table; its key aliases become the join
						// target for the next group.
						ai = BuildAliasedColumns(ag, bi, bh, k.GetParts());
						ah = new TableInfo((ColumnSet)bj, bi);
					}
					else {

						// Make a join search cindition with the inner query
						NodeList<Expression> bl = BuildAliasedColumns(ag, bi, bh, k.GetParts());
						CaptureFilter bm = null;
						// The key columns of the two groups are matched pairwise and the
						// equalities joined with AND.
						for (int bn = 0; bn < ai.fv(); bn++) {
							Expression bo = ai.A(bn);
							Expression bp = bl.A(bn);
							ComparisonNode bq = new ComparisonNode(bp, CompareOp.Equal, bo);
							if (bn == 0) {
								bm = bq;
								if (ai.fv() == 1) {
									break;
								}
							}
							else {
								bm = new BinaryNode(bq, LogicalOperator.AND, bm);
							}
						}
						ProjectionItem br = new ProjectionItem(JoinKind.Inner, ah, bm);
						ah = new TableInfo((string)null, (string)null, "NESTED_QUERY", bi, br, (TableInfo)null, (ColumnSet)bj, (ReferenceOptions)null, (RoutineDef)null, (QueryHints)null);
						ai = bl;

					}
				}

				// Redefine the search conditions to the outer query
				k.KP(ah);
				return k;
			}

			// Not supported query
			return null;

		}

		/// <summary>
		/// Ensures the tabular value expression does not contain tables from to the
		/// specified list of aliases.
		/// </summary>
		/// <param name="a">The query contex.</param>
		/// <param name="b">The values reference.</param>
		/// <param name="e">Ignored; the nested query flag is used instead.</param>
		/// <returns>the original or modified table reference.</returns>
		protected override SourcePlan CreatePlan(BuildContext a, ExecutableCommand b, bool e) {
			// The nested flag stored here is used instead of the passed value.
			SourcePlan f = base.CreatePlan(a, b, isNested);
			return f;
		}
	}
}
