/*
 * Replaces the table qualifier of each column whose table reference has a different alias with a
 * new reference built from the given table's alias, keeping the column's name and alias; all other
 * nodes go through the base rewriter's traversal.
 */
namespace QueryEngine
{
	internal sealed class TableAliasRewriter : SqlExpressionRewriter
	{

		private TableReference2 table;

		protected internal TableAliasRewriter(TableReference2 table)
		{
			this.table = table;
		}

		protected internal override NamedExpression VisitColumn(CommandType column)
		{
			NamedExpression rewritten = column;
			TableReference2 current = column.TableName();
			if (current != null && current.HasDifferentAlias())
			{
				TableReference2 replacement = null;
				// With no table given, the column is rebuilt with a null table reference.
				if (table != null)
				{
					replacement = new TableReference2(table.GetAlias());
				}
				if (column.IsRenamed())
				{
					rewritten = new CommandType(replacement, column.Name(), column.Alias());
				}
				else
				{
					rewritten = new CommandType(replacement, column.Name());
				}
			}
			NamedExpression result = rewritten;
			return result;
		}
	}
}
