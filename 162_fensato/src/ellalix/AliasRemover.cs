/*
 * Rewrites select columns so that aliased column references and function calls are rebuilt without
 * their alias; every other column passes through untouched.
 */
namespace ellalix
{
    internal sealed class AliasRemover : SqlVisitor
    {
        protected override SqlColumn Rewrite(SqlColumn column)
        {
            SqlColumn result;
            if (!column.HasAlias())
            {
                result = column;
            }
            else if (column is SqlColumnRef)
            {
                // Only the table and name are carried into the new reference, so the alias is
                // dropped.
                result = new SqlColumnRef(column.GetTable(), column.GetName());
            }
            else if (column is SqlFunction)
            {
                var function = (SqlFunction) column;
                result = new SqlFunction(function.GetName(), function.GetArguments());
            }
            else
            {
                result = column;
            }
            return result;
        }
    }
}
