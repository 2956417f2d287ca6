/*
 * Merges derived tables into the enclosing select. Visit normalizes children first, then copies
 * the outer statement's parts into a NormalizationState. A subquery at the head of the FROM chain,
 * or on any join, is checked by EnsureSupported and folded into the state by MergeSubquery. The
 * state is then written back to the statement. A failure on a joined subquery is recorded and
 * leaves that join as it was, but a failure on the head subquery propagates out of Visit.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class QueryNormalizer : NormalizerBase
	{
		public QueryNormalizer(NormalizerBase context, IList<Exception> errors) : base(context, errors)
		{
		}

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
				ColumnSet statement = (ColumnSet) node;
				ChildVisitor visitor = new ChildVisitor(this, est, source);
				statement.Kf(visitor);
				TableInfo table = statement.fu();
				// Statements with no table, or whose table has II(), are left unchanged.
				if (null == table || table.II() != null)
				{
					return;
				}
				QueryNormalizer.NormalizationState state = NormalizationState.Create((JoinStatement) statement);
				if (table.IN())
				{
					EnsureSupported(statement, table.L());
					if (table.L().fu() == null)
					{
						// An inner select with no table gets a placeholder table, so MergeSubquery
						// can build its result from fu().
						table.L().KP(new TableInfo("NO_TABLE_QUERY_TABLE"));
					}
					TableInfo merged = MergeSubquery(state, table.L(), table.C());
					if (table.ID())
					{
						// Join conditions later in the chain may refer to the head subquery's
						// alias, so each condition is rewritten to use the inner expressions.
						ColumnRefRewriter rewriter = new ColumnRefRewriter(new TableInfo(table.L(), table.C()));
						table = ExpressionRewriter.C(merged, table.R().U(), table.R().O(), table.R().B(), table.R().F(), table.R().S());
						for (TableInfo current = table; current.ID(); current = current.R().U())
						{
							ProjectionItem join = current.R();
							CaptureFilter condition = (CaptureFilter) ExpressionRewriter.W(join.S(), null, rewriter);
							ProjectionItem replacement = new ProjectionItem(join.O(), join.U(), condition, join.F(), join.B());
							table = ExpressionRewriter.C(table, join, replacement);
						}
					}
					else
					{
						table = merged;
					}
				}
				// Skips joined tables that are not subqueries and subqueries whose L().fK() is
				// true. The chain is walked from the rewritten head.
				for (TableInfo current = table; current.ID();)
				{
					ProjectionItem join = current.R();
					current = join.U();
					if (!current.IN())
					{
						continue;
					}
					if (join.U().L().fK())
					{
						continue;
					}
					try
					{
						EnsureSupported(statement, join.U().L());
					}
					catch (Exception ex)
					{
						est.Add(ex);
						continue;
					}
					TableInfo mergedTable = MergeSubquery(state, current.L(), join.U().C());
					TableInfo target = mergedTable;
					// Reattaches the rest of the chain after the merged table, so later joins are
					// not lost.
					if (current.ID())
					{
						target = ExpressionRewriter.C(target, current.R().U(), current.R().O(), current.R().B(), current.R().F(), current.R().S());
					}
					CaptureFilter condition = (CaptureFilter) ExpressionRewriter.W(join.S(), null, new ColumnRefRewriter(new TableInfo(current.L(), current.C())));
					ProjectionItem replacement = new ProjectionItem(join.O(), target, condition, join.F(), join.B());
					table = ExpressionRewriter.C(table, join, replacement);
				}
				// Writes every state part back, including unchanged ones, because MergeSubquery
				// may have replaced any of them.
				statement.KP(table);
				statement.KX(state.Columns);
				((JoinStatement) statement).ci(state.Having);
				statement.Kr(state.Where);
				statement.ca(state.Sources);
				((JoinStatement) statement).g(state.SelectItems, statement.mt());
				statement.U(state.Top);
				statement.C(state.Offset);
			}
		}

		/// <summary>
		/// Folds one subquery into the state. When R() is true for the inner select list, the outer
		/// WHERE is first moved into HAVING. Outer items that are unqualified or qualified with the
		/// alias are rewritten to the inner expressions. The inner WHERE, HAVING, order items and
		/// mh() items are then combined with or appended to the outer ones.
		/// </summary>
		private TableInfo MergeSubquery(QueryNormalizer.NormalizationState state, ColumnSet subquery, string alias)
		{
			bool moveWhereToHaving = StringUtility.R(subquery.fJ());
			if (moveWhereToHaving)
			{
				state.Having = (CaptureFilter) ExpressionRewriter.j(state.Having, state.Where);
				state.Where = null;
			}
			int count = state.Columns.fv();
			ColumnRefRewriter rewriter = new ColumnRefRewriter(new TableInfo(subquery, alias));
			for (int i = 0; i < count; i++)
			{
				Expression column = state.Columns.A(i);
				if (column is ProjectionClause)
				{
					continue;
				}
				// ProjectionClause items are skipped here, and so are columns qualified with
				// another table's alias.
				if (column.fv() == null || StringUtil.Ay(column.fv().C(), alias))
				{
					Expression rewritten = (Expression) ExpressionRewriter.W(column, null, rewriter);
					state.Columns.V(i, rewritten);
				}
			}
			CountRewriter countRewriter = new CountRewriter(new TableInfo(subquery, alias));
			state.Where = (CaptureFilter) ExpressionRewriter.W(state.Where, null, rewriter);
			state.Where = (CaptureFilter) ExpressionRewriter.j(state.Where, ExpressionRewriter.W(subquery.fw(), null, countRewriter));
			state.Having = (CaptureFilter) ExpressionRewriter.W(state.Having, null, rewriter);
			state.Having = (CaptureFilter) ExpressionRewriter.j(state.Having, ((JoinStatement) subquery).Y());
			for (int i = 0; i < state.Sources.fv(); i++)
			{
				OrderItem item = state.Sources.A(i);
				Expr expr = item.B();
				if (!(expr is ColumnExpression))
				{
					continue;
				}
				Expression rewritten = (Expression) ExpressionRewriter.W(expr, null, rewriter);
				if (rewritten != expr)
				{
					// A rewritten item that has an alias (ma() true) is rebuilt through
					// SelectBuilder with the same n() passed along with false.
					if (rewritten.ma())
					{
						rewritten = (Expression) new SelectBuilder().S(rewritten).U(rewritten.n(), false).g();
					}
					item = new OrderItem(rewritten, item.x(), item.I(), item.n());
					state.Sources.V(i, item);
				}
			}
			// Inner order items are appended after the outer ones, so the outer ordering takes
			// precedence.
			for (int i = 0; i < subquery.my().fv(); i++)
			{
				OrderItem item = subquery.my().A(i);
				Expr expr = ExpressionRewriter.W(item.B(), null, countRewriter);
				if (expr != item.B())
				{
					item = new OrderItem(expr, item.x(), item.I(), item.n());
				}
				state.Sources.Add(item);
			}
			for (int i = 0; i < state.SelectItems.fv(); i++)
			{
				Expr item = state.SelectItems.A(i);
				Expr rewritten = ExpressionRewriter.W(item, null, rewriter);
				if (rewritten == item)
				{
					continue;
				}
				if (rewritten is Expression && ((Expression) rewritten).ma())
				{
					state.SelectItems.V(i, new SelectBuilder().S(rewritten).U(((Expression) rewritten).n(), false).g());
				}
				else
				{
					state.SelectItems.V(i, rewritten);
				}
			}
			IExpressionEnumerator<Expr> groups = subquery.mh().fr();
			try
			{
				while (groups.MoveNext())
				{
					Expr group = groups.Current;
					state.SelectItems.Add(ExpressionRewriter.W(group, null, countRewriter));
				}
			}
			finally
			{
				if (groups != null)
				{
					((IDisposable) groups).Dispose();
				}
			}
			// An inner Top or Offset replaces the outer one only when it is set. For example,
			// outer Top 10 with inner Top 5 gives 5, while inner Top null keeps 10.
			if (subquery.O() != null)
			{
				state.Top = subquery.O();
			}
			if (subquery.U() != null)
			{
				state.Offset = subquery.U();
			}
			TableInfo result;
			// A subquery with ms() items keeps its own table. Otherwise its table is copied under
			// the outer alias with the join chain cleared, and the caller reattaches the join
			// chain.
			if (subquery.ms().fv() > 0)
			{
				result = subquery.fu();
			}
			else
			{
				result = new TableInfo(subquery.fu().I(), subquery.fu().V(), subquery.fu().A(), alias, (ProjectionItem) null, subquery.fu().H(), subquery.fu().L(), subquery.fu().B(), subquery.fu().Iw(), subquery.fu().II());
			}
			return result;
		}

		/// <summary>
		/// Rejects the merge when the inner list holds a ColumnReference. It also rejects inner
		/// aliases that are referenced while the outer has mh() items, and a limited inner query
		/// when the outer has fK() or is not plain. When the outer has ms() items, an inner WHERE
		/// or HAVING rejects the merge too.
		/// </summary>
		private static bool IsMergeable(ColumnSet outer, ColumnSet inner, bool outerPlain)
		{
			JoinStatement select = (JoinStatement) inner;
			bool hasColumnReference = false;
			IExpressionEnumerator<Expression> columns = select.fJ().fr();
			try
			{
				while (columns.MoveNext())
				{
					Expression column = columns.Current;
					if (column is ColumnReference)
					{
						hasColumnReference = true;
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
			bool aliasReferenced = ReferencesAlias(select.fJ()) && outer.mh().fv() > 0;
			bool limited = select.O() != null || select.U() != null;
			bool limitConflict = limited && (outer.fK() || !outerPlain);
			bool filterAllowed = outer.ms().fv() == 0 || select.fw() == null && select.Y() == null;
			return filterAllowed && !limitConflict && !hasColumnReference && !aliasReferenced;
		}

		/// <summary>
		/// Returns true when any column is an AggregateTerm whose A() is non-null.
		/// </summary>
		private static bool HasQualifiedAggregate(NodeList<Expression> columns)
		{
			IExpressionEnumerator<Expression> enumerator = columns.fr();
			try
			{
				while (enumerator.MoveNext())
				{
					Expression column = enumerator.Current;
					if (!(column is AggregateTerm) || ((AggregateTerm) column).A() == null)
					{
						continue;
					}
					return true;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable) enumerator).Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// Throws a no-support error that names outer.ToString() unless every flag allows the
		/// merge. When both sides are plain, the shape is allowed. When only the outer is plain,
		/// the outer must be unjoined with a null or LiteralNode filter. When only the inner is
		/// plain, the shape is allowed. When neither is plain, it is rejected.
		/// </summary>
		private static void EnsureSupported(ColumnSet outer, ColumnSet inner)
		{
			bool isSelect = inner is JoinStatement;
			bool outerFilterSimple = outer.fw() == null || outer.fw() is LiteralNode;
			bool innerUngrouped = 0 == inner.ms().fv();
			bool outerNotJoined = !outer.fu().ID();
			bool joinAllowed = innerUngrouped ? true : outerNotJoined;
			bool outerPlain = !StringUtility.R(outer.fJ()) && 0 == outer.mh().fv();
			bool innerPlain = !StringUtility.R(inner.fJ()) && 0 == inner.mh().fv();
			bool noQualifiedAggregate = !HasQualifiedAggregate(inner.fJ());
			// When inner.V() is true, the inner query must have fK() false and exactly one column.
			bool columnsAllowed = !inner.V() || inner.V() && !inner.fK() && inner.fJ().fv() == 1;
			bool shapeAllowed = false;
			bool singleSource = true;
			// A Top or Offset on both sides rejects the merge.
			bool bothLimited = (outer.U() != null || outer.O() != null) && (inner.U() != null || inner.O() != null);
			bool innerFlagged = inner.e();
			bool hasSource = inner.fu() != null || (outerNotJoined && outerPlain && outerFilterSimple);
			if (inner is JoinStatement)
			{
				singleSource = ((JoinStatement) inner).H().fv() <= 1;
			}
			if (outerPlain && innerPlain)
			{
				shapeAllowed = true;
			}
			else if (outerPlain)
			{
				if (outerNotJoined && outerFilterSimple)
				{
					shapeAllowed = true;
				}
			}
			else if (innerPlain)
			{
				shapeAllowed = true;
			}
			// At most one side may have order items. For example, two outer items and one inner
			// item make this false, so the method throws.
			bool orderAllowed = outer.my() == null || outer.my().fv() == 0 || inner.my() == null || inner.my().fv() == 0;
			bool supported = (!(inner is IAliasedSource) && IsMergeable(outer, inner, outerPlain) && isSelect && joinAllowed && shapeAllowed && !bothLimited && singleSource && !innerFlagged && columnsAllowed && hasSource && noQualifiedAggregate && orderAllowed);
			if (!supported)
			{
				string title = "Normalization No Support Exception";
				string format = "Normalization is not supported for the SQL statement '{0}'.";
				object[] args = new object[1];
				args[0] = outer.ToString();
				throw ExceptionFactory3.g(title, format, args);
			}
		}

		/// <summary>
		/// Makes two passes: it first collects the names of aliased columns, then checks every
		/// column against them, so an alias defined later still counts for an earlier column.
		/// </summary>
		private static bool ReferencesAlias(NodeList<Expression> columns)
		{
			ItemList<string> aliases = new ItemList<string>();
			Expression column;
			IExpressionEnumerator<Expression> enumerator = columns.fr();
			try
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;
					if (column.ma())
					{
						aliases.Add(column.n());
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable) enumerator).Dispose();
				}
			}
			enumerator = columns.fr();
			try
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;
					if (ReferencesAny(aliases, column))
					{
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable) enumerator).Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// Recurses through aggregate arguments and both sides of binary and comparison nodes. A
		/// column that is itself aliased never matches. Any other expression kind returns false.
		/// </summary>
		private static bool ReferencesAny(ItemList<string> aliases, Expr expr)
		{
			if (expr is AggregateTerm)
			{
				NodeList<Expr> arguments = ((AggregateTerm) expr).V();
				IExpressionEnumerator<Expr> enumerator = arguments.fr();
				try
				{
					while (enumerator.MoveNext())
					{
						Expr argument = enumerator.Current;
						if (ReferencesAny(aliases, argument))
						{
							return true;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable) enumerator).Dispose();
					}
				}
			}
			else if (expr is BinaryNode)
			{
				BinaryNode binary = (BinaryNode) expr;
				if (ReferencesAny(aliases, binary.C()))
				{
					return true;
				}
				if (ReferencesAny(aliases, binary.W()))
				{
					return true;
				}
			}
			else if (expr is ComparisonNode)
			{
				ComparisonNode comparison = (ComparisonNode) expr;
				if (ReferencesAny(aliases, comparison.H()))
				{
					return true;
				}
				if (ReferencesAny(aliases, comparison.I()))
				{
					return true;
				}
			}
			else if (expr is ColumnExpression)
			{
				ColumnExpression column = (ColumnExpression) expr;
				if (column.ma())
				{
					return false;
				}
				ColumnEnumerator<string> names = aliases.CreateEnumerator();
				try
				{
					while (names.MoveNext())
					{
						string name = names.Current;
						if (StringUtil.Ay(name, column.n()))
						{
							return true;
						}
					}
				}
				finally
				{
					if (names != null)
					{
						((IDisposable) names).Dispose();
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Holds the outer statement's parts while subqueries are merged. Create reads them from
		/// the statement, MergeSubquery changes them, and Visit writes them back.
		/// </summary>
		private sealed class NormalizationState
		{
			public NodeList<Expression> Columns;

			public CaptureFilter Where;

			public CaptureFilter Having;

			public NodeList<Expr> SelectItems;

			public NodeList<OrderItem> Sources;

			public Expr Top;

			public Expr Offset;

			public static QueryNormalizer.NormalizationState Create(JoinStatement statement)
			{
				QueryNormalizer.NormalizationState state = new QueryNormalizer.NormalizationState();
				state.Columns = statement.fJ();
				state.SelectItems = statement.mh();
				state.Sources = statement.my();
				state.Where = statement.fw();
				state.Having = statement.Y();
				state.Top = statement.O();
				state.Offset = statement.U();
				QueryNormalizer.NormalizationState result = state;
				return result;
			}
		}
	}
}
