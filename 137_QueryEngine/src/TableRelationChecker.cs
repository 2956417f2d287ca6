/*
 * Visitor that applies QueryChecker.CheckAlias to both sides of each visited ComparisonNode whose
 * two sides are Expressions, resolving qualifiers against two table lists. Its static Check starts
 * a full check of a derived table by collecting that table's tables and running a new QueryChecker
 * over them, so the two visitors recurse into each other.
 */
using System;

namespace QueryEngine
{
	/// <summary>Checks table correlations expression = expression in JOIN .. ON.</summary>
	/// <remarks>Checks table correlations expression = expression in JOIN .. ON.</remarks>
	internal sealed class TableRelationChecker : IVisitor
	{
		/// <summary>Creates table correlations check visitor.</summary>
		/// <remarks>Creates table correlations check visitor.</remarks>
		public TableRelationChecker(NodeList<TableInfo> tablesLocal1, NodeList<TableInfo> tablesLocal2)
		{
			this.tables1 = tablesLocal1;
			this.tables2 = tablesLocal2;
		}

		public void Traverse(TableInfo t)
		{
		}

		public void Traverse(DbObject vl)
		{
		}

		public void Traverse(Expression ex)
		{
		}

		public void Traverse(CaptureFilter jex)
		{
			if (jex is ComparisonNode)
			{
				ComparisonNode jex2 = (ComparisonNode)jex;
				if (jex2.H() is Expression && jex2.I() is Expression)
				{
					Expression left = (Expression)jex2.H();
					Expression right = (Expression)jex2.I();
					QueryChecker.CheckAlias(left, this.tables1, this.tables2);
					QueryChecker.CheckAlias(right, this.tables1, this.tables2);
				}
			}
		}

		public void Traverse(TableReference q)
		{
		}

		public static void Check(TableInfo expr)
		{
			// When IN is true, the ColumnSet from L is checked. Otherwise, when IV is true, H is
			// wrapped in a JoinStatement with a single ProjectionClause column so that CheckSelect
			// can collect it. When neither holds, nothing is checked.
			if (expr.IN())
			{
				ColumnSet stmt2 = expr.L();
				try
				{
					TableRelationChecker.CheckSelect(stmt2);
					return;
				}
				catch (Exception ex)
				{
					// Failures in either branch surface as CdcException with source
					// SqlTableRelationChecker, carrying only the jE message.
					throw new CdcException("SqlTableRelationChecker", StringUtil.jE(ex));
				}
			}
			if (expr.IV())
			{
				TableInfo stmt = expr.H();
				try
				{
					NodeList<Expression> cols = new NodeList<Expression>();
					cols.Add(new ProjectionClause());
					JoinStatement sel = new JoinStatement(cols, null, null, new NodeList<OrderItem>(), new NodeList<Expr>(), false, stmt, new NodeList<BoolConstant>(), false, null, null, false, null);
					TableRelationChecker.CheckSelect(sel);
				}
				catch (Exception ex2)
				{
					throw new CdcException("SqlTableRelationChecker", StringUtil.jE(ex2));
				}
			}
		}

		private static void CheckSelect(ColumnSet stmt)
		{
			NodeList<TableInfo> localTableSet = new NodeList<TableInfo>();
			TableCollector regExpr = new TableCollector(localTableSet, new AllCollectRule());
			stmt.Accept(regExpr);
			stmt.Accept(new QueryChecker(localTableSet));
		}

		private readonly NodeList<TableInfo> tables1;

		private readonly NodeList<TableInfo> tables2;
	}
}
