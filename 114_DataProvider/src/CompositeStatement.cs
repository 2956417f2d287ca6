/*
 * Runs a fixed sequence of statements as one command whose results are read one after another.
 * Execute runs the statement at the current index, which starts at 0, and wraps its cursor in a
 * MultiResultSetReader. That reader then calls ComputeCacheKey to step the index, followed by
 * GetSession and Execute for the next statement, using the arguments stored on this composite.
 */
namespace DataProvider
{
    internal class CompositeStatement : StatementBase
    {
        private StatementBase[] statements;
        private MultiResultSetReader reader;
        private int index = -1;
        public CompositeStatement(MongoConnection b, StatementBase[] d)
        {
            this.Session = b;
            this.statements = d;
            this.reader = null;
            this.index = 0;
        }

        public override IRecordCursor Execute(QueryParameters b)
        {
            this.Arguments = b;
            StatementBase d = this.GetSession();

            if (d == null)
            {
                throw new DataAccessException("EvdeFenStatement", CacheErrors.T("No statement to execute."));
            }
            IRecordCursor e = d.Execute(this.Arguments);
            this.reader = new MultiResultSetReader(this, e);
            return this.reader;
        }
        protected internal override IRecordCursor CreateResult()
        {
            return null;
        }
        protected internal bool ComputeCacheKey()
        {
            // Steps to the next statement and copies its request, mode and offset onto this
            // object. Past the end the index is parked at -2: a later call raises it to -1, which
            // fails the range check and parks it at -2 again, so an exhausted sequence keeps
            // returning false.
            this.index++;

            if (this.index > -1 && this.index < this.statements.Length)
            {
                StatementBase b = this.GetSession();
                this.Request = b.GetRequest();
                this.ExecutionMode = b.GetExecutionMode();
                this.Offset = b.GetOffset();
                return true;
            }
            else
            {
                this.Request = null;
                this.index = -2;
                return false;
            }
        }

        public StatementBase GetSession()
        {
            if (this.statements == null)
            {
                return null;
            }
            else
            {
                if (this.index < 0 || this.index >= this.statements.Length)
                {
                    return null;
                }
                return this.statements[this.index];
            }
        }
    }

}
