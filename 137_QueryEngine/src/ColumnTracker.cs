/*
 * Walks a statement's tables with a QueryTreeRewriter in Analyze mode, calling
 * verifier.VerifyNames on each table before the base rewrite handles it.
 */
namespace QueryEngine
{
    internal sealed class ColumnTracker : QueryTreeRewriter
    {
        private GWh verifier;
        public ColumnTracker(GWh verifier)
        {
            this.verifier=verifier;
        }
        public void Track(DbObject node)
        {
            this.currentStage=ExecutionMode.Analyze;
            if (node is JoinStatement)
            {
                JoinStatement statement = (JoinStatement)node;
                this.Rewrite(statement.H());
            }
            else
            {
                // Non-join nodes are walked only from fu(), and nothing is visited when it is
                // null.
                if (node.fu()!=null)
                {
                    this.Rewrite(node.fu());
                }
            }
        }

        protected override TableInfo Rewrite(TableInfo table)
        {
            this.verifier.VerifyNames(null, table);
            return base.Rewrite(table);
        }
    }
}
