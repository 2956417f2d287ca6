/*
 * Walks the parts of a parsed statement and rewrites them during normalization. ChildVisitor sends
 * each nested column set it finds to a normalizer and collects any exception in a shared list.
 * ColumnRefRewriter and CountRewriter replace column references to a derived table with the
 * matching inner expression, or qualify them with the table's C() name. TransformPolicy chooses,
 * for each ExpressionKind, how a TableInfo is reshaped and whether it may be dropped.
 * TableResolver runs the child visitor first and then fills in table references through the
 * connection source, rebuilding join chains wherever a table changed.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	/// <summary>
	/// Built for one visit by a normalizer, with that normalizer, its error list and its source.
	/// Each failure is added to the list and the walk goes on, so one bad subquery does not stop
	/// the others from being normalized.
	/// </summary>
	internal sealed class ChildVisitor : IVisitor
	{
		private readonly INormalizer normalizer;

		/// <summary>
		/// The caller owns this list and reads it after the visit; this class only appends to it.
		/// </summary>
		private readonly IList<Exception> errors;

		private readonly IConnectionSource source;

		public ChildVisitor(INormalizer normalizer, IList<Exception> errors, IConnectionSource source)
		{
			this.normalizer = normalizer;
			this.errors = errors;
			this.source = source;
		}

		/// <summary>
		/// The three checks are independent. When IN() is true, L() is normalized. When IV() is
		/// true, H() is walked recursively. When ID() is true, the walk goes on to the next table
		/// of the R() chain, so a chain of n joins is walked through n nested calls.
		/// </summary>
		public void Traverse(TableInfo table)
		{
			if (table.IN())
			{
				try
				{
					normalizer.Visit(table.L(), source);
				}
				catch (Exception ex)
				{
					Exception error = ex;
					errors.Add(error);
				}
			}
			if (table.IV())
			{
				try
				{
					Traverse(table.H());
				}
				catch (Exception ex)
				{
					Exception error = ex;
					errors.Add(error);
				}
			}
			if (table.ID())
			{
				ProjectionItem join = table.R();
				// This call is outside any try block here, but normalizer failures inside it are
				// still caught by the nested call's own handlers.
				Traverse(join.U());
				table = join.U();
			}
		}

		/// <summary>
		/// Plain objects carry no nested sources, so this overload does nothing.
		/// </summary>
		public void Traverse(DbObject node)
		{
		}

		/// <summary>
		/// Only ColumnReference expressions are handled. If fZ() is not a GroupingNode, the cast
		/// fails inside the try, and the InvalidCastException is recorded like any normalizer
		/// error.
		/// </summary>
		public void Traverse(Expression column)
		{
			if (column is ColumnReference)
			{
				try
				{
					normalizer.Visit(((GroupingNode) column.fZ()).M(), source);
				}
				catch (Exception ex)
				{
					Exception error = ex;
					errors.Add(error);
				}
			}
		}

		/// <summary>
		/// Handles three filter kinds, each passing its nested column set (L() or C()) to the
		/// normalizer. Any other filter type is ignored.
		/// </summary>
		public void Traverse(CaptureFilter filter)
		{
			if (filter is LiteralNode)
			{
				try
				{
					normalizer.Visit(((LiteralNode) filter).L(), source);
				}
				catch (Exception ex)
				{
					Exception error = ex;
					errors.Add(error);
				}
			}
			else if (filter is CastNode2)
			{
				try
				{
					normalizer.Visit(((CastNode2) filter).C(), source);
				}
				catch (Exception ex)
				{
					Exception error = ex;
					errors.Add(error);
				}
			}
			else if (filter is ComparisonNode)
			{
				ComparisonNode comparison = (ComparisonNode) filter;
				// Errors from subqueries on either side of a comparison are recorded in the shared
				// list.
				if (comparison.H() is GroupingNode)
				{
					try
					{
						normalizer.Visit(((GroupingNode) comparison.H()).M(), source);
					}
					catch (Exception ex)
					{
						errors.Add(ex);
					}
				}
				// This side has its own try block, so a failure on the left side still lets the
				// right side be normalized.
				if (comparison.I() is GroupingNode)
				{
					try
					{
						normalizer.Visit(((GroupingNode) comparison.I()).M(), source);
					}
					catch (Exception ex)
					{
						errors.Add(ex);
					}
				}
			}
		}

		/// <summary>
		/// Turns the span's O() and W() into a TableInfo and walks it the same way as a table.
		/// </summary>
		public void Traverse(ColumnSpan span)
		{
			Traverse(new TableInfo(span.O(), span.W()));
		}
	}
	/// <summary>
	/// Bound to one derived table, built from a subquery and its alias. A column is a target when
	/// it is unqualified or qualified with that alias, and its e() equals the n() of one of the
	/// subquery's select items. For example, with alias "s", both "x" and "s.x" are targets when
	/// the inner list has an item whose n() is "x".
	/// </summary>
	internal sealed class ColumnRefRewriter : ReferenceRewriter
	{
		private readonly TableInfo table;

		public ColumnRefRewriter(TableInfo table)
		{
			this.table = table;
		}

		public bool IsCountTarget(Expr expr, Expr parent)
		{
			if (!(expr is ColumnExpression))
			{
				return false;
			}
			ColumnExpression column = (ColumnExpression) expr;
			if (column.fv() == null || StringUtil.Ay(column.fv().C(), table.C()))
			{
				IExpressionEnumerator<Expression> columns = table.L().fJ().fr();
				try
				{
					while (columns.MoveNext())
					{
						Expression candidate = columns.Current;
						if (StringUtil.Ay(column.e(), candidate.n()))
						{
							return true;
						}
					}
				}
				finally
				{
					// The finally block disposes the enumerator even when the loop returns early
					// with true.
					if (columns != null)
					{
						((IDisposable) columns).Dispose();
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Finds the first inner select item whose n() matches the column's e(). If none matches,
		/// the input is returned unchanged.
		/// </summary>
		public Expr RewriteCount(Expr expr, Expr parent)
		{
			if (!(expr is ColumnExpression))
			{
				return expr;
			}
			ColumnExpression column = (ColumnExpression) expr;
			Expression match = null;
			ColumnSet subquery = table.L();
			IExpressionEnumerator<Expression> columns = subquery.fJ().fr();
			try
			{
				while (columns.MoveNext())
				{
					Expression candidate = columns.Current;
					if (StringUtil.Ay(column.e(), candidate.n()))
					{
						match = candidate;
						break;
					}
				}
			}
			finally
			{
				if (columns != null)
				{
					((IDisposable) columns).Dispose();
				}
			}
			if (null == match)
			{
				return expr;
			}
			// The matched inner expression is rewritten again with a CountRewriter for the same
			// table, so column references inside it get the derived table's qualifier.
			Expression rewritten = (Expression) ExpressionRewriter.W(match, null, new CountRewriter(table));
			TableInfo qualifier;
			// When the subquery's ms() list is non-empty, the qualifier comes from the matched
			// item. Otherwise the outer column's qualifier is rebuilt from the subquery table's
			// I(), V() and A() and the outer C() name, or stays null when the column was
			// unqualified.
			if (subquery.ms().fv() > 0)
			{
				qualifier = match.fv();
			}
			else
			{
				qualifier = ((ColumnExpression) expr).fv();
				TableInfo outerTable;
				if (qualifier != null)
				{
					outerTable = subquery.fu();
					qualifier = new TableInfo(outerTable.I(), outerTable.V(), outerTable.A(), qualifier.C());
				}
			}
			// Only a top-level reference (parent null) keeps the column's n() as its alias, so the
			// output name is kept. Nested references get no alias.
			string alias = (parent == null) ? column.n() : null;
			Expr result = new SelectBuilder().S(rewritten).g(qualifier).U(alias).g();
			return result;
		}
	}
	/// <summary>
	/// Qualifies column references from a derived table's inner expressions with the table's C()
	/// name. Where an inner item is an aggregate, the column is rewritten through a
	/// ColumnRefRewriter instead.
	/// </summary>
	internal sealed class CountRewriter : ReferenceRewriter
	{
		private readonly TableInfo table;

		/// <summary>
		/// Created on first need in RewriteCount and reused for every later aggregate match on this
		/// instance.
		/// </summary>
		private ColumnRefRewriter columnRewriter;

		public CountRewriter(TableInfo table)
		{
			this.table = table;
		}

		/// <summary>
		/// A ProjectionClause directly under an aggregate whose e() is "COUNT" is not a target, so
		/// COUNT(*) stays unchanged. Every other ColumnExpression is a target.
		/// </summary>
		public bool IsCountTarget(Expr expr, Expr parent)
		{
			if (expr is ProjectionClause && parent is AggregateTerm && StringUtil.Ay("COUNT", ((AggregateTerm) parent).e()))
			{
				return false;
			}
			return expr is ColumnExpression;
		}

		public Expr RewriteCount(Expr expr, Expr parent)
		{
			// When the subquery's ms() list is non-empty, expressions are returned unchanged.
			if (table.L().ms().fv() > 0)
			{
				return expr;
			}
			ColumnExpression column = (ColumnExpression) expr;
			// A nested reference is only qualified, without searching the select list.
			if (parent != null)
			{
				return new SelectBuilder().S(expr).g(new TableInfo(table.C())).g();
			}
			IExpressionEnumerator<Expression> columns = table.L().fJ().fr();
			try
			{
				while (columns.MoveNext())
				{
					Expression candidate = columns.Current;
					if (!StringUtil.Ay(column.n(), candidate.n()))
					{
						continue;
					}
					// When the matched inner item is an aggregate, the column goes through the
					// ColumnRefRewriter. Otherwise the inner item itself replaces the column,
					// qualified with C().
					if (candidate is AggregateTerm)
					{
						if (null == columnRewriter)
						{
							columnRewriter = new ColumnRefRewriter(table);
						}
						return ExpressionRewriter.W(expr, parent, columnRewriter);
					}
					return new SelectBuilder().S(candidate).g(new TableInfo(table.C())).g();
				}
			}
			finally
			{
				if (columns != null)
				{
					((IDisposable) columns).Dispose();
				}
			}
			// If no inner item has the same n(), the column itself is qualified with C().
			return new SelectBuilder().S(expr).g(new TableInfo(table.C())).g();
		}
	}
	/// <summary>
	/// With escape set, column references whose names SqlParser.k rejects are kept rather than
	/// eliminated. With escape false, CanRetain always returns false.
	/// </summary>
	internal sealed class TransformPolicy : IColumnMapper
	{
		private bool escape = false;

		public TransformPolicy(bool escape)
		{
			this.escape = escape;
		}

		/// <summary>
		/// Table and View keep I(), V(), A() and C(). Column keeps C() and H(). Subquery keeps L()
		/// and C(). Any other kind keeps only A() and C().
		/// </summary>
		public TableInfo ReshapeReference(TableInfo table, ExpressionKind kind)
		{
			if (ExpressionKind.Table == kind)
			{
				return new TableInfo(table.I(), table.V(), table.A(), table.C());
			}
			if (ExpressionKind.Column == kind)
			{
				return new TableInfo(table.C(), table.H());
			}
			if (ExpressionKind.Subquery == kind)
			{
				return new TableInfo(table.L(), table.C());
			}
			if (ExpressionKind.View == kind)
			{
				return new TableInfo(table.I(), table.V(), table.A(), table.C());
			}
			return new TableInfo(table.A(), table.C());
		}

		/// <summary>
		/// Returns false for Function kinds, for escaped Column names that are unrecognized, and
		/// for tables where IA() is true and Iy() is false. Returns true in every other case.
		/// </summary>
		public bool CanEliminate(TableInfo table, ExpressionKind kind)
		{
			if (kind == ExpressionKind.Column && escape && IsUnrecognized(table.C()))
			{
				return false;
			}
			if (kind == ExpressionKind.Function)
			{
				return false;
			}
			if (table.IA() && !table.Iy())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true in exactly the first case that blocks CanEliminate.
		/// </summary>
		public bool CanRetain(TableInfo table, ExpressionKind kind)
		{
			if (kind == ExpressionKind.Column && escape && IsUnrecognized(table.C()))
			{
				return true;
			}
			return false;
		}

		private static bool IsUnrecognized(string name)
		{
			bool unrecognized = !SqlParser.k(name);
			return unrecognized;
		}
	}
	/// <summary>
	/// Fills in table references through the connection source, after nested statements have been
	/// resolved.
	/// </summary>
	internal sealed class TableResolver : NormalizerBase
	{
		public TableResolver(NormalizerBase context, IList<Exception> errors) : base(context, errors)
		{
		}

		/// <summary>
		/// For an aliased source, both its I() and U() parts are visited, and nothing else is done.
		/// </summary>
		public override void Visit(DbObject node, IConnectionSource source)
		{
			if (node is ColumnSet)
			{
				if (node is IAliasedSource)
				{
					IAliasedSource aliased = (IAliasedSource) node;
					Visit(aliased.I(), source);
					Visit(aliased.U(), source);
					return;
				}
				JoinStatement statement = (JoinStatement) node;
				// Children are resolved first, so nested subqueries are complete before the outer
				// table chain is looked up.
				ChildVisitor visitor = new ChildVisitor(this, est, source);
				node.Kf(visitor);
				// Without a connection source, only the children are visited.
				if (source == null)
				{
					return;
				}
				TableInfo table = statement.fu();
				if (table == null)
				{
					return;
				}
				if (table.IA())
				{
					return;
				}
				// Resolves the head table, then each joined table in turn. A join is rebuilt with
				// ExpressionRewriter.C only when resolution returned a different instance. The
				// walk goes on from the resolved table's R(), so the chain that was just built is
				// the one that is followed.
				table = ResolveTable(table, source);
				for (ProjectionItem join = table.R(); join != null;)
				{
					TableInfo resolved = ResolveTable(join.U(), source);
					if (resolved != join.U())
					{
						table = ExpressionRewriter.C(table, join, new ProjectionItem(join.O(), resolved, join.S(), join.F(), join.B()));
					}
					join = resolved.R();
				}
				statement.KP(table);
			}
			else if (node is UnaryExpression || node is DeleteStatement2 || node is DeleteSelect)
			{
				// The table is resolved only when a source exists, but the inner statement is
				// visited in both cases.
				if (source != null)
				{
					node.KP(ResolveTable(node.fu(), source));
				}
				DbObject inner;
				if (node is UnaryExpression)
				{
					inner = ((UnaryExpression) node).H();
				}
				else if (node is DeleteStatement2)
				{
					inner = ((DeleteStatement2) node).V();
				}
				else
				{
					inner = ((DeleteSelect) node).j();
				}
				if (inner != null)
				{
					Visit(inner, source);
				}
			}
		}

		/// <summary>
		/// When IV() is true, H() is wrapped in an empty JoinStatement with an empty column list,
		/// so Visit's column-set branch can resolve it. If the wrapper's table changed, a new
		/// TableInfo keeps only C(), R() and the resolved table. A table that is not IN() and lacks
		/// I() or V() is looked up in the catalog. Any other table is returned as is.
		/// </summary>
		private TableInfo ResolveTable(TableInfo table, IConnectionSource source)
		{
			if (table.IV())
			{
				JoinStatement wrapper = new JoinStatement((EmptyDialect) null);
				wrapper.KP(table.H());
				wrapper.KX(new NodeList<Expression>());
				Visit(wrapper, source);
				if (table.H() != wrapper.fu())
				{
					table = new TableInfo((string) null, (string) null, (string) null, table.C(), table.R(), wrapper.fu(), (ColumnSet) null, (ReferenceOptions) null);
				}
				return table;
			}
			if (!table.IN() && (table.I() == null || table.V() == null))
			{
				ITableEntry entry = FindEntry(table, source);
				if (entry != null)
				{
					// The catalog entry supplies M() and V(), while A(), C() and R() come from the
					// original table.
					table = new TableInfo(entry.M(), entry.V(), table.A(), table.C(), table.R());
				}
				return table;
			}
			return table;
		}

		/// <summary>
		/// Procedure parameters are queried only when the procedure lookup finds no single entry.
		/// Either lookup throws if it is ambiguous.
		/// </summary>
		private static ITableEntry FindEntry(TableInfo table, IConnectionSource source)
		{
			ITableEntry[] entries = source.GetProcedures(table.I(), table.V(), table.A());
			ITableEntry entry = SingleOrNone(table, entries);
			if (entry != null)
			{
				return entry;
			}
			entries = source.GetProcedureParameters(table.I(), table.V(), table.A());
			entry = SingleOrNone(table, entries);
			return entry;
		}

		/// <summary>
		/// Two or more entries throw an ambiguity error that names table.g(). Exactly one entry is
		/// returned. A null or empty array gives null.
		/// </summary>
		private static ITableEntry SingleOrNone(TableInfo table, ITableEntry[] entries)
		{
			if (entries != null && entries.Length > 1)
			{
				string title = "Table Ambiguous Exception";
				string format = "Table '{0}' is ambiguous.";
				object[] args = new object[1];
				args[0] = table.g();
				throw ExceptionFactory3.g(title, format, args);
			}
			if (entries != null && 1 == entries.Length)
			{
				return entries[0];
			}
			return null;
		}
	}
}
