/*
 * Statement step that passes the text from the cy clause's B() to EntryRegistry.SetFlag with
 * false, unless the text passes the yv check; it then returns the ApplyLimit(0) result.
 */
namespace QueryEngine
{
    internal sealed class SessionSetupStep : StatementBase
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
            Fsk clause = this.F.cy();
            string text = clause.B();
            if (!StringUtil.yv(text))
            {
                EntryRegistry.SetFlag(text, false);
            }
            return new ResultSetBuilder(this.j, null).ApplyLimit(0).GetResultSet();
        }
    }
}
