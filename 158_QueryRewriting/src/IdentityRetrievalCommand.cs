/*
 * Answers an identity-retrieval query. When the function that QZ returns for SCOPE_IDENTITY gives
 * lw() true, the query runs as an ordinary SelectCommand2. Otherwise the query is read from an
 * empty in-memory result. PrepareForExecution must run first, because it sets the flag that
 * CreateStatement reads.
 */
using QueryRewriting;


namespace QueryRewriting
{
    internal sealed class IdentityRetrievalCommand : QueryCommandBase
    {
        private bool scopeIdentitySupported = false;

        public override void PrepareForExecution()
        {
            ConnectionFunction function = this.ActiveConnection.Ub().QZ(new RoutineReference("SCOPE_IDENTITY", new ColumnCollection<SchemaNode>()));
            this.scopeIdentitySupported = function.lw();
        }

        public override DataReaderWrapper CreateStatement()
        {
            if (this.scopeIdentitySupported)
            {
                SelectCommand2 selectCommand = new SelectCommand2();
                selectCommand.SetConnection(this.ActiveConnection);
                selectCommand.SetQuery(this.CurrentQuery);
                // The delegated select gets timeout 1 instead of this command's timeout, and
                // CaptureTarget runs before its CreateStatement.
                selectCommand.SetTimeout(1);
                selectCommand.CaptureTarget();
                return selectCommand.CreateStatement();
            }

            // The fallback builds a DirectResultSetReader over an empty column list, with
            // CacheMetadata set to Disable on its store and aliases turned off.
            DataReaderWrapper emptyResult = new ResultSetBuilder(this.ActiveConnection, null).WithColumn(new ColumnDescriptor[0], new StringList2()).GetCurrent();
            CreateDefaultStore store = new CreateDefaultStore(this.ActiveConnection, null, new ColumnDescriptor[0]);
            store.j(ConnectionFlag.CacheMetadata, "Disable");
            DirectResultSetReader reader = new DirectResultSetReader(this.ActiveConnection, this.CurrentQuery.j(), emptyResult);
            reader.SetFieldResolver(new Qje(emptyResult.pd()));
            reader.SetCursor(store);
            reader.SetUseAliases(false);
            reader.Initialize();
            return reader;
        }
    }
}
