/*
 * Statement step that hands the cH statement's u() value to the provider's ol when the provider
 * implements IResultProvider. A DataException, or a provider without that interface, produces a
 * level 0 "Query Ignored" message instead. A null statement does nothing. Every path returns the
 * ApplyLimit(0) result.
 */
namespace QueryEngine
{
    internal sealed class SqlQueryStep : StatementBase
    {
        protected internal override DbConnection2 Execute()
        {
            BaseProvider provider = this.v();
            if (provider is IResultProvider)
            {
                try
                {
                    Fts statement = this.F.cH();
                    if (statement != null)
                    {
                        ((IResultProvider)provider).ol(statement.u());
                    }
                }
                catch (DataException ex)
                {
                    this.V.Tl("Query Ignored: \"" + this.F.g() + "\". " + ExceptionFormatter.R(ex), 0, "SQL ", "Messag");
                }
            }
            else
            {
                this.V.Tl("Query Ignored: \"" + this.F.g() + "\". ", 0, "SQL ", "Messag");
            }
            return new ResultSetBuilder(this.j, null).ApplyLimit(0).GetResultSet();
        }
    }
}
