/*
 * Walks a filter tree recursively and gathers each ColumnExpression it reaches into one list, in
 * the order they are met. Four mutually recursive helpers split the work by node kind: filters,
 * general expressions, column sets (selects and aliased sources), and tables with their joins.
 * Node kinds that match no branch are skipped without error, and duplicates are kept.
 */
using System;

namespace QueryEngine
{
	internal sealed class ParameterCollector
	{
		public static ItemList<Expression> CollectParameters(CaptureFilter filter)
		{
			// A fresh list is returned on every call; it is empty when the tree holds no
			// ColumnExpression.
			ItemList<Expression> results = new ItemList<Expression>();
			AddFromFilter(results, filter);
			ItemList<Expression> collected = results;
			return collected;
		}

		private static void AddFromColumn(ItemList<Expression> results, Expression column)
		{
			// For an aggregate term each argument is visited. A column reference or alias visits
			// its inner fZ() expression, and a plain ColumnExpression is added itself.
			if (column is AggregateTerm)
			{
				Expr argument;
				IExpressionEnumerator<Expr> arguments = ((AggregateTerm)column).V().fr();
				// The enumerator is disposed in finally, so it is released even when a nested
				// visit throws.
				try {
					while (arguments.MoveNext())
					{
						argument = arguments.Current;
						AddFromExpr(results,argument);
					}
				}
				finally {
					if (arguments != null)
						((System.IDisposable)arguments).Dispose();
				}
			}
			else if ((column is ColumnReference) || (column is AliasExpr))
			{
				AddFromExpr(results,column.fZ());
			}
			else if (column is ColumnExpression)
			{
				results.Add(column);
			}
		}

		private static void AddFromTable(ItemList<Expression> results, TableInfo table)
		{
			// A table contributes its own column set first. If it has a join, the join's filter,
			// the joined table (recursively) and the expressions from table.B().M() follow.
			AddFromColumnSet(results,table.L());

			ProjectionItem join = table.R();

			if (join != null)
			{
				Expr condition;

				AddFromFilter(results,join.S());
				AddFromTable(results,join.U());

				IExpressionEnumerator<Expr> conditions = table.B().M().fr();
				try {
					while (conditions.MoveNext())
					{
						condition = conditions.Current;
						AddFromExpr(results,condition);
					}
				}
				finally {
					if (conditions != null)
						((System.IDisposable)conditions).Dispose();
				}
			}
		}

		private static void AddFromColumnSet(ItemList<Expression> results, ColumnSet source)
		{
			// Aliased sources visit both column sets, I() then U(). Selects visit the select list,
			// then the fw() filter, then each table from H().
			if (source is IAliasedSource)
			{
				IAliasedSource aliased = (IAliasedSource)source;
				AddFromColumnSet(results,aliased.I());
				AddFromColumnSet(results,aliased.U());
			}
			else if (source is JoinStatement)
			{
				JoinStatement select = (JoinStatement)source;
				Expression column;

				IExpressionEnumerator<Expression> columns = select.fJ().fr();
				try {
					while (columns.MoveNext())
					{
						column = columns.Current;
						AddFromColumn(results,column);
					}
				}
				finally {
					if (columns != null)
						((System.IDisposable)columns).Dispose();
				}

				AddFromFilter(results,select.fw());

				TableInfo table;

				IExpressionEnumerator<TableInfo> tables = select.H().fr();
				try {
					while (tables.MoveNext())
					{
						table = tables.Current;
						AddFromTable(results,table);
					}
				}
				finally {
					if (tables != null)
						((System.IDisposable)tables).Dispose();
				}
			}
		}

		private static void AddFromExpr(ItemList<Expression> results, Expr expression)
		{
			if (expression is Expression)
			{
				AddFromColumn(results,(Expression)expression);
			}
			else if (expression is GroupingNode)
			{
				AddFromColumnSet(results,((GroupingNode)expression).M());
			}
			else if (expression is BinaryExpr)
			{
				// Binary expressions visit the left side, then the right; lists visit each item in
				// order.
				AddFromExpr(results,((BinaryExpr)expression).C());
				AddFromExpr(results,((BinaryExpr)expression).e());
			}
			else if (expression is CaptureFilter)
			{
				AddFromFilter(results,(CaptureFilter)expression);
			}
			else if (expression is ExprList)
			{
				foreach (Expr item in ((ExprList)expression).S())
				{
					AddFromExpr(results,item);
				}
			}
		}

		private static void AddFromFilter(ItemList<Expression> results, CaptureFilter filter)
		{
			if (filter is BinaryNode)
			{
				BinaryNode binary = (BinaryNode)filter;
				AddFromExpr(results,binary.C());
				AddFromExpr(results,binary.W());
			}
			else if (filter is NotExpr)
			{
				NotExpr negation = (NotExpr)filter;
				AddFromExpr(results,negation.U());
			}
			else if (filter is LiteralNode)
			{
				LiteralNode literal = (LiteralNode)filter;
				AddFromColumnSet(results,literal.L());
			}
			else if (filter is CastNode2)
			{
				CastNode2 cast = (CastNode2)filter;
				AddFromExpr(results,cast.H());

				Expr target = cast.I();
				// When the cast has a target, it is treated as a GroupingNode and its column set
				// is visited.
				if (target != null)
				{
					AddFromColumnSet(results,((GroupingNode)target).M());
				}
			}
			else if (filter is ComparisonNode)
			{
				ComparisonNode comparison = (ComparisonNode)filter;
				// H() and I() are visited only when H() is non-null, and I() is also skipped when
				// k() matches "PREDICT TRUE". R() is always visited.
				if (comparison.H() != null)
				{
					AddFromExpr(results,comparison.H());

					if (!StringUtil.Ay("PREDICT TRUE", comparison.k()))
					{
						AddFromExpr(results,comparison.I());
					}
				}
				AddFromExpr(results,comparison.R());
			}
		}
	}
}
