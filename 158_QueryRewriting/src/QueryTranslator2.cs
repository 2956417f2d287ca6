/*
 * Translates a SELECT-style statement into a query plan by building expression nodes for each
 * clause and binding their column leaves to source tables. Translate runs the clause steps in a
 * fixed order: chained sources, select list, filter with slicing bounds, grouping and ordering, a
 * second filter, output settings, apply-style subqueries and order specs. Every bound column is
 * recorded in the shared ColumnRegistry held in columns, and TranslateAggregation leaves its
 * verdict in hasPostAggregation. FinalizeOutput then merges the registry into the parent
 * translator's, checks grouping rules and hands the column groups and the flag to the plan. Static
 * name sets decide which routines are treated as aggregate or window functions.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{

	/// <summary>
	/// Overrides Translate, ResetState, FinalizeOutput and ResolveTarget of
	/// snn&lt;IExecutionContext&gt;; the protected virtual hooks near the end supply the
	/// statement-specific lists and cast the statement to SelectStatement2, so a subclass can
	/// override them for other statement shapes.
	/// </summary>
	internal class QueryTranslator2 : snn<IExecutionContext>
	{
		
		/// <summary>
		/// Passed unchanged to every subquery node built here (CorrelatedPlan, KeyListCriteria,
		/// PartitionedKeyListCriteria, CollectableNode, ScalarSubQueryPlan) and to the child
		/// translators made in CollectCorrelatedColumns.
		/// </summary>
		IConnectionFactory connectionFactory;
		
		/// <summary>
		/// Filled by RegisterColumn during every clause step, emptied in ResetState, thinned by
		/// TranslateAggregation when ORDER BY items are folded into the grouping, and merged into
		/// the parent translator's registry in FinalizeOutput.
		/// </summary>
		private QueryTranslator2.ColumnRegistry columns = new QueryTranslator2.ColumnRegistry();
		
		/// <summary>
		/// Written by TranslateWindow and by TranslateGroupingAndOrdering; the latter passes the
		/// current value back in, so a true left by an earlier step stays true.
		/// </summary>
		private bool hasPostAggregation = false;
		
		/// <summary>
		/// The parent goes to the base class; FinalizeOutput later reads it through Ja() and casts
		/// it to QueryTranslator2. Child translators for subqueries are built with a null parent.
		/// </summary>
		internal QueryTranslator2(IExecutionContext context, IConnectionFactory factory, DbObject statement, snn<IExecutionContext> parent)
			: base(context, statement, parent)
		{
			this.o();
		
			connectionFactory = factory;
		}
		
		static HashSet<string> aggregateNames;
		
		static HashSet<string> windowFunctionNames;

		/// <summary>
		/// Fills both sets once with upper-cased names, since every lookup upper-cases its input
		/// too. Most names are in both sets; FunctionNames.i and the pivot marker are only
		/// aggregates, while X, a, f, T, K and Y are only window names. That split drives
		/// TranslateReference: a window-only name used without OVER is rejected, a name in both
		/// sets falls through to the aggregate path.
		/// </summary>
		static QueryTranslator2()
		{
			aggregateNames = new HashSet<string>();
			windowFunctionNames = new HashSet<string>();
			aggregateNames.Add(FunctionNames.p.ToUpper());
			aggregateNames.Add(FunctionNames.R.ToUpper());
			aggregateNames.Add(FunctionNames.g.ToUpper());
			aggregateNames.Add(FunctionNames.O.ToUpper());
			aggregateNames.Add(FunctionNames.n.ToUpper());
			aggregateNames.Add(FunctionNames.U.ToUpper());
			aggregateNames.Add(FunctionNames.c.ToUpper());
			aggregateNames.Add(FunctionNames.s.ToUpper());
			aggregateNames.Add(FunctionNames.Q.ToUpper());
			aggregateNames.Add(FunctionNames.j.ToUpper());
			aggregateNames.Add(FunctionNames.M.ToUpper());
			aggregateNames.Add(FunctionNames.i.ToUpper());
			// The pivot marker makes a routine carrying it count as an aggregate;
			// TranslateReference then uses StartsWith on it to build a ReductionOperator instead
			// of an ordinary aggregate node.
			aggregateNames.Add("_@@@PIVOT_AGGREGATION@@@_".ToUpper());
			windowFunctionNames.Add(FunctionNames.c.ToUpper());
			windowFunctionNames.Add(FunctionNames.n.ToUpper());
			windowFunctionNames.Add(FunctionNames.U.ToUpper());
			windowFunctionNames.Add(FunctionNames.p.ToUpper());
			windowFunctionNames.Add(FunctionNames.R.ToUpper());
			windowFunctionNames.Add(FunctionNames.s.ToUpper());
			windowFunctionNames.Add(FunctionNames.M.ToUpper());
			windowFunctionNames.Add(FunctionNames.Q.ToUpper());
			windowFunctionNames.Add(FunctionNames.j.ToUpper());
			windowFunctionNames.Add(FunctionNames.g.ToUpper());
			windowFunctionNames.Add(FunctionNames.O.ToUpper());
			windowFunctionNames.Add(FunctionNames.X.ToUpper());
			windowFunctionNames.Add(FunctionNames.a.ToUpper());
			windowFunctionNames.Add(FunctionNames.f.ToUpper());
			windowFunctionNames.Add(FunctionNames.T.ToUpper());
			windowFunctionNames.Add(FunctionNames.K.ToUpper());
			windowFunctionNames.Add(FunctionNames.Y.ToUpper());
		}

		/// <summary>
		/// A null name gives false instead of failing in ToUpper.
		/// </summary>
		public static bool IsAggregateName(string name)
		{
			return name != null && aggregateNames.Contains(name.ToUpper());
		}
		
		public static bool IsWindowFunctionName(string name)
		{
			return name != null && windowFunctionNames.Contains(name.ToUpper());
		}
		
		/// <summary>
		/// The cast assumes the routine is a NamedReference; the name is compared with
		/// IdentifierUtils.C against the two streaming window names.
		/// </summary>
		public static bool IsStreamingWindow(RoutineReference routine)
		{
			String funcName = ((NamedReference)routine).GetName();
			return IdentifierUtils.C(funcName, "TumblingWindow") || IdentifierUtils.C(funcName, "HoppingWindow");
		}
		
		/// <summary>
		/// Always throws. The name in the message is table.v() unless IdentifierUtils.j holds for
		/// it, then table.u() under the same test, and an empty string when both fail or the table
		/// is null.
		/// </summary>
		public static void ThrowAmbiguousColumn(string column, MappingSpec table)
		{
			string tableName = table == null || IdentifierUtils.j(table.v()) ? (table == null || IdentifierUtils.j(table.u()) ? "" : table.u()) : table.v();
			throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Ambiguous column name '" + column + "' for '" + tableName + "'"));
		}
		
		/// <summary>
		/// Climbs the wS() chain to the topmost node and quotes its wf() text in the message.
		/// </summary>
		private static void ThrowStarNotAllowed(ITableRow column)
		{
			IFieldSet cl = column == null ? null : column.wS();
			if (cl != null)
			{
				while (cl.wS() != null)
				{
					cl = cl.wS();
				}
			}
			
			throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "* cannot be put into clause " + cl.wf()));
		}
		
		/// <summary>
		/// Always throws, wrapping cause. A null column is reported as ".."; when the column has a
		/// wS() parent the message also quotes the wf() text of the topmost node reached along that
		/// chain.
		/// </summary>
		private static void ThrowUnknownColumn(ITableRow column, Exception cause)
		{
			string cn = column == null ? ".." : column.ba();
			IFieldSet cl = column == null ? null : column.wS();
			if (cl != null)
			{
				while (cl.wS() != null)
				{
					cl = cl.wS();
				}
				
				throw ExceptionFactory.s(cause, new EvdeFen.Sql.ErrorRecord(393217, "Unknown column name '" + cn + "'in " + cl.wf()));
			}
			
			throw ExceptionFactory.s(cause, new EvdeFen.Sql.ErrorRecord(393217, "Unknown column name '" + cn + "'"));
		}
		
		/// <summary>
		/// An empty expression means the offending node is the whole item (CheckGrouped passes ""
		/// when both are the same node), so the message names only the column; otherwise it names
		/// the enclosing expression first and the column second.
		/// </summary>
		private static void ThrowNotInGroupBy(string column, string expression, string clause)
		{
			TextBuilder buf = new TextBuilder();
			if ("".Equals(expression))
			{
				buf.ZT("Column or expression '").ZT(column);
				buf.ZT("' is invalid in the ").ZT(clause).ZT(" clause because it");
			}
			else
			{
				buf.ZT("Expression '").ZT(expression);
				buf.ZT("' is invalid in the ").ZT(clause).ZT(" clause because ");
				buf.ZT("column or expression '").ZT(column);
			}
			
			buf.ZT(" is not contained in either an aggregate function or the GROUP BY clause.");
			throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, buf.ToString()));
		}

		/// <summary>
		/// Pushes this translator's columns (inner) into the parent's registry (outer); nothing
		/// happens without a parent. Star columns in outer are replaced by the non-leaf columns of
		/// each inner node, named outer columns whose "table.column" key exists in inner receive
		/// every non-leaf inner column through fn, and in the end all leaf columns of inner are
		/// added to outer.
		/// </summary>
		private void MergeOuterColumns(QueryTranslator2.ColumnRegistry outer, QueryTranslator2.ColumnRegistry inner, int level)
		{
			if (outer != null)
			{
				// Copies outer's columns into a separate list first, because the loop below
				// removes columns from outer and adds columns to it while walking this list.
				ValueList<ITableRow> aisInClause = new ValueList<ITableRow>();
				foreach (snD ano in outer.Values)
				{
					Enumerator2<ITableRow> nodeIter = ano.M().M();
					try
					{
						while (nodeIter.MoveNext())
						{
							ITableRow ischa = nodeIter.get_Current();
							aisInClause.Add(ischa);
						}
					}
					finally
					{
						if (nodeIter != null)
						{
							((IDisposable) nodeIter).Dispose();
						}
					}
				}
				
				Enumerator2<ITableRow> columnIter = aisInClause.M();
				try
				{
					while (columnIter.MoveNext())
					{
						ITableRow csum = columnIter.get_Current();
						string colName = csum.ba();
						// The lookup key is built in the same "table.name" shape as
						// ColumnRegistry.MakeKey, and the registry compares keys
						// case-insensitively.
						string tabName = csum.bm().M();
						if (colName.Equals("*"))
						{
							// Expanded columns take consecutive orders starting at the star's
							// GetLowerBound(); with a value of 3 and two inner nodes they are
							// added with orders 3 and 4.
							int found = csum.GetLowerBound();
							foreach (snD tnd in inner.Values)
							{
								// An inner node whose t() is true is reported as an ambiguous
								// column before anything is moved.
								if (tnd.t())
								{
									ThrowAmbiguousColumn(csum.ba(), csum.bm());
								}
								
								outer.RemoveColumn(csum);
								Enumerator2<ITableRow> innerIter = tnd.M().M();
								try
								{
									while (innerIter.MoveNext())
									{
										ITableRow cis = innerIter.get_Current();
										// Leaf columns are skipped here; the loop at the end adds
										// them separately.
										if (cis.IsLeaf())
										{
											continue;
										}
										
										// Only the first non-leaf column of each inner node is
										// added, hence the break.
										outer.AddColumn(cis.JV(), found++, cis);
										break;
									}
								}
								finally
								{
									if (innerIter != null)
									{
										((IDisposable) innerIter).Dispose();
									}
								}
							}
						}
						else
						{
							string fullName = tabName + "." + colName;
							if (inner.ContainsKey(fullName))
							{
								snD tnd = inner.k(fullName);
								if (tnd.t())
								{
									ThrowAmbiguousColumn(csum.ba(), csum.bm());
								}
								
								Enumerator2<ITableRow> innerIter = tnd.M().M();
								try
								{
									while (innerIter.MoveNext())
									{
										ITableRow cis = innerIter.get_Current();
										if (cis.IsLeaf())
										{
											continue;
										}
										
										csum.fn(cis);
									}
								}
								finally
								{
									if (innerIter != null)
									{
										((IDisposable) innerIter).Dispose();
									}
								}
							}
						}
					}
				}
				finally
				{
					if (columnIter != null)
					{
						((IDisposable) columnIter).Dispose();
					}
				}
				
				// Order -1 lets ComputeOrder decide; for these leaf columns it always returns
				// int.MaxValue.
				foreach (snD tnd in inner.Values)
				{
					Enumerator2<ITableRow> innerIter = tnd.M().M();
					try
					{
						while (innerIter.MoveNext())
						{
							ITableRow cis = innerIter.get_Current();
							if (cis.IsLeaf())
							{
								outer.AddColumn(cis.JV(), -1, cis);
							}
						}
					}
					finally
					{
						if (innerIter != null)
						{
							((IDisposable) innerIter).Dispose();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Every registered column must have bm() set, because BuildColumnGroups reads bm().u()
		/// from each; the sjY.j check comes first for that reason. The level comes from P() and the
		/// order is left to ComputeOrder.
		/// </summary>
		private void RegisterColumn(ITableRow column)
		{
			sjY.j(column.bm() != null);
			columns.AddColumn(P(), -1, column);
		}
		
		/// <summary>
		/// Only touches a column whose bm() passes wL() and fails wj() and wa(). Every leaf table
		/// of every entry in tables is checked for an M() or v() equal to the column table's M();
		/// exactly one match rebinds the column to it with fO, while zero or several matches leave
		/// it as it was. The same column object is returned either way.
		/// </summary>
		private ITableRow ResolveTableAlias(ITableRow column, ValueList<MappingSpec> tables)
		{
			sjY.j(column != null);
			sjY.j(column.bm() != null);
			MappingSpec tum = column.bm();
			if (tum.wL() && !tum.wj() && !tum.wa())
			{
				ValueList<MappingSpec> ambresults = new ValueList<MappingSpec>();
				Enumerator2<MappingSpec> tableIter = tables.M();
				try
				{
					while (tableIter.MoveNext())
					{
						MappingSpec tu = tableIter.get_Current();
						Enumerator2<MappingSpec> leafIter = GetLeafColumns(tu).M();
						try
						{
							while (leafIter.MoveNext())
							{
								MappingSpec amb = leafIter.get_Current();
								if (IdentifierUtils.C(tum.M(), amb.M()) || IdentifierUtils.C(tum.M(), amb.v()))
								{
									ambresults.Add(amb);
								}
							}
						}
						finally
						{
							if (leafIter != null)
							{
								((IDisposable) leafIter).Dispose();
							}
						}
					}
				}
				finally
				{
					if (tableIter != null)
					{
						((IDisposable) tableIter).Dispose();
					}
				}
				
				if (ambresults.lK() == 1)
				{
					column.fO(ambresults.RX(0));
				}
			}
			
			return column;
		}
		
		/// <summary>
		/// Gives a column without bm() a table and then registers it. No tables raises an
		/// unknown-column error. With several tables and Ie() false, a star is cloned once per leaf
		/// table and each clone is registered in place of the original, while another name takes
		/// E().GetRowSource() or is reported ambiguous. With one table, or Ie() true, the first
		/// table is used.
		/// </summary>
		protected void BindColumn(ITableRow column, ValueList<MappingSpec> tables)
		{
			sjY.j(column != null);
			sjY.j(column.IsConstant() || !IdentifierUtils.j(column.ba()));
			MappingSpec tum = column.bm();
			if (tum == null)
			{
				string cn = column.ba();
				if (tables.lK() == 0)
				{
					ThrowUnknownColumn(column, null);
				}
				
				if (tables.lK() > 1 && !column.Ie())
				{
					// Star case, tested with StringSlice.F: for FROM a JOIN b, tables holds a and
					// b, so two clones are registered, one bound to each, and the method returns
					// without registering the original column.
					if (StringSlice.F(cn, "*"))
					{
						Enumerator2<MappingSpec> tableIter = tables.M();
						try
						{
							while (tableIter.MoveNext())
							{
								MappingSpec tu = tableIter.get_Current();
								ValueList<MappingSpec> amb = GetLeafColumns(tu);
								Enumerator2<MappingSpec> leafIter = amb.M();
								try
								{
									while (leafIter.MoveNext())
									{
										MappingSpec u = leafIter.get_Current();
										ITableRow ns2 = column.JT();
										ns2.fO(u);
										this.RegisterColumn(ns2);
									}
								}
								finally
								{
									if (leafIter != null)
									{
										((IDisposable) leafIter).Dispose();
									}
								}
							}
						}
						finally
						{
							if (tableIter != null)
							{
								((IDisposable) tableIter).Dispose();
							}
						}
						
						return;
					}
					else
					{
						tum = this.E().GetRowSource();
						if (tum == null)
						{
							ThrowAmbiguousColumn(cn, null);
						}
					}
					
					column.fO(tum);
				}
				else
				{
					tum = tables.RX(0);
					column.fO(tum);
				}
			}
			
			this.RegisterColumn(column);
		}

		/// <summary>
		/// Walks a table chain through q().E(); a table with o() is descended into recursively, and
		/// every other table with a name passing IdentifierUtils.j is stored under its lower-cased
		/// v().
		/// </summary>
		private static void CollectTableNames(MappingSpec table, LookupTable<string, MappingSpec> names)
		{
			while (table != null)
			{
				MappingSpec u = table.o();
				if (u != null)
				{
					CollectTableNames(u, names);
				}
				else
				{
					string un = table.v();
					if (!IdentifierUtils.j(un))
					{
						names.j(un.ToLower(), table);
					}
				}
				
				Binding u2 = table.q();
				table = u2 == null ? null : u2.E();
			}
		}

		/// <summary>
		/// Flattens one list: an entry with o() is replaced by the leaves CollectLeafTables finds
		/// under it, and other entries are kept; the input order is preserved.
		/// </summary>
		private static ValueList<MappingSpec> FlattenTables(ValueList<MappingSpec> tables)
		{
			ValueList<MappingSpec> ll = new ValueList<MappingSpec>();
			for (int i = 0; i < tables.lK(); ++i)
			{
				MappingSpec u = tables.RX(i);
				if (u.o() != null)
				{
					CollectLeafTables(u.o(), ll);
				}
				else
				{
					ll.Add(u);
				}
			}
			
			return ll;
		}
		
		/// <summary>
		/// Same walk as CollectTableNames, but it gathers the leaf tables themselves in chain
		/// order.
		/// </summary>
		private static void CollectLeafTables(MappingSpec table, ValueList<MappingSpec> leaves)
		{
			while (table != null)
			{
				MappingSpec u = table.o();
				if (u != null)
				{
					CollectLeafTables(u, leaves);
				}
				else
				{
					leaves.Add(table);
				}
				
				Binding u2 = table.q();
				table = u2 == null ? null : u2.E();
			}
		}
		
		/// <summary>
		/// Inserts at index 0, but recursing into the next table first keeps chain order. For A
		/// then B with A.wp() true: B is inserted first giving [B], then A is inserted in front
		/// giving [A, B].
		/// </summary>
		private static void PrependLeaves(ValueList<MappingSpec> leaves, MappingSpec table)
		{
			if (table.wp())
			{
				PrependLeaves(leaves, table.q().E());
			}
			
			MappingSpec swap = table.o();
			if (swap == null)
			{
				leaves.i(0, table);
			}
			else
			{
				PrependLeaves(leaves, swap);
			}
		}
		
		/// <summary>
		/// Returns tables, not columns: the leaves under o() in chain order, or the table itself,
		/// followed by each G() reached along the s() chain through u().
		/// </summary>
		public static ValueList<MappingSpec> GetLeafColumns(MappingSpec table)
		{
			ValueList<MappingSpec> l = new ValueList<MappingSpec>();
			if (table.o() != null)
			{
				PrependLeaves(l, table.o());
			}
			else
			{
				l.Add(table);
			}
			
			jpi l2 = table.s();
			while (l2 != null)
			{
				l.Add(l2.G());
				l2 = l2.u();
			}
			
			return l;
		}
		
		/// <summary>
		/// Turns a reference into an expression node: constants, binary predicates, routines
		/// (aggregates, window functions, pivot and other marker routines, configured functions),
		/// and plain names, which become column nodes or the translation of their parent node.
		/// </summary>
		private IFieldValue TranslateReference(NamedReference reference, IFieldSet parent, bool correlated, ValueList<MappingSpec> tables)
		{
			if (reference is ConstNode)
			{
				return new sQH((ConstNode) reference, parent, reference.GetAlias());
			}
			else if (reference is BinaryPredicate)
			{
				return TranslateBinaryPredicate(reference, parent, tables);
			}
			else if (reference is RoutineReference)
			{
				RoutineReference tf1 = (RoutineReference) reference;
				IFieldValue ret = null;
				string tn = ((NamedReference) tf1).GetName();
				if (tn != null)
				{
					// Upper-cased so it matches the upper-cased name sets and the marker strings
					// compared below.
					tn = tn.ToUpper();
				}
				
				bool isAggregateOrWindow = false;
				if (IsAggregateName(tn) || IsWindowFunctionName(tn))
				{
					// A parent whose IsOrdered() is true raises the nested-aggregate error;
					// HasAggregateAncestor and ValidateGrouping use the same test on nodes.
					if (parent != null && parent.IsOrdered())
					{
						throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Cannot perform an aggregate function on an expression containing an aggregate"));
					}
					
					// This GetName() overload yields the window part; when present the name must
					// be a window name and any parent must pass IV() and fail IT(), IsOrdered()
					// and HasSideEffects(), otherwise the SELECT list or ORDER BY error is raised.
					ColumnSource2 win = tf1.GetName();
					if (win != null)
					{
						if (!IsWindowFunctionName(tn))
						{
							throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393220, "Window function '" + tn + "' is not supported."));
						}
						
						if (parent != null && !(parent.IV() && !parent.IT() && !parent.IsOrdered() && !parent.HasSideEffects()))
						{
							throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Function with the OVER window is valid only in the SELECT list or in the ORDER BY clause."));
						}
						
						ret = new AggregateOperator(tf1, win.t(), parent);
					}
					else
					{
						// Without a window, a window-only name is rejected; a name in both sets
						// becomes an sni node when siM.C(E()) holds and FindSingleSourceTable
						// returns a table whose wc() is false.
						if (IsWindowFunctionName(tn))
						{
							if (!IsAggregateName(tn))
							{
								throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Window function '" + tn + "' requires OVER clause."));
							}
							
							if (siM.C(this.E()))
							{
								MappingSpec amb = this.FindSingleSourceTable(tf1, correlated, tables);
								if (amb != null && !amb.wc())
								{
									return new sni(true, tf1, parent, amb);
								}
							}
						}
						
						if (tn.StartsWith("_@@@PIVOT_AGGREGATION@@@_"))
						{
							ret = new ReductionOperator(tf1, parent);
						}
						else
						{
							ret = new ExecutionContext(tf1, parent);
						}
					}
				}
				else
				{
					// Marker routines get dedicated nodes; any other name is looked up through the
					// settings' TypeResolver.
					if (IdentifierUtils.C(tn, "_@@@UNPIVOT@@@_"))
					{
						ret = new UnpivotOperator(tf1, parent);
					}
					else if (IdentifierUtils.C(tn, "_@@@PIVOT@@@_"))
					{
						ret = new PivotOperator(tf1, parent);
					}
					else if (IdentifierUtils.C(tn, "DISTINCT"))
					{
						ret = new DistinctOperator(tf1, parent);
					}
					else if (IdentifierUtils.C(tn, sQQ.Y))
					{
						ret = new sQQ(tn, parent, this.E());
					}
					else if (IdentifierUtils.C(tn, sjO.w))
					{
						ret = new sjO(tn, parent, this.E());
					}
					else
					{
						// When the resolved function's lw() is true it becomes an sni node if a
						// single source table exists and dO accepts it. Otherwise the function is
						// looked up by name with dd, a throwing lookup counting as not found, and
						// the argument count may not be below lR() or above le(): with 1 and 2
						// there, a call with 3 arguments is rejected. A function that passes
						// continues to CreateExpression below.
						ConfigSource adp = this.E().GetSettings();
						TypeResolver fns = adp.yH(r());
						ConnectionFunction del = fns.UI(tf1, false);
						sjY.j(del != null);
						if (del != null && del.lw())
						{
							MappingSpec amb = this.FindSingleSourceTable(tf1, correlated, tables);
							if (amb != null && fns.dO(amb, tf1, false))
							{
								return new sni(false, tf1, parent, amb);
							}
							
							ConnectionFunction fnd = null;
							try
							{
								fnd = fns.dd(tn, 1, null);
							}
							catch (Exception)
							{
							}
							
							int argCnt = tf1.GetArguments().j();
							if (fnd == null || fnd.lR() > argCnt || fnd.le() < argCnt)
							{
								throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393220, "Statement clause with server-side function is not supported: " + CodeContext.N().bJ(tf1)));
							}
						}
						else if (IsStreamingWindow(tf1))
						{
							ret = sgv.j(tf1, parent);
							tf1 = ((sgv) ret).i();
						}
						
						if (IsStreamingWindow(tf1))
						{
							ret = sgv.j(tf1, parent);
							tf1 = ((sgv) ret).i();
						}
						else
						{
							ret = SelectExpression.CreateExpression(r(), tf1, adp, parent);
						}
					}
				}
				
				// Each argument is translated under ret and attached with ReplaceOperand(null,
				// ...), the call this class uses throughout to add a child.
				ListEnumerator<SchemaNode> argIter = tf1.GetArguments().N();
				try
				{
					while (argIter.MoveNext())
					{
						SchemaNode c = argIter.get_Current();
						IFieldValue pn = this.TranslateExpression(c, null, (IFieldSet)(isAggregateOrWindow ? null : ret), null, correlated, tables);
						ret.ReplaceOperand(null, pn);
					}
				}
				finally
				{
					if (argIter != null)
					{
						((IDisposable) argIter).Dispose();
					}
				}
				
				// The window is translated only after the arguments, and only for nodes that are
				// IValueScope; TranslateWindow attaches its scopes to that node.
				if (tf1.GetName() != null && (ret is IValueScope))
				{
					TranslateWindow(tf1.GetName(), (IValueScope) ret, tables);
				}
				
				return ret;
			}
			else
			{
				// A reference with a parent node is translated as that node under the reference's
				// alias. A ComputedColumn owned by a table whose v() starts with the nested-query
				// prefix becomes a NestedQueryColumn with ordinal 0; other named columns become
				// sQT nodes, passed through ResolveTableAlias when not computed and the owner
				// fails wd().
				SchemaNode bc = reference.GetParentNode();
				if (bc != null)
				{
					return this.TranslateExpression(bc, reference.GetAlias(), parent, null, correlated, tables);
				}
				else if (reference is NamedExpression)
				{
					MappingSpec swap = reference.GetOwner();
					if (reference is ComputedColumn && swap != null && swap.v() != null && swap.v().StartsWith("NESTED_QUERY_mq1234567890"))
					{
						return new QueryTranslator2.NestedQueryColumn(0, reference.GetName(), swap);
					}
					
					sQT je = new sQT(reference, parent, swap);
					if (!(reference is ComputedColumn))
					{
						if (swap != null && !swap.wd())
						{
							return this.ResolveTableAlias((ITableRow) je, tables);
						}
					}
					
					return je;
				}
				else
				{
					// Any other reference kind is rejected with the reference's name in the
					// message.
					throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393220, "Not supported clause: " + reference.GetName()));
				}
			}
		}
		
		/// <summary>
		/// Builds the predicate's expression node, then adds one operand: a comparison of the
		/// predicate's left side with its alias, NotLike when GetQualifiedName() is true and Like
		/// otherwise, translated as a condition under that node.
		/// </summary>
		private IFieldValue TranslateBinaryPredicate(NamedReference reference, IFieldSet parent, ValueList<MappingSpec> tables)
		{
			BinaryPredicate f = (BinaryPredicate) reference;
			ConfigSource fa1 = this.E().GetSettings();
			IFieldValue ds = SelectExpression.CreateExpression(r(), reference, fa1, parent);
			ComparisonExpression comparison = new ComparisonExpression(f.GetLeft(), f.GetQualifiedName() ? ComparisonOp.NotLike : ComparisonOp.Like, f.GetAlias());
			ColumnExpression st = (ColumnExpression) this.TranslateCondition(comparison, null, ds, null, false, tables);
			ds.ReplaceOperand(null, st);
			return ds;
		}
		
		/// <summary>
		/// Translates a window: the list from window.N() goes to TranslateAggregation as the
		/// grouping and the list from window.i().RV() as the ordering. Unless
		/// scope.IsPassThrough(), equal lists (same length, default directions, named references
		/// with the same name and owner name item by item) drop the ordering. Remaining ordering
		/// gets the grouping items prepended. The flag is overwritten: true unless both lists are
		/// empty.
		/// </summary>
		private void TranslateWindow(ColumnSource2 window, IValueScope scope, ValueList<MappingSpec> tables)
		{
			ColumnCollection<SchemaNode> po = window.N();
			ColumnCollection<OrderItem> oo = (ColumnCollection<OrderItem>) window.i().RV();
			if (!scope.IsPassThrough() && oo != null && oo.j() > 0 && po != null && po.j() == oo.j())
			{
				bool trivialWin = true;
				for (int i = 0; i < oo.j(); ++i)
				{
					OrderItem oe = oo.N(i);
					if (oe.u() != SortDirection.Default)
					{
						trivialWin = false;
						break;
					}
					
					SchemaNode em = po.N(i);
					SchemaNode eoord = oe.C();
					if (!(em is NamedReference) || !(eoord is NamedReference))
					{
						trivialWin = false;
						break;
					}
					
					NamedReference emc = (NamedReference) em;
					NamedReference eoc = (NamedReference) eoord;
					if (!IdentifierUtils.C(emc.GetName(), eoc.GetName()))
					{
						trivialWin = false;
						break;
					}
					
					if (!IdentifierUtils.C(emc.GetOwnerName(), eoc.GetOwnerName()))
					{
						trivialWin = false;
						break;
					}
				}
				
				// With grouping a and ordering a only, the ordering adds nothing, so it is dropped
				// and only the grouping is kept.
				if (trivialWin)
				{
					oo = null;
				}
			}
			
			if (oo != null && oo.j() > 0 && po != null)
			{
				// Runs backwards while inserting at 0, so the prepended items keep their order:
				// grouping a, b with ordering c gives a, b, c.
				for (int i = po.j() - 1; i >= 0; --i)
				{
					SchemaNode e = po.N(i);
					oo.i(0, new OrderItem(e, SortDirection.Default, true, true));
				}
			}
			
			hasPostAggregation = TranslateAggregation(po, oo, tables, null, scope, true);
		}
		
		/// <summary>
		/// Translates each argument with the routine's alias and no parent, then collects the
		/// tables they reference. Exactly one distinct table name returns that table; no referenced
		/// table with exactly one table in scope returns that table; anything else returns null.
		/// </summary>
		private MappingSpec FindSingleSourceTable(RoutineReference routine, bool correlated, ValueList<MappingSpec> tables)
		{
			LookupTable<string, MappingSpec> ambNames = new LookupTable<string, MappingSpec>();
			ListEnumerator<SchemaNode> argIter = routine.GetArguments().N();
			try
			{
				while (argIter.MoveNext())
				{
					SchemaNode g = argIter.get_Current();
					IFieldValue pn = this.TranslateExpression(g, routine.GetAlias(), null, null, correlated, tables);
					CollectReferencedTables(pn, ambNames);
				}
			}
			finally
			{
				if (argIter != null)
				{
					((IDisposable) argIter).Dispose();
				}
			}
			
			if (ambNames.JO() == 1)
			{
				foreach (MappingSpec u in ambNames.Jy())
				{
					return u;
				}
			}
			
			MappingSpec ret;
			if (ambNames.JO() == 0 && tables.lK() == 1)
			{
				ret = tables.RX(0);
			}
			else
			{
				ret = null;
			}
			
			return ret;
		}

		/// <summary>
		/// Walks the node tree depth-first; each ITableRow with a bm() whose v() is non-null and
		/// fails StringSlice.F against BoundColumnNode.cvb is recorded under the upper-cased v().
		/// </summary>
		private void CollectReferencedTables(IFieldSet node, LookupTable<string, MappingSpec> names)
		{
			if (node.GetChildren2() != null)
			{
				Enumerator2<IFieldValue> childIter = node.GetChildren2().M();
				try
				{
					while (childIter.MoveNext())
					{
						IFieldSet cl = childIter.get_Current();
						CollectReferencedTables(cl, names);
					}
				}
				finally
				{
					if (childIter != null)
					{
						((IDisposable) childIter).Dispose();
					}
				}
			}
			
			if (node is ITableRow)
			{
				MappingSpec u = ((ITableRow) node).bm();
				if (u != null)
				{
					string un = u.v();
					if (un != null && !StringSlice.F(un, BoundColumnNode.cvb))
					{
						names.j(un.ToUpper(), u);
					}
				}
			}
		}
	
		/// <summary>
		/// Translates condition nodes: logical nodes translate both sides under themselves,
		/// comparisons both operands, NOT its operand, and a ColumnOperand becomes a CorrelatedPlan
		/// over the outer columns its subquery uses. Any other kind is rejected.
		/// </summary>
		private IFieldValue TranslateCondition(TableRef condition, string alias, IFieldSet parent, Binding binding, bool correlated, ValueList<MappingSpec> tables)
		{
			if (condition is LogicalExpression)
			{
				LogicalExpression2 aes = new LogicalExpression2((LogicalExpression) condition, parent, binding, correlated);
				aes.L(this.TranslateExpression(((LogicalExpression) condition).o(), null, aes, null, correlated, tables));
				aes.t(this.TranslateExpression(((LogicalExpression) condition).s(), null, aes, null, correlated, tables));
				
				return aes;
			}
			else if (condition is ComparisonExpression)
			{
				ColumnExpression e = new ColumnExpression((ComparisonExpression) condition, parent, binding, correlated);
				SchemaNode vc = ((ComparisonExpression) condition).D();
				SchemaNode wc = ((ComparisonExpression) condition).L();
				// A one-sided comparison gets a boolean true literal for the missing side; with
				// both sides missing both stay null and TranslateExpression substitutes its
				// default literal.
				if (vc == null && wc != null)
				{
					vc = new RowMatch(LiteralKind.Boolean, "true");
				}
				
				if (wc == null && vc != null)
				{
					wc = new RowMatch(LiteralKind.Boolean, "true");
				}
				
				IFieldValue es = this.TranslateExpression(vc, null, e, null, correlated, tables);
				IFieldValue et = this.TranslateExpression(wc, null, e, null, correlated, tables);
				e.L(es);
				e.t(et);
				
				return e;
			}
			else if (condition is NotNode)
			{
				NegatedExpression c = new NegatedExpression((NotNode) condition, parent, binding, correlated);
				c.ReplaceOperand(null, this.TranslateExpression(((NotNode) condition).A(), null, c, binding, correlated, tables));
				return c;
			}
			else if (condition is ColumnOperand)
			{
				SourceItem os = ((ColumnOperand) condition).x();
				ValueList<SubQueryItem> cs = CollectCorrelatedColumns(os, tables);
				ColumnReference rs = new ColumnReference(os);
				IFieldValue ie = new CorrelatedPlan(cs, rs, alias, parent, correlated, connectionFactory, this.E());
				return ie;
			}
			else
			{
				throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393220, "Expression is not supported by condition clause: " + condition));
			}
		}

		/// <summary>
		/// Runs a child translator over the subquery against a fresh SqlHelper, then lists the rows
		/// the helper holds under each outer table name, each wrapped with that outer table. An
		/// outer table is skipped when the subquery has a table with the same lower-cased name and
		/// the same M(), since that one shadows it.
		/// </summary>
		private ValueList<SubQueryItem> CollectCorrelatedColumns(SourceItem source, ValueList<MappingSpec> tables)
		{
			QueryTranslator2 ac = new QueryTranslator2(this.E(), connectionFactory, source, null);
			SqlHelper qs = new SqlHelper(this.E());
			qs.v();
			ac.r((IQueryPlan) qs);
			ValueList<SubQueryItem> re = new ValueList<SubQueryItem>();
			LookupTable<string, MappingSpec> namesInClause = new LookupTable<string, MappingSpec>();
			CollectTableNames(source.GetIdentifier(), namesInClause);
			ValueList<MappingSpec> fannc = FlattenTables(tables);
			Enumerator2<MappingSpec> tableIter = fannc.M();
			try
			{
				while (tableIter.MoveNext())
				{
					MappingSpec un = tableIter.get_Current();
					string uname = un.v();
					if (!IdentifierUtils.j(uname))
					{
						uname = uname.ToLower();
					}
					
					// Shadowing needs both checks: an outer table named t is skipped only if the
					// subquery's t also has an equal M(); a same-named table with a different M()
					// still contributes its rows.
					if (namesInClause.ContainsKey(uname))
					{
						MappingSpec csun = namesInClause.t(uname);
						if (IdentifierUtils.C(un.M(), csun.M()))
						{
							continue;
						}
					}
					
					ValueList<ITableRow> ds = qs.JS(un.v());
					Enumerator2<ITableRow> rowIter = ds.M();
					try
					{
						while (rowIter.MoveNext())
						{
							ITableRow d = rowIter.get_Current();
							re.Add(new SubQueryItem(d, un));
						}
					}
					finally
					{
						if (rowIter != null)
						{
							((IDisposable) rowIter).Dispose();
						}
					}
				}
			}
			finally
			{
				if (tableIter != null)
				{
					((IDisposable) tableIter).Dispose();
				}
			}
			
			return re;
		}
		
		/// <summary>
		/// Gives every select subquery without an identifier the "#dummy" name, recursing through
		/// both sides of a binary node.
		/// </summary>
		private void EnsureSubqueryAlias(SourceItem source)
		{
			if (source is SelectStatement2)
			{
				if (source.GetIdentifier() == null)
				{
					source.SetIdentifier(MappingSpec.P("#dummy").v());
				}
			}
			else if (source is BinaryOperatorNode)
			{
				EnsureSubqueryAlias(((BinaryOperatorNode) source).A());
				EnsureSubqueryAlias(((BinaryOperatorNode) source).G());
			}
		}

		/// <summary>
		/// Dispatches on node kind; a null expression becomes the literal built from
		/// LiteralValue.k(), so callers may pass missing operands.
		/// </summary>
		private IFieldValue TranslateExpression(SchemaNode expression, string alias, IFieldSet parent, Binding binding, bool correlated, ValueList<MappingSpec> tables)
		{
			if (expression == null)
			{
				expression = new RowMatch(LiteralValue.k());
			}
			
			if (expression is NamedReference)
			{
				return this.TranslateReference((NamedReference) expression, parent, correlated, tables);
			}
			else if (expression is TableRef)
			{
				return this.TranslateCondition((TableRef) expression, alias, parent, binding, correlated, tables);
			}
			else if (expression is jQs)
			{
				// A jQs node is turned into a string literal from its N() text and bound like any
				// other literal.
				RowMatch ci = new RowMatch(LiteralKind.String, ((jQs) expression).N());
				return new ColumnBinding(ci, parent, alias);
			}
			else if (expression is RowMatch)
			{
				return new ColumnBinding((RowMatch) expression, parent, alias);
			}
			else if (expression is ColumnPair)
			{
				return this.TranslateColumnPair((ColumnPair) expression, alias, parent, correlated, tables);
			}
			else
			{
				// A subquery under a ColumnExpression whose F() is true becomes a key-list
				// criterion, the partitioned form when the subquery defines more than one column.
				// Otherwise it becomes a CollectableNode when it uses no outer columns, or a
				// ScalarSubQueryPlan that gets needCx true only when there is a parent.
				if (expression is ColumnReference)
				{
					SourceItem xs = ((ColumnReference) expression).i();
					if (xs is SelectStatement2 || xs is BinaryOperatorNode)
					{
						EnsureSubqueryAlias(xs);
						bool pgbb = parent != null && parent is ColumnExpression && ((ColumnExpression) parent).F();
						if (pgbb)
						{
							ISqlContext ph = this.E().GetStatement();
							KeyListCriteria.SlicingOptimizer fo = new KeyListCriteria.SlicingOptimizer(ph, tables);
							int cols = xs.GetDefinitionColumns().j();
							return cols == 1 ? new KeyListCriteria((ColumnReference) expression, alias, (ColumnExpression) parent, correlated, connectionFactory, this.E(), fo) : new PartitionedKeyListCriteria((ColumnReference) expression, alias, (ColumnExpression) parent, correlated, connectionFactory, this.E(), fo, cols);
						}
						else
						{
							ValueList<SubQueryItem> cs = CollectCorrelatedColumns(xs, tables);
							if (cs == null || cs.lK() == 0)
							{
								return new CollectableNode((ColumnReference) expression, alias, parent, correlated, connectionFactory, E());
							}
							else
							{
								bool needCx = parent != null;
								return new ScalarSubQueryPlan(needCx, cs, (ColumnReference) expression, alias, parent, correlated, connectionFactory, E());
							}
						}
					}
				}
				
				// A ColumnReference whose source is neither a select nor a binary node also
				// reaches this check and, not being an array, the error below.
				if (expression is ArrayExpression)
				{
					return this.TranslateArray((ArrayExpression) expression, alias, parent, binding, correlated, tables);
				}
				
				throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393220, "Expression is not supported: " + expression));
			}
		}
		
		/// <summary>
		/// Builds a SubqueryInCriteria and attaches each item translated under it, in array order.
		/// </summary>
		private IFieldValue TranslateArray(ArrayExpression array, string alias, IFieldSet parent, Binding binding, bool correlated, ValueList<MappingSpec> tables)
		{
			SchemaNode[] lits = array.GetItems();
			SubqueryInCriteria dy = new SubqueryInCriteria(parent, array);
			foreach (SchemaNode z in lits)
			{
				dy.ReplaceOperand(null, this.TranslateExpression(z, alias, dy, binding, correlated, tables));
			}
			
			return dy;
		}

		/// <summary>
		/// Rewritten as an EXPR routine with a string literal from pair.N(), then pair.t() and
		/// pair.D(), so it goes through the routine path of TranslateReference.
		/// </summary>
		private IFieldValue TranslateColumnPair(ColumnPair pair, string alias, IFieldSet parent, bool correlated, ValueList<MappingSpec> tables)
		{
			ColumnCollection<SchemaNode> range = new ColumnCollection<SchemaNode>();
			range.Add(new RowMatch(LiteralKind.String, pair.N()));
			range.Add(pair.t());
			range.Add(pair.D());
			return this.TranslateReference(new RoutineReference("EXPR", alias, range), parent, correlated, tables);
		}
		
		/// <summary>
		/// Returns the ITableRow leaves of a tree, children before their node; a CorrelatedPlan
		/// contributes its children but not itself. With a select list, ORDER BY positions and
		/// matching aliases are replaced in the tree by the translated select item, whose columns
		/// are returned instead. A null node yields an empty list.
		/// </summary>
		protected ValueList<ITableRow> ExpandNodeColumns(IFieldSet node, ColumnCollection<NamedReference> selectList, Binding binding, bool correlated, ValueList<MappingSpec> tables)
		{
			ValueList<ITableRow> ret = new ValueList<ITableRow>();
			if (node == null)
			{
				return ret;
			}
			else
			{
				ValueList<IFieldValue> gch = node.GetChildren2();
				if (gch != null)
				{
					// The children are copied to an array first, because the recursion may call
					// ReplaceOperand on an owner and change the list being walked.
					IFieldValue[] children = gch.D(typeof(IFieldValue));
					for (int n = 0; n < children.Length; ++n)
					{
						IFieldValue wch = children[n];
						ret.N(this.ExpandNodeColumns((IFieldSet) wch, selectList, binding, correlated, tables));
					}
				}
				
				if (node is ITableRow && !(node is CorrelatedPlan))
				{
					ITableRow item = (ITableRow) node;
					int ci = -1;
					// A constant number directly below a root is read as a 1-based select
					// position: with three select items, position 2 becomes index 1, while 0 or 4
					// raise the out-of-range error.
					if (selectList != null && item.IV() && item.IsConstant())
					{
						IFieldSet st = item.wS();
						if (st != null && st.wS() == null)
						{
							SchemaNode op = item.bc();
							if (op != null && op.HasValue())
							{
								LiteralValue orderPp = op.GetSqlValue();
								if (orderPp != null && orderPp.r() == LiteralKind.Number)
								{
									ci = orderPp.N(-1);
								}
							}
						}
						
						if (ci >= 0)
						{
							if (ci == 0 || ci > selectList.j())
							{
								throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "The ORDER BY position number " + ci + " is out of range of the number of items in the select list."));
							}
							
							ci--;
						}
					}
					
					// Without a position, only nodes passing IV(), IT() or HasSideEffects() are
					// matched against select aliases.
					if (ci < 0 && (item.IV() || item.IT() || item.HasSideEffects()))
					{
						ci = this.FindSelectIndex(item, selectList);
					}
					
					if (ci >= 0)
					{
						NamedReference c = selectList.N(ci);
						IFieldSet owner = node.wS();
						IFieldValue ctsp = this.TranslateExpression(c, c.GetAlias(), owner, binding, correlated, tables);
						if (owner != null)
						{
							owner.ReplaceOperand(item, ctsp);
						}
						
						// The replacement is expanded with a null select list, so FindSelectIndex
						// returns -1 and its columns are not substituted a second time.
						return this.ExpandNodeColumns((IFieldSet) ctsp, null, binding, correlated, tables);
					}
					
					ret.Add(item);
				}
				
				return ret;
			}
		}
		
		private MappingSpec ResolveTargetBinding(DbObject statement, MappingSpec table)
		{
			MappingSpec ret = ResolveBinding(statement, table);
			return ret;
		}

		/// <summary>
		/// Feeds the three virtual getters into TranslateAggregation and passes the current flag
		/// in, so a true set by a window translated earlier survives.
		/// </summary>
		private void TranslateGroupingAndOrdering(DbObject statement, ValueList<MappingSpec> tables)
		{
			hasPostAggregation = TranslateAggregation(this.GetAggregateSources(statement), this.GetSortItems(statement), tables, GetProjection(statement), null, hasPostAggregation);
		}
		
		private ColumnCollection<SchemaNode> GetAggregateSources(DbObject statement)
		{
			ColumnCollection<SchemaNode> ret = GetRowSource(statement);
			return ret;
		}
		
		private ColumnCollection<OrderItem> GetSortItems(DbObject statement)
		{
			ColumnCollection<OrderItem> ret = this.GetJoinBindings(statement);
			return ret;
		}
		
		private ColumnCollection<NamedReference> GetProjection(DbObject statement)
		{
			ColumnCollection<NamedReference> ret = GetColumnOrder(statement);
			return ret;
		}
		
		private void TranslateTarget(DbObject statement, ValueList<MappingSpec> tables)
		{
			ApplyTarget(statement, tables);
		}
		
		private void ApplyOutput(DbObject statement, IQueryPlan plan)
		{
			this.ApplyOutputSettings(statement, plan);
		}

		/// <summary>
		/// Skipped for an empty list; the default ExpandChain requires exactly one starting table.
		/// </summary>
		private void ExpandSources(ValueList<MappingSpec> tables)
		{
			if (tables.lK() > 0)
			{
				this.ExpandChain(tables);
			}
		}

		private void TranslateNested(IQueryPlan plan, ValueList<MappingSpec> tables)
		{
			TranslateNestedSources(plan, tables);
		}

		private void CollectSpecs(IQueryPlan plan, ValueList<MappingSpec> tables)
		{
			// The list stays null when no table contributes a spec, and plan.fK receives that
			// null.
			ValueList<IFileEntry> ls = this.CollectOrderSpecs(tables, null);
			plan.fK(ls);
		}

		private void TranslateSelect(DbObject statement, ValueList<MappingSpec> tables)
		{
			TranslateProjection(statement.GetDefinitionColumns(), tables);
		}
		
		/// <summary>
		/// True when any node up the wS() chain passes IsOrdered().
		/// </summary>
		private bool HasAggregateAncestor(ITableRow column)
		{
			IFieldSet sp = column.wS();
			while (sp != null)
			{
				if (sp.IsOrdered())
				{
					return true;
				}
				
				sp = sp.wS();
			}
			
			return false;
		}

		/// <summary>
		/// Finds the select item whose alias equals the column's IU(). If the column has a table,
		/// an item whose owner names that same table wins at once, an item owned by another table
		/// is skipped, and an item without an owner name counts only as a NamedExpression. IT()
		/// columns skip constants and items accepted by GroupByChecker.q, as do columns under an
		/// IsOrdered() ancestor. A second ordinary match raises an ambiguity error; the result is
		/// the table match, else the first match, else -1.
		/// </summary>
		private int FindSelectIndex(ITableRow column, ColumnCollection<NamedReference> selectList)
		{
			if (selectList == null)
			{
				return -1;
			}
			else
			{
				string cn = column.IU();
				MappingSpec tu = column.bm();
				string tn = tu == null ? null : tu.v();
				int ret = -1, firstMatch = -1;
				int idx = -1;
				ListEnumerator<NamedReference> selectIter = selectList.N();
				try
				{
					while (selectIter.MoveNext())
					{
						NamedReference qc = selectIter.get_Current();
						idx++;
						if (IdentifierUtils.C(cn, qc.GetAlias()))
						{
							if (tn != null)
							{
								MappingSpec qu = qc.GetOwner();
								if (qu != null)
								{
									string tqc = qu.v();
									if (!IdentifierUtils.j(tqc))
									{
										if (!IdentifierUtils.C(tqc, tn))
										{
											continue;
										}
										
										ret = idx;
										break;
									}
								}
								
								if (!(qc is NamedExpression))
								{
									continue;
								}
							}
							
							if (column.IT())
							{
								if (qc is ConstNode)
								{
									continue;
								}
								
								if (GroupByChecker.q(qc))
								{
									continue;
								}
							}
							
							if (HasAggregateAncestor(column) && GroupByChecker.q(qc))
							{
								continue;
							}
							
							if (firstMatch >= 0)
							{
								// Two select items aliased a and a column with IU() a and no table
								// reach here on the second item.
								ThrowAmbiguousColumn(cn, tu);
							}
							
							firstMatch = idx;
						}
					}
				}
				finally
				{
					if (selectIter != null)
					{
						((IDisposable) selectIter).Dispose();
					}
				}
				
				return ret != -1 ? ret : firstMatch;
			}
		}
		
		/// <summary>
		/// Translates the ordering into a sort scope and the grouping into a grouping scope,
		/// binding their columns, and returns whether post-aggregation is needed. Both lists empty
		/// returns false at once; an empty grouping forces the result to true. Under a window the
		/// scopes are attached to that scope at the end.
		/// </summary>
		private bool TranslateAggregation(ColumnCollection<SchemaNode> groupBy, ColumnCollection<OrderItem> orderBy, ValueList<MappingSpec> tables, ColumnCollection<NamedReference> selectList, IValueScope scope, bool postAggregation)
		{
			bool useAgg = groupBy == null || groupBy.j() == 0;
			bool useSort = orderBy == null || orderBy.j() == 0;
			if (useAgg && useSort)
			{
				return false;
			}
			
			postAggregation = postAggregation ? true : useAgg;
			ValueList<ITableRow> havePostProj = null;
			WindowSortSpec haveSortScope = null;
			LookupTable<IFieldSet, OrderItem> havePostSorts = null;
			bool havePostAgg = postAggregation;
			if (orderBy != null && orderBy.j() > 0)
			{
				// Each translated sort node is mapped to its OrderItem in the key map shared with
				// the sort scope.
				havePostSorts = new LookupTable<IFieldSet, OrderItem>();
				haveSortScope = new WindowSortSpec(null, orderBy, scope);
				haveSortScope.SetKeyMap(havePostSorts);
				ListEnumerator<OrderItem> sortIter = orderBy.N();
				try
				{
					while (sortIter.MoveNext())
					{
						OrderItem os = sortIter.get_Current();
						IFieldValue v = this.TranslateExpression(os.C(), null, (IFieldSet) haveSortScope, null, false, tables);
						haveSortScope.ReplaceOperand(null, v);
						havePostSorts.j(v, os);
					}
				}
				finally
				{
					if (sortIter != null)
					{
						((IDisposable) sortIter).Dispose();
					}
				}
				
				// The first expansion substitutes select aliases and positions and binds the
				// result; the second, with no select list, sees the final columns so aggregates or
				// batching columns in the ordering can set the flag.
				havePostProj = this.ExpandNodeColumns((IFieldSet) haveSortScope, selectList, null, false, tables);
				Enumerator2<ITableRow> projIter = havePostProj.M();
				try
				{
					while (projIter.MoveNext())
					{
						ITableRow d = projIter.get_Current();
						this.BindColumn(d, tables);
					}
				}
				finally
				{
					if (projIter != null)
					{
						((IDisposable) projIter).Dispose();
					}
				}
				
				havePostProj = this.ExpandNodeColumns((IFieldSet) haveSortScope, (ColumnCollection<NamedReference>) null, null, false, tables);
				projIter = havePostProj.M();
				try
				{
					while (projIter.MoveNext())
					{
						ITableRow hh = projIter.get_Current();
						if (hh.IsOrdered() || hh.SupportsBatching())
						{
							havePostAgg = true;
							break;
						}
					}
				}
				finally
				{
					if (projIter != null)
					{
						((IDisposable) projIter).Dispose();
					}
				}
			}
			
			ValueList<ITableRow> haveAggProj = null;
			WindowSortSpec haveAggScope = null;
			if (groupBy != null && groupBy.j() > 0)
			{
				// The grouping scope takes the ordering as well only when no post-aggregation is
				// needed.
				haveAggScope = new WindowSortSpec(groupBy, havePostAgg ? null : orderBy, scope);
				ListEnumerator<SchemaNode> aggIter = groupBy.N();
				try
				{
					while (aggIter.MoveNext())
					{
						SchemaNode a = aggIter.get_Current();
						IFieldValue da = this.TranslateExpression(a, null, (IFieldSet) haveAggScope, null, false, tables);
						haveAggScope.ReplaceOperand(null, da);
					}
				}
				finally
				{
					if (aggIter != null)
					{
						((IDisposable) aggIter).Dispose();
					}
				}
				
				haveAggProj = this.ExpandNodeColumns((IFieldSet) haveAggScope, selectList, null, false, tables);
				Enumerator2<ITableRow> projIter = haveAggProj.M();
				try
				{
					while (projIter.MoveNext())
					{
						ITableRow h = projIter.get_Current();
						this.BindColumn(h, tables);
					}
				}
				finally
				{
					if (projIter != null)
					{
						((IDisposable) projIter).Dispose();
					}
				}
				
				haveAggProj = this.ExpandNodeColumns((IFieldSet) haveAggScope, (ColumnCollection<NamedReference>) null, null, false, tables);
			}
			
			// At top level, each sort item equal (pc) to a grouping item moves that item to the
			// front, leaves the sort scope and has its columns unregistered. Working from the last
			// sort item: GROUP BY a, b ORDER BY b, a moves a, then b, giving grouping order b, a
			// and an empty sort scope. The first sort item without a match sets the flag and stops
			// the loop.
			if (scope == null && !havePostAgg && havePostProj != null && haveAggProj != null)
			{
				ValueList<IFieldValue> hop = haveSortScope.GetChildren2();
				ValueList<IFieldValue> hap = haveAggScope.GetChildren2();
				for (int i = hop.lK() - 1; i >= 0; --i)
				{
					IFieldValue oh = hop.RX(i);
					bool sameCol = false;
					for (int j = 0; j < hap.lK(); ++j)
					{
						IFieldValue rh = hap.RX(j);
						if (oh.pc(rh, this.E()))
						{
							haveAggScope.MoveToFront(rh);
							Enumerator2<ITableRow> nodeIter = this.ExpandNodeColumns((IFieldSet) oh, null, null, false, tables).M();
							try
							{
								while (nodeIter.MoveNext())
								{
									ITableRow hn = nodeIter.get_Current();
									this.columns.RemoveColumn(hn);
								}
							}
							finally
							{
								if (nodeIter != null)
								{
									((IDisposable) nodeIter).Dispose();
								}
							}
							
							haveSortScope.RemoveItem(oh);
							sameCol = true;
							break;
						}
					}
					
					if (!sameCol)
					{
						havePostAgg = true;
						break;
					}
				}
			}
			
			if (scope != null)
			{
				if (haveAggScope != null)
				{
					scope.ReplaceOperand(null, haveAggScope);
				}
				
				if (haveSortScope != null)
				{
					scope.ReplaceOperand(null, haveSortScope);
				}
			}
			
			return havePostAgg;
		}

		/// <summary>
		/// Translates a condition, expands its leaves with optional alias substitution and binds
		/// every leaf to the tables; a null condition does nothing.
		/// </summary>
		private void TranslateFilter(TableRef condition, ValueList<MappingSpec> tables, Binding binding, bool correlated, ColumnCollection<NamedReference> selectList)
		{
			if (condition == null)
			{
				return;
			}
			
			IFieldSet sp = this.TranslateExpression((SchemaNode) condition, null, null, binding, correlated, tables);
			ValueList<ITableRow> vsp = this.ExpandNodeColumns(sp, selectList, binding, correlated, tables);
			Enumerator2<ITableRow> rowIter = vsp.M();
			try
			{
				while (rowIter.MoveNext())
				{
					ITableRow d = rowIter.get_Current();
					this.BindColumn(d, tables);
				}
			}
			finally
			{
				if (rowIter != null)
				{
					((IDisposable) rowIter).Dispose();
				}
			}
		}
		
		/// <summary>
		/// Sorts every registered column into sets and checks them. IT() columns, which raise the
		/// GROUP BY aggregate error when IsOrdered(), form the grouped set; IV() columns are
		/// checked as ORDER BY; other non-aggregate, non-constant columns go to the SELECT list set
		/// (non-leaf, by top node) or to the HAVING set (leaf with side effects). Batching columns
		/// are left out. SELECT list and ORDER BY are checked only when some column is an aggregate
		/// or something is grouped; HAVING is always checked.
		/// </summary>
		private static void ValidateGrouping(KeyMapBase<string, ITransactionLog> groups, IExecutionContext context)
		{
			bool cAnyAgg = false;
			HashSet<IFieldValue> cSel = new HashSet<IFieldValue>();
			HashSet<IFieldValue> cSelOp = new HashSet<IFieldValue>();
			HashSet<IFieldValue> cOrd = new HashSet<IFieldValue>();
			HashSet<IFieldValue> cGrp = new HashSet<IFieldValue>();
			foreach (ITransactionLog csi in groups.Values)
			{
				Enumerator2<ITableRow> rowIter = csi.AsList().M();
				try
				{
					while (rowIter.MoveNext())
					{
						ITableRow p = rowIter.get_Current();
						if (p.IsOrdered())
						{
							cAnyAgg = true;
						}
						
						// A star is rejected when it is a leaf or an IT() column, and under an
						// aggregate when the topmost node is IsOrdered() and its Iw() is false.
						if (IdentifierUtils.C(p.ba(), "*"))
						{
							if (p.IsLeaf() || p.IT())
							{
								ThrowStarNotAllowed(p);
							}
							
							if (p.IsOrdered())
							{
								IFieldSet cr = p;
								while (cr.wS() != null)
								{
									cr = cr.wS();
								}
								
								if (cr.IsOrdered() && !((IFieldCollection) cr).Iw())
								{
									ThrowStarNotAllowed(p);
								}
							}
						}
						
						if (p.IT())
						{
							if (p.IsOrdered())
							{
								throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Cannot use an aggregate in GROUP BY clause"));
							}
							
							if (!p.SupportsBatching())
								AddTopLevelNode(p, cSelOp, false);
						}
						else if (p.IV())
						{
							if (!p.SupportsBatching())
								AddTopLevelNode(p, cOrd, false);
						}
						else if (!p.IsOrdered() && !p.IsConstant() && !IsSingleSourceFunction(p))
						{
							if (!p.IsLeaf())
							{
								if (!IsOptionalColumn(p))
								{
									AddTopLevelNode(p, cSel, true);
								}
							}
							else if (p.HasSideEffects())
							{
								AddTopLevelNode(p, cGrp, false);
							}
						}
					}
				}
				finally
				{
					if (rowIter != null)
					{
						((IDisposable) rowIter).Dispose();
					}
				}
			}
			
			if (cAnyAgg || cSelOp.Count > 0)
			{
				CheckGrouped(ExpandStarColumns(cSel, context), cSelOp, "SELECT list", context);
				CheckGrouped(cOrd, cSelOp, "ORDER BY", context);
			}
			
			CheckGrouped(cGrp, cSelOp, "HAVING", context);
		}
		
		private static bool IsSingleSourceFunction(ITableRow column)
		{
			return column is sni && ((sni) column).W();
		}
		
		private static bool IsOptionalColumn(ITableRow column)
		{
			return column is BoundColumnNode && ((BoundColumnNode) column).r();
		}
		
		/// <summary>
		/// Returns the input set unless a star bound to a table with resolvable columns is found;
		/// only then a copy is made in which each such star is replaced by one sQT per column.
		/// Columns come from the subquery for wc() tables or from the settings' Kd descriptors for
		/// tables passing wL() and failing wj() and wa(). Unresolvable stars stay.
		/// </summary>
		private static HashSet<IFieldValue> ExpandStarColumns(HashSet<IFieldValue> set, IExecutionContext context)
		{
			HashSet<IFieldValue> sel = null;
			foreach (IFieldValue ocl in set)
			{
				if (!(ocl is ITableRow))
				{
					continue;
				}
				
				ITableRow p = (ITableRow) ocl;
				if (!IdentifierUtils.C(p.ba(), "*"))
				{
					continue;
				}
				
				MappingSpec tum = p.bm();
				if (tum == null)
				{
					continue;
				}
				
				ValueList<BoundColumnNode> sis = null;
				if (tum.wc())
				{
					SourceItem sub = tum.k();
					if (sub is SelectStatement2)
					{
						sis = GetSubqueryColumns((SelectStatement2) sub, tum, context);
					}
				}
				else if (tum.wL() && !tum.wj() && !tum.wa())
				{
					ColumnDescriptor[] mcommon = context.GetSettings().Kd(tum.j(), tum.L(), tum.M());
					if (mcommon != null && mcommon.Length > 0)
					{
						sis = new ValueList<BoundColumnNode>();
						for (int n = 0; n < mcommon.Length; ++n)
						{
							ColumnDescriptor mc = mcommon[n];
							sis.Add(new sQT(mc.GetNativeTypeName(), tum));
						}
					}
				}
				
				if (sis == null)
				{
					continue;
				}
				
				if (sel == null)
				{
					sel = new HashSet<IFieldValue>();
					foreach (IFieldValue sc in set)
					{
						sel.Add(sc);
					}
				}
				
				sel.Remove(ocl);
				Enumerator2<BoundColumnNode> columnIter = sis.M();
				try
				{
					while (columnIter.MoveNext())
					{
						BoundColumnNode si = columnIter.get_Current();
						sel.Add((IFieldValue) si);
					}
				}
				finally
				{
					if (columnIter != null)
					{
						((IDisposable) columnIter).Dispose();
					}
				}
			}
			
			return sel == null ? set : sel;
		}

		/// <summary>
		/// Names the columns a subquery exposes to table. A ComputedColumn item expands through its
		/// owner via GetTableColumns; one that cannot be resolved makes the whole result null.
		/// Other items use their alias, or the name when IdentifierUtils.j holds for the alias, and
		/// are skipped when that also holds for the name. Duplicates raise an ambiguity error, and
		/// an empty result becomes null.
		/// </summary>
		private static ValueList<BoundColumnNode> GetSubqueryColumns(SelectStatement2 select, MappingSpec table, IExecutionContext context)
		{
			ColumnCollection<NamedReference> cur = select.GetDefinitionColumns();
			if (cur == null)
			{
				return null;
			}
			
			ValueList<BoundColumnNode> si = new ValueList<BoundColumnNode>();
			ListEnumerator<NamedReference> columnIter = cur.N();
			try
			{
				while (columnIter.MoveNext())
				{
					NamedReference ic = columnIter.get_Current();
					if (ic is ComputedColumn)
					{
						MappingSpec ss = ic.GetOwner();
						if (ss == null)
						{
							return null;
						}
						
						ValueList<BoundColumnNode> rs = GetTableColumns(ss, table, context);
						if (rs == null)
						{
							return null;
						}
						
						Enumerator2<BoundColumnNode> resultIter = rs.M();
						try
						{
							while (resultIter.MoveNext())
							{
								BoundColumnNode r = resultIter.get_Current();
								si.Add(r);
							}
						}
						finally
						{
							if (resultIter != null)
							{
								((IDisposable) resultIter).Dispose();
							}
						}
					}
					else
					{
						string sn = ic.GetAlias();
						if (IdentifierUtils.j(sn))
						{
							sn = ic.GetName();
						}
						
						if (!IdentifierUtils.j(sn))
						{
							si.Add(new sQT(sn, table));
						}
					}
				}
			}
			finally
			{
				if (columnIter != null)
				{
					((IDisposable) columnIter).Dispose();
				}
			}
			
			CheckDuplicateColumns(si);
			return si.get_Count() == 0 ? null : si;
		}
		
		/// <summary>
		/// Same two column sources as ExpandStarColumns, but the new nodes are bound to table
		/// rather than to source, so nested subquery columns surface under the outer alias.
		/// </summary>
		private static ValueList<BoundColumnNode> GetTableColumns(MappingSpec source, MappingSpec table, IExecutionContext context)
		{
			if (source.wc())
			{
				SourceItem sub = source.k();
				if (sub is SelectStatement2)
				{
					return GetSubqueryColumns((SelectStatement2) sub, table, context);
				}
			}
			else if (source.wL() && !source.wj() && !source.wa())
			{
				ColumnDescriptor[] mcommon = context.GetSettings().Kd(source.j(), source.L(), source.M());
				if (mcommon != null && mcommon.Length > 0)
				{
					ValueList<BoundColumnNode> si = new ValueList<BoundColumnNode>();
					for (int n = 0; n < mcommon.Length; ++n)
					{
						ColumnDescriptor mc = mcommon[n];
						si.Add(new sQT(mc.GetNativeTypeName(), table));
					}
					return si;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Compares each name with every earlier one through IdentifierUtils.C; names for which
		/// IdentifierUtils.j holds are skipped. Two items both named id raise the ambiguity error
		/// for id.
		/// </summary>
		private static void CheckDuplicateColumns(ValueList<BoundColumnNode> list)
		{
			if (list == null)
			{
				return;
			}
			
			ValueList<string> seen = new ValueList<string>();
			Enumerator2<BoundColumnNode> columnIter = list.M();
			try
			{
				while (columnIter.MoveNext())
				{
					BoundColumnNode o = columnIter.get_Current();
					string n = o.ba();
					if (IdentifierUtils.j(n))
					{
						continue;
					}
					
					Enumerator2<string> seenIter = seen.M();
					try
					{
						while (seenIter.MoveNext())
						{
							string e = seenIter.get_Current();
							if (IdentifierUtils.C(e, n))
							{
								ThrowAmbiguousColumn(n, o.bm());
							}
						}
					}
					finally
					{
						if (seenIter != null)
						{
							((IDisposable) seenIter).Dispose();
						}
					}
					
					seen.Add(n);
				}
			}
			finally
			{
				if (columnIter != null)
				{
					((IDisposable) columnIter).Dispose();
				}
			}
		}

		/// <summary>
		/// Climbs from the column while the current node is an IFieldValue with a wS() parent. For
		/// column c in expression e under root r: topLevel false adds e, topLevel true adds r. With
		/// topLevel, meeting a SubQueryItem on the way adds nothing.
		/// </summary>
		private static void AddTopLevelNode(ITableRow column, HashSet<IFieldValue> set, bool topLevel)
		{
			IFieldValue key = (IFieldValue) column;
			IFieldSet tgt = (IFieldSet) key;
			while (tgt is IFieldValue && tgt.wS() != null)
			{
				key = (IFieldValue) tgt;
				tgt = tgt.wS();
				if (topLevel && (tgt is SubQueryItem))
				{
					return;
				}
			}
			
			set.Add(topLevel && tgt is IFieldValue ? (IFieldValue) tgt : key);
		}

		/// <summary>
		/// Aggregates and batching items pass; for any other item FindGroupedAncestor returns the
		/// part not covered by the grouped set, and the error names that part plus the whole item
		/// when they differ.
		/// </summary>
		private static void CheckGrouped(HashSet<IFieldValue> items, HashSet<IFieldValue> grouped, string clause, IExecutionContext context)
		{
			foreach (IFieldValue hi in items)
			{
				if (hi.IsOrdered() || hi.SupportsBatching())
				{
					continue;
				}
				
				IFieldSet hd = FindGroupedAncestor((IFieldSet) hi, grouped, context);
				if (hd != null)
				{
					ThrowNotInGroupBy(hd.wf(), hi == hd ? "" : hi.wf(), clause);
				}
			}
		}
		
		/// <summary>
		/// Returns null when node equals (pc) a grouped item or its parent is a SubQueryPlanBase.
		/// Otherwise constant and aggregate children are skipped and the rest are searched,
		/// returning the first uncovered part found. A node without a child list is itself
		/// uncovered. With grouped {a}, the item a + b returns b.
		/// </summary>
		internal static IFieldSet FindGroupedAncestor(IFieldSet node, HashSet<IFieldValue> grouped, IExecutionContext context)
		{
			foreach (IFieldValue hi in grouped)
			{
				if (node.pc(hi, context))
				{
					return null;
				}
			}
			
			if (node.wS() is SubQueryPlanBase)
			{
				return null;
			}
			
			ValueList<IFieldValue> ic = node.GetChildren2();
			if (ic != null)
			{
				Enumerator2<IFieldValue> childIter = ic.M();
				try
				{
					while (childIter.MoveNext())
					{
						IFieldValue ih = childIter.get_Current();
						if (ih.IsConstant())
						{
							continue;
						}
						
						if (ih.IsOrdered())
						{
							continue;
						}
						
						IFieldSet bend = FindGroupedAncestor(ih, grouped, context);
						if (bend != null)
						{
							return bend;
						}
					}
				}
				finally
				{
					if (childIter != null)
					{
						((IDisposable) childIter).Dispose();
					}
				}
				
				return null;
			}
			
			return node;
		}
		
		/// <summary>
		/// The registry caches the groups, so the two calls in FinalizeOutput build them once.
		/// </summary>
		private KeyMapBase<string, ITransactionLog> GetColumnGroups()
		{
			KeyMapBase<string, ITransactionLog> ret = this.columns.BuildColumnGroups();
			return ret;
		}
		
		/// <summary>
		/// Adds one bound of a slicing restriction to the condition: the lower bound as
		/// GetRestrictionName() &gt;= left node, the upper bound as GetUnit() &lt; right node. A
		/// missing node leaves the condition unchanged. The literal kind depends on sE(): 0 gives
		/// 6, 1 gives 5, anything else 17. The literal is also handed to the restriction with
		/// AddItem.
		/// </summary>
		private TableRef AddSlicingBound(TableRef where, SlicingRestriction restriction, bool lower)
		{
			DateTimeParameterValue jk = lower ? restriction.GetLeftNode() : restriction.GetRightNode();
			if (jk == null)
			{
				return where;
			}
			
			string boundName;
			ComparisonOp dt;
			if (lower)
			{
				boundName = restriction.GetRestrictionName();
				dt = ComparisonOp.GreaterOrEqual;
			}
			else
			{
				boundName = restriction.GetUnit();
				dt = ComparisonOp.LessThan;
			}
			
			MappingSpec tu = restriction.GetSlicer();
			int jt = jk.sE();
			int lit;
			switch (jt)
			{
				case 0:
				{
					lit = 6;
					break;
				}
				
				case 1:
				{
					lit = 5;
					break;
				}
				
				default:
				{
					lit = 17;
					break;
				}
			}
			
			RowMatch cit = new RowMatch(new LiteralValue(lit, jk, null));
			ComparisonExpression set = new ComparisonExpression(new NamedExpression(tu, boundName), dt, new ConstNode(cit));
			restriction.AddItem(cit);
			TableRef ret;
			// An existing condition W becomes W AND bound, so two calls give (W AND name >= L) AND
			// unit < R, a half-open range.
			if (where != null)
			{
				ret = new LogicalExpression(where, LogicalOperator.And, set);
			}
			else
			{
				ret = set;
			}
			
			return ret;
		}

		/// <summary>
		/// Adds both bounds for every restriction the context lists; a null list leaves the
		/// condition untouched.
		/// </summary>
		private TableRef AddSlicingConditions(TableRef where, IExecutionContext context)
		{
			ValueList<SlicingRestriction> itables = context.GetContext().z();
			if (itables != null)
			{
				Enumerator2<SlicingRestriction> restrictionIter = itables.M();
				try
				{
					while (restrictionIter.MoveNext())
					{
						SlicingRestriction t = restrictionIter.get_Current();
						where = this.AddSlicingBound(where, t, true);
						where = this.AddSlicingBound(where, t, false);
					}
				}
				finally
				{
					if (restrictionIter != null)
					{
						((IDisposable) restrictionIter).Dispose();
					}
				}
			}
			
			return where;
		}

		/// <summary>
		/// The steps depend on their order: ExpandSources adds the chained tables before anything
		/// is bound, the WHERE condition gets the slicing bounds, grouping and ordering come after
		/// it, and TranslateNested and CollectSpecs work on the completed table list.
		/// </summary>
		protected override ValueList<MappingSpec> Translate(IQueryPlan plan, DbObject statement)
		{
			ValueList<MappingSpec> q = base.Translate(plan, statement);
			ExpandSources(q);
			TranslateSelect(statement, q);
			TranslateFilter(AddSlicingConditions(statement.GetRelation(), plan.by()), q, null, false, null);
			TranslateGroupingAndOrdering(statement, q);
			TranslateTarget(statement, q);
			ApplyOutput(statement, plan);
			TranslateNested(plan, q);
			CollectSpecs(plan, q);
			return q;
		}
		
		/// <summary>
		/// Empties the registry so a reused translator starts without columns from a previous run.
		/// </summary>
		protected override void ResetState(ValueList<IVisitable<IExecutionContext>> visitors)
		{
			base.ResetState(visitors);
			columns.Clear();
		}

		/// <summary>
		/// Merges into the parent's registry when Ja() is set (cast to QueryTranslator2), validates
		/// grouping on the merged state, then gives the groups and the flag to the plan.
		/// </summary>
		protected override void FinalizeOutput(int level, IQueryPlan plan)
		{
			MergeOuterColumns(Ja() == null ? null : ((QueryTranslator2) Ja()).columns, columns, level);
			ValidateGrouping(GetColumnGroups(), E());
			plan.ng(GetColumnGroups(), hasPostAggregation);
		}
		
		/// <summary>
		/// The base target goes through ResolveBinding, which by default chains the statement's
		/// names with ChainSubqueries.
		/// </summary>
		protected override MappingSpec ResolveTarget(DbObject statement)
		{
			MappingSpec u = base.ResolveTarget(statement);
			MappingSpec rs = ResolveTargetBinding(statement, u);
			return rs;
		}

		/// <summary>
		/// Each select item is translated with its alias and no parent, and its leaves are bound
		/// without select-list substitution.
		/// </summary>
		protected virtual void TranslateProjection(ColumnCollection<NamedReference> selectList, ValueList<MappingSpec> tables)
		{
			ListEnumerator<NamedReference> selectIter = selectList.N();
			try
			{
				while (selectIter.MoveNext())
				{
					NamedReference c = selectIter.get_Current();
					IFieldValue al = this.TranslateExpression(c, c.GetAlias(), null, null, false, tables);
					ValueList<ITableRow> oh = this.ExpandNodeColumns((IFieldSet) al, null, null, false, tables);
					Enumerator2<ITableRow> rowIter = oh.M();
					try
					{
						while (rowIter.MoveNext())
						{
							ITableRow o = rowIter.get_Current();
							this.BindColumn(o, tables);
						}
					}
					finally
					{
						if (rowIter != null)
						{
							((IDisposable) rowIter).Dispose();
						}
					}
				}
			}
			finally
			{
				if (selectIter != null)
				{
					((IDisposable) selectIter).Dispose();
				}
			}
		}

		protected virtual ColumnCollection<SchemaNode> GetRowSource(DbObject statement)
		{
			SelectStatement2 j = (SelectStatement2) statement;
			ColumnCollection<SchemaNode> ret = j.wV();
			return ret;
		}
		
		protected virtual ColumnCollection<OrderItem> GetJoinBindings(DbObject statement)
		{
			SelectStatement2 j = (SelectStatement2) statement;
			ColumnCollection<OrderItem> ret = j.RH();
			return ret;
		}
		
		protected virtual ColumnCollection<NamedReference> GetColumnOrder(DbObject statement)
		{
			ColumnCollection<NamedReference> fil = statement.GetDefinitionColumns();
			return fil;
		}
		
		/// <summary>
		/// Translates j.q() as a filter with correlated set to true and the select list supplied,
		/// so its aliases and positions are substituted.
		/// </summary>
		protected virtual void ApplyTarget(DbObject statement, ValueList<MappingSpec> tables)
		{
			SelectStatement2 j = (SelectStatement2) statement;
			TranslateFilter(j.q(), tables, null, true, statement.GetDefinitionColumns());
		}
		
		protected virtual void ApplyOutputSettings(DbObject statement, IQueryPlan plan)
		{
			SelectStatement2 j = (SelectStatement2) statement;
			plan.Ja(j.GetDependencies());
			plan.Jc(j.i());
		}
		
		/// <summary>
		/// Requires exactly one starting table. It follows the q() chain, adding each next table
		/// before translating that binding's condition with the binding, so a condition sees every
		/// table up to its own: for a, b, c, b's condition is translated with [a, b].
		/// </summary>
		protected virtual void ExpandChain(ValueList<MappingSpec> tables)
		{
			sjY.j(tables.lK() == 1);
			MappingSpec u = tables.RX(0);
			Binding ua = u.q();
			while (ua != null)
			{
				u = ua.E();
				tables.Add(u);
				TranslateFilter(ua.Y(), tables, ua, false, null);
				ua = u.q();
			}
		}
		
		/// <summary>
		/// Skips the first table; for each apply alias table it collects the subquery's outer
		/// columns, detaches each with fp(null), binds it to the outer tables, and registers a
		/// SubQueryHolder with the plan under that subquery.
		/// </summary>
		protected virtual void TranslateNestedSources(IQueryPlan plan, ValueList<MappingSpec> tables)
		{
			for (int i = 1; i < tables.lK(); ++i)
			{
				MappingSpec rap = tables.RX(i);
				if (!CrossApplyRewriter.IsApplyAliasTable(rap))
				{
					continue;
				}
				
				ValueList<SubQueryItem> bc = CollectCorrelatedColumns(rap.k(), tables);
				Enumerator2<SubQueryItem> itemIter = bc.M();
				try
				{
					while (itemIter.MoveNext())
					{
						SubQueryItem c = itemIter.get_Current();
						ITableRow a3 = c.k();
						c.fp(null);
						this.BindColumn(a3, tables);
					}
				}
				finally
				{
					if (itemIter != null)
					{
						((IDisposable) itemIter).Dispose();
					}
				}
				
				plan.ny(rap.k(), new SubQueryHolder(bc));
			}
		}
		
		/// <summary>
		/// For each ww() table it takes o() and the table bound after it, recurses into that pair
		/// first, then translates the binding's condition over the pair; results that are
		/// IFileEntry are appended. The list is created on the first hit, so it can stay null.
		/// </summary>
		protected virtual ValueList<IFileEntry> CollectOrderSpecs(ValueList<MappingSpec> tables, ValueList<IFileEntry> specs)
		{
			Enumerator2<MappingSpec> tableIter = tables.M();
			try
			{
				while (tableIter.MoveNext())
				{
					MappingSpec ec = tableIter.get_Current();
					if (!ec.ww())
					{
						continue;
					}
					
					ValueList<MappingSpec> wrp = new ValueList<MappingSpec>();
					MappingSpec ea = ec.o();
					Binding ean = ea.q();
					wrp.Add(ea);
					wrp.Add(ean.E());
					specs = this.CollectOrderSpecs(wrp, specs);
					IFieldValue efp = this.TranslateExpression(ean.Y(), null, null, ean, false, wrp);
					if (efp is IFileEntry)
					{
						if (specs == null)
						{
							specs = new ValueList<IFileEntry>();
						}
						
						specs.Add((IFileEntry) efp);
					}
				}
			}
			finally
			{
				if (tableIter != null)
				{
					((IDisposable) tableIter).Dispose();
				}
			}
			
			return specs;
		}
		
		/// <summary>
		/// When the table has no binding and the statement names several tables, each name is
		/// rebuilt through the MappingSpec.j builder chain, linked by P(u) to a cross Binding with
		/// the next one. For a, b, c: b is bound to c with the relation condition, a is bound to
		/// the new b with no condition, and a is returned.
		/// </summary>
		internal static MappingSpec ChainSubqueries(MappingSpec table, SelectStatement2 select)
		{
			TableRef uf = select.GetRelation();
			ColumnCollection<MappingSpec> st = select.CollectNames();
			if (table.q() == null && st.j() > 1)
			{
				MappingSpec b = st.N(st.j() - 1);
				for (int i = st.j() - 2; i >= 0; --i)
				{
					Binding u = new Binding(JoinKind.Cross, b, uf);
					MappingSpec a = st.N(i);
					a = MappingSpec.j(a.j(), a.L(), a.M()).B(a.v()).P(u).j(null).u(a.k()).F(null).o(a.s()).L(a.r()).v();
					b = a;
					uf = null;
				}
				
				table = b;
			}

			return table;
		}
		
		protected virtual MappingSpec ResolveBinding(DbObject statement, MappingSpec table)
		{
			MappingSpec ret = ChainSubqueries(table, (SelectStatement2) statement);
			return ret;
		}
		
		/// <summary>
		/// Maps "alias.name" keys, compared case-insensitively, to snD nodes holding columns. The
		/// built groups are cached and dropped in RemoveColumn.
		/// </summary>
		public sealed class ColumnRegistry : KeyMapBase<string, snD>
		{
			
			private int nextOrder = -1;
			private KeyMapBase<string, ITransactionLog> groupCache = null;
			
			public ColumnRegistry()
				: base(new CaseInsensitiveComparer())
			{
			}
			
			/// <summary>
			/// Leaf, IT() and IV() columns always get int.MaxValue; an explicit order of zero or
			/// more is kept; any other column gets the next automatic value, 9999, 19999 and so on,
			/// since nextOrder starts at -1.
			/// </summary>
			private int ComputeOrder(int order, IFieldValue column)
			{
				if (column != null && (column.IsLeaf() || column.IT() || column.IV()))
				{
					return int.MaxValue;
				}

				if (order >= 0)
				{
					return order;
				}

				nextOrder += 10000;
				return nextOrder;
			}
			
			private string MakeKey(string name, string table)
			{
				string ret = table + "." + name;
				return ret;
			}

			/// <summary>
			/// The key takes the column's alias as the table part; the node is created on first
			/// use.
			/// </summary>
			public void AddColumn(int level, int order, ITableRow column)
			{
				string key = MakeKey(column.IU(), column.GetAlias());
				snD dn;
				if (this.ContainsKey(key))
				{
					dn = k(key);
				}
				else
				{
					dn = new snD();
					N(key, dn);
				}
				
				dn.E(level, this.ComputeOrder(order, column), column);
			}
			
			/// <summary>
			/// Removes the column from the node it points to through JK(), drops the key once that
			/// node is empty, and clears the cached groups. Fails through sjY.r when the column has
			/// no node.
			/// </summary>
			public void RemoveColumn(ITableRow column)
			{
				snD dn = column.JK();
				string key = MakeKey(column.IU(), column.GetAlias());
				sjY.r(dn != null, "Associated node is not assigned");
				dn.M().Remove(column);
				if (dn.M().lK() == 0)
				{
					Remove(key);
				}
				
				this.groupCache = null;
			}
			
			/// <summary>
			/// Groups all registered columns by bm().u(), compared case-insensitively, into
			/// ColumnSet lists; the result is cached until RemoveColumn clears it.
			/// </summary>
			public KeyMapBase<string, ITransactionLog> BuildColumnGroups()
			{
				if (this.groupCache != null)
				{
					return this.groupCache;
				}
				
				KeyMapBase<string, ITransactionLog> cis = new KeyMapBase<string, ITransactionLog>(new CaseInsensitiveComparer());
				foreach (snD dn in this.Values)
				{
					Enumerator2<ITableRow> rowIter = dn.M().M();
					try
					{
						while (rowIter.MoveNext())
						{
							ITableRow oh = rowIter.get_Current();
							string tname = oh.bm().u();
							ITransactionLog g;
							if (cis.ContainsKey(tname))
							{
								g = cis.k(tname);
							}
							else
							{
								g = new QueryTranslator2.ColumnSet();
								cis.N(tname, g);
							}

							g.AddItem(oh);
						}
					}
					finally
					{
						if (rowIter != null)
						{
							((IDisposable) rowIter).Dispose();
						}
					}
				}
				
				this.groupCache = cis;
				return cis;
			}
		}

		/// <summary>
		/// A list of rows exposed through ITransactionLog; the position starts at -1 and is only
		/// stored and returned here.
		/// </summary>
		public sealed class ColumnSet : ValueList<ITableRow>, ITransactionLog
		{	
			
			private int position;
			
			public ColumnSet()
			{
				position = -1;
			}
			
			public int GetPosition()
			{
				int ret = position;
				return ret;
			}

			public void SetPosition(int value)
			{
				this.position = value;
			}

			public ValueList<ITableRow> AsList()
			{
				ValueList<ITableRow> ret = this;
				return ret;
			}
			
			public void AddItem(ITableRow row)
			{
				Add(row);
			}
		}

		/// <summary>
		/// A column bound to a literal identifier carrying the name; the ordinal is applied through
		/// bX and fU and the table through fO.
		/// </summary>
		internal sealed class NestedQueryColumn : ColumnBinding
		{
			private bool resolving = false;

			public NestedQueryColumn(int ordinal, string name, MappingSpec table)
				: base(new RowMatch(new LiteralValue(LiteralKind.Identifier, name)), null, name, name)
			{
				bX(ordinal);
				this.fU(ordinal);
				this.fO(table);
			}
			
			/// <summary>
			/// Does nothing on purpose for this node.
			/// </summary>
			public override void Prepare(IExecutionContext context)
			{
			}
			
			/// <summary>
			/// The flag is cleared in finally, so it is reset even when the base call throws.
			/// </summary>
			public override IDataValue ResolveChild(IRowList2 rows)
			{
				try
				{
					this.resolving = true;
					return base.ResolveChild(rows);
				}
				finally
				{
					this.resolving = false;
				}
			}
			
			/// <summary>
			/// Reports correlated at all times except while ResolveChild is running on this node.
			/// </summary>
			public override bool IsCorrelated()
			{
				bool ret = !this.resolving;
				return ret;
			}
			
			/// <summary>
			/// The clone is built from GetUpperBound(), ba() and bm(), passed as ordinal, name and
			/// table.
			/// </summary>
			protected override BoundColumnNode CloneNode()
			{
				BoundColumnNode r = new QueryTranslator2.NestedQueryColumn(GetUpperBound(), ba(), bm());
				return r;
			}
		}
	}
}
