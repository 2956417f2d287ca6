/*
 * Visitor that checks qualified references in a query against the tables collected for its scope,
 * throwing CdcException when a qualifier does not resolve. TableCollector fills NodeLists of
 * TableInfo, CheckAlias and FindTable resolve a qualifier against up to two such lists, and
 * TableRelationChecker applies the same check to comparison pairs. Nested queries recurse: a
 * ColumnReference's ColumnSet gets its own QueryChecker, and TableRelationChecker.Check starts
 * fresh QueryCheckers for derived tables.
 */
using System;

namespace QueryEngine
{
	/// <summary>Checks SQL query references.</summary>
	/// <remarks>Checks SQL query references.</remarks>
	internal sealed class QueryChecker : IVisitor
	{
		/// <summary>Creates checker for given query scope.</summary>
		/// <remarks>Creates checker for given query scope.</remarks>
		public QueryChecker(NodeList<TableInfo> tables)
		{
			this.tables = tables;
		}

		public void Traverse(TableInfo sel)
		{
			NodeList<TableInfo> localTables = new NodeList<TableInfo>();
			TableCollector colRegistrator = new TableCollector(localTables, new NonEmptyCollectRule());
			// The starting table is checked first and its tables are collected with
			// NonEmptyCollectRule before the loop walks the chain driven by ID and R.
			TableRelationChecker.Check(sel);
			try
			{
				sel.Accept(colRegistrator);
			}
			catch (Exception ex)
			{
				throw new CdcException("SqlQueryChecker", StringUtil.jE(ex));
			}
			while (sel.ID())
			{
				ProjectionItem set = sel.R();
				NodeList<TableInfo> localTablesSet = new NodeList<TableInfo>();
				TableCollector colRegistratorSet = new TableCollector(localTablesSet, new NonEmptyCollectRule());
				try
				{
					set.U().Accept(colRegistratorSet);
				}
				catch (Exception ex2)
				{
					throw new CdcException("SqlQueryChecker", StringUtil.jE(ex2));
				}
				if (set.S() != null)
				{
					// S of each step is checked against two lists: localTables, built from the
					// earlier steps, and localTablesSet, built from this step only.
					TableRelationChecker setChecker = new TableRelationChecker(localTables, localTablesSet);
					try
					{
						set.S().Accept(setChecker);
					}
					catch (Exception ex3)
					{
						throw new CdcException("SqlQueryChecker", StringUtil.jE(ex3));
					}
				}
				sel = set.U();
				TableRelationChecker.Check(sel);
				localTables.Q(localTablesSet);
			}
		}

		public void Traverse(DbObject vl)
		{
		}

		public void Traverse(Expression ex)
		{
			if (ex is ColumnReference)
			{
				GroupingNode token = (GroupingNode)ex.fZ();
				// The nested ColumnSet's tables are collected into a clone of this.tables, and the
				// nested QueryChecker runs over that clone, so it sees the outer scope's entries
				// as well as its own.
				NodeList<TableInfo> localTables = (NodeList<TableInfo>)this.tables.Clone();
				TableCollector colRegistrator = new TableCollector(localTables, new AllCollectRule());
				ColumnSet sel = token.M();
				try
				{
					sel.Accept(colRegistrator);
					sel.Accept(new QueryChecker(localTables));
					return;
				}
				catch (Exception ex2)
				{
					throw new CdcException("SqlQueryChecker", StringUtil.jE(ex2));
				}
			}
			// Each Expr of V goes through TraverseExpression, which ignores entries that are
			// neither Expression nor ComparisonNode.
			if (ex is AggregateTerm)
			{
				NodeList<Expr> exprs = ((AggregateTerm)ex).V();
				IExpressionEnumerator<Expr> items = exprs.fr();
				try
				{
					while (items.MoveNext())
					{
						Expr subex = items.Current;
						this.TraverseExpression(subex);
					}
				}
				finally
				{
					if (items != null)
					{
						((IDisposable)items).Dispose();
					}
				}
				return;
			}
			if (ex is AliasExpr)
			{
				// Only the C and e parts of the BinaryExpr are checked, each one only when
				// present.
				BinaryExpr caseEx = (BinaryExpr)ex.fZ();
				if (caseEx.C() != null)
				{
					this.TraverseExpression(caseEx.C());
				}
				if (caseEx.e() != null)
				{
					this.TraverseExpression(caseEx.e());
				}
				return;
			}
			QueryChecker.CheckAlias(ex, this.tables, null);
		}

