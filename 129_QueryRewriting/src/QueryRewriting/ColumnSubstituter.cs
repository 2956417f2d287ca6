/*
 * Rewrites column references that carry no table so they name a chosen source table, keeping the
 * alias when IsNullable() is true.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Points unqualified column references at a given source table.
	/// </summary>
	internal sealed class ColumnSubstituter : BaseMapper
	{
		/// <summary>
		/// Set by WithSourceTable, which returns this same instance, so every caller sharing the
		/// substituter must set the table before each rewrite.
		/// </summary>
		private SqlTable sourceTable;

		public BaseMapper WithSourceTable(SqlTable table)
		{
			sourceTable = table;
			return this;
		}

		public bool IsUnqualifiedColumn(Expression node, Expression parent)
		{
			return node is ColumnReference && ((ColumnReference)node).GetTable() == null;
		}

		public Expression SubstituteColumn(Expression node, Expression parent)
		{
			ColumnReference column = (ColumnReference)node;
			Expression retVal;
			if (column.IsNullable())
			{
				retVal = new ExpressionCopyBuilder().WithExpression(column).WithTableSource(sourceTable).WithAlias(column.GetAlias()).Build();
			}
			else
			{
				retVal = new ExpressionCopyBuilder().WithExpression(column).WithTableSource(sourceTable).Build();
			}
			return retVal;
		}
	}
}
