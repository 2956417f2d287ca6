/*
 * Statement step with no setup and no result transformation; its Execute returns the
 * ResultSetBuilder output with ApplyLimit given 0.
 */
namespace QueryEngine
{
    internal sealed class EmptyResultStep : StatementBase
    {
        protected internal override void Initialize()
        {
        }
        protected internal override DbConnection2 TransformResult(DbConnection2 result)
        {
            return result;
        }
        protected internal override DbConnection2 Execute()
        {
            return new ResultSetBuilder(this.j, null).ApplyLimit(0).GetResultSet();
        }
    }
}