		public void Traverse(CaptureFilter jex)
		{
			if (jex is ComparisonNode)
			{
				ComparisonNode jex2 = (ComparisonNode)jex;
				if (jex2.H() is Expression)
				{
					this.Traverse((Expression)jex2.H());
				}
				if (jex2.I() is Expression)
				{
					this.Traverse((Expression)jex2.I());
				}
			}
		}

		public void Traverse(TableReference q)
		{
		}

		public static void CheckAlias(Expression expr, NodeList<TableInfo> localTables1, NodeList<TableInfo> localTables2)
		{
			if (expr.fv() == null)
			{
				return;
			}
			string str = expr.fv().C();
			TableInfo table = null;
			if (localTables1 != null)
			{
				table = QueryChecker.FindTable(str, localTables1);
			}
			if (table == null && localTables2 != null)
			{
				table = QueryChecker.FindTable(str, localTables2);
			}
			GroupingNode ctok = expr.fv();
			string alias = ctok.C();
			// The lookup tries the first list and turns to the second only when the first finds
			// nothing; a miss in both throws the No table found error with the qualifier text.
			if (table == null)
			{
				throw ExceptionFactory3.g("SqlQueryChecker", "No table found with the alias '{0}'.", new object[]
				{
					alias
				});
			}
			if (table.Iy())
			{
				if (StringUtil.Ay(table.C(), alias))
				{
					if (!(StringUtil.wF(ctok.I()) && StringUtil.wF(ctok.V())))
					{
						throw ExceptionFactory3.g("SqlQueryChecker", "The {0} qualifier is invalid because it has extra identifiers before the table alias identifier.", new object[]
						{
							expr.d()
						});
					}
				}
				else
				{
					throw ExceptionFactory3.g("SqlQueryChecker", "The {0} qualifier is invalid because an alias is specified for the {1} table.", new object[]
					{
						expr.d(),
						table.g()
					});
				}
			}
		}

		private static TableInfo FindTable(string alias, NodeList<TableInfo> tables)
		{
			// Three passes: the last entry with Iy false matching A, the last with Iy true
			// matching A, and, unless both exist, the first entry matching A or C. For [X (Iy
			// false, A "a"), Y (Iy true, A "a")] and alias "a", both passes hit and X is returned;
			// an empty list returns null.
			TableInfo t1 = null;
			IExpressionEnumerator<TableInfo> items = tables.fr();
			try
			{
				while (items.MoveNext())
				{
					TableInfo tbl = items.Current;
					if (!tbl.Iy() && StringUtil.AC(alias, tbl.A()))
					{
						t1 = tbl;
					}
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
			TableInfo t2 = null;
			items = tables.fr();
			try
			{
				while (items.MoveNext())
				{
					TableInfo tbl2 = items.Current;
					if (tbl2.Iy() && StringUtil.AC(alias, tbl2.A()))
					{
						t2 = tbl2;
					}
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
			if (t1 != null && t2 != null)
			{
				return t1;
			}
			items = tables.fr();
			try
			{
				while (items.MoveNext())
				{
					TableInfo tbl3 = items.Current;
					if (StringUtil.AC(alias, tbl3.A()) || StringUtil.AC(alias, tbl3.C()))
					{
						return tbl3;
					}
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
			return null;
		}

		private void TraverseExpression(Expr expr)
		{
			if (expr is Expression)
			{
				this.Traverse((Expression)expr);
				return;
			}
			if (expr is ComparisonNode)
			{
				this.Traverse((CaptureFilter)expr);
			}
		}

		private readonly NodeList<TableInfo> tables;
	}
}
