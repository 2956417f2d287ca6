/*
 * Binds unqualified column references to one table. WithTable stores the table and returns the
 * same instance, so a shared instance always uses the table from its latest WithTable call. IsLess
 * picks out ColumnRef nodes that have no table and ignores its second argument. Min rebuilds such
 * a column with the stored table, passing any existing alias on as a quoted name so the alias is
 * not dropped.
 */
namespace DataProviders
{
    internal sealed class ColumnQualifier : IPairComparer
    {
        public IPairComparer WithTable(TableSource b)
        {
            this.table = b;
            return this;
        }
        public bool IsLess(SqlExpr b, SqlExpr c)
        {
            bool result = b is ColumnRef && ((ColumnRef)b).GetTable() == null;
            return result;
        }
        public SqlExpr Min(SqlExpr b, SqlExpr c)
        {
            ColumnRef column = (ColumnRef)b;
            SqlExpr result;
            if (column.HasAlias())
            {
                result = new ExpressionBuilder().WithExpression(column).WithTable(this.table).WithQuotedName(column.GetAlias()).Build();
            }
            else
            {
                result = new ExpressionBuilder().WithExpression(column).WithTable(this.table).Build();
            }
            return result;
        }
        private TableSource table;
    }
}
