/*
 * Replaces function-call expressions in one part of a query, chosen by the mode, with a reference
 * to the alias of a select column whose SQL text is the same. Visit walks both sides of set
 * operations and binds scopes for plain queries that have a FROM clause. It then collects the
 * aliased columns into NameMatcher.Collect and runs ExprRebuilder.Substitute with the matcher over
 * the select items, the ORDER BY items or the WHERE condition. NameMatcher compares expressions by
 * rendering them through the default SQL dialect, so Collect must run before ContainsName or
 * ResolveName.
 */
using System;

namespace BigQueryConnector
{
	/// <summary>
	/// Replaces expressions in the select list, the ORDER BY list or the WHERE
	/// clause of a query with a reference to the alias of a select column
	/// that has the same expression.
	/// </summary>
	internal sealed class TreeRewriter : ExpressionVisitor
	{
		private readonly RewriteMode mode;
		/// <summary>
		/// One matcher serves every query this visitor reaches, both sides of a set operation
		/// included; each Collect replaces the columns and names from the previous one.
		/// </summary>
		private readonly TreeRewriter.NameMatcher nameMatcher = new TreeRewriter.NameMatcher();

		public TreeRewriter(ExpressionVisitor b, ConditionBatch<Exception> c, RewriteMode d) : base(b, c)
		{
			mode = d;
		}
		public override void Visit(CommandSource b, SchemaReader c)
		{
			if (b is QueryNode)
			{
				if (b is SetOpNode)
				{
					Visit(((SetOpNode)b).GetLeft(), c);
					Visit(((SetOpNode)b).GetRight(), c);
				}
				else
				{
					QueryList d = (QueryList) b;
					if (d.GetFrom() == null)
					{
						// Queries without a FROM clause are left as they are and get no scope
						// binding.
						return;
					}
					ScopeBinding e = new ScopeBinding(this, errors, c);
					b.Accept(e);
					// The rewrite is skipped when the part chosen by the mode is empty: no select
					// items, no ORDER BY items or no WHERE condition.
					if ((mode != RewriteMode.SelectList || d.GetSelectItems().Count() != 0) && (mode != RewriteMode.OrderBy || d.GetOrderBy().Count() != 0) && (mode != RewriteMode.Where || d.GetWhere() != null))
					{
						ExpressionList<ColumnExpr> g = new ExpressionList<ColumnExpr>();
						Cursor2<ColumnExpr> u = d.GetColumns().GetCursor();
						ColumnExpr h;
						try
						{
							while (u.MoveNext())
							{
								h = u.Current;
								// Only aliased columns can be targets, because a match is replaced
								// by a reference to the alias.
								if (h.HasAlias())
								{
									g.Add(h);
								}
							}
						}
						finally
						{
							if (u != null)
							{
								((IDisposable)u).Dispose();
							}
						}
						this.nameMatcher.Collect(g);
						if (mode == RewriteMode.SelectList)
						{
							ExpressionList<ConditionOperand> i = d.GetSelectItems();
							int j = 0;
							ConditionOperand k;
							while (j < i.Count())
							{
								k = ExprRebuilder.Substitute(i.Get(j), null, this.nameMatcher);
								if (k != i.Get(j))
								{
									// Items are replaced in the list taken from the query, which
									// is then set back with the query's DISTINCT flag.
									i.Set(j, k);
								}
								j = j + 1;
							}
							d.SetSelectItems(i, d.IsDistinct());
						}
						if (mode == RewriteMode.OrderBy)
						{
							ExpressionList<OrderByItem> m = d.GetOrderBy();
							int j;
							OrderByItem n;
							ConditionOperand o;
							ConditionOperand k;
							j = 0;
							while (j < m.Count())
							{
								n = m.Get(j);
								o = n.GetExpression();
								k = ExprRebuilder.Substitute(o, null, this.nameMatcher);
								if (k != o)
								{
									// Direction, null ordering and collation are kept; only the
									// expression is swapped.
									m.Set(j, new OrderByItem(k, n.GetDirection(), n.GetNullOrdering(), n.GetCollation()));
								}
								j = j + 1;
							}
							d.SetOrderBy(m);
						}
						if (mode == RewriteMode.Where)
						{
							Condition p = d.GetWhere();
							p = (Condition) ExprRebuilder.Substitute(p, null, this.nameMatcher);
							d.SetWhere(p);
						}
					}
				}
			}
		}

		internal sealed class NameMatcher : ExpressionSubstitutor
		{
			private ExpressionList<ColumnExpr> columns;
			private ConditionBatch<string> names;
			private SqlDialect dialect;

			public NameMatcher()
			{
				try
				{
					// If the default dialect cannot be obtained, the matcher has no dialect, and
					// ContainsName and ResolveName then never match.
					dialect = SqlDialect.GetDefault();
				}
				catch (Exception )
				{
				}
			}
			public void Collect(ExpressionList<ColumnExpr> b)
			{
				columns = b;
				names = new ConditionBatch<string>();
				Cursor2<ColumnExpr> g = b.GetCursor();
				try
				{
					while (g.MoveNext())
					{
						ColumnExpr c = g.Current;
						bool d = false;
						try
						{
							if (dialect != null && c is FunctionCall)
							{
								// Names stay index-aligned with columns. A null entry marks a
								// column that is not a function call or could not be rendered, and
								// such entries never match.
								names.Add(dialect.ToSql(c));
								d = true;
							}
						}
						catch (Exception )
						{
						}
						if (!d)
						{
							names.Add(null);
						}
					}
				}
				finally
				{
					if (g != null)
					{
						((IDisposable)g).Dispose();
					}
				}
			}
			public bool ContainsName(ConditionOperand b, ConditionOperand c)
			{
				if (dialect == null || !(b is FunctionCall))
				{
					return false;
				}
				string d;
				try
				{
					d = dialect.ToSql(b);
				}
				catch (Exception )
				{
					return false;
				}
				int g;
				string h;
				g = 0;
				while (g < columns.Count())
				{
					h = names.Get(g);
					// Example: if the select list has SUM(x) AS total and the operand renders to
					// the same SQL text, this returns true.
					if (!StringUtils.IsEmpty(h) && d.Equals(h))
					{
						return true;
					}
					g = g + 1;
				}
				return false;
			}
			public ConditionOperand ResolveName(ConditionOperand b, ConditionOperand c)
			{
				if (dialect == null || !(b is FunctionCall))
				{
					return b;
				}
				string d;
				try
				{
					d = dialect.ToSql(b);
				}
				catch (Exception )
				{
					return b;
				}
				int g;
				ColumnExpr h;
				string i;
				g = 0;
				while (g < columns.Count())
				{
					h = columns.Get(g);
					i = names.Get(g);
					if (!StringUtils.IsEmpty(i) && d.Equals(i))
					{
						// The first aliased column with the same rendered text wins, and the
						// result refers to it by alias only, without a table.
						return new ColumnRef(h.GetAlias());
					}
					g = g + 1;
				}

				return b;
			}
		}

	}
}
