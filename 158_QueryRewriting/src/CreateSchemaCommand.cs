/*
 * Runs a CREATE SCHEMA statement with the same pattern as the other DDL commands. It adds a
 * passthrough read-only check labelled "CREATE SCHEMA", then prepares the statement, executes it
 * through VQ and may reset the schema cache.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
    internal sealed class CreateSchemaCommand : QueryCommandBase
    {
        public override DataReaderWrapper CreateStatement()
        {
            IDataSource dataSource = this.GetStatementFactory();
            IOptions options = new IOptions(this.CurrentQuery, this.Timeout, null, null);
            this.CurrentStatement = this.CreatePreparedStatement(dataSource, options);
            DataReaderWrapper result = this.GetStatementFactory().VQ(this.CurrentStatement, this.Parameters, this.RowLimit);
            // A reset failure is caught and passed to VJ, so the caller still receives the result
            // from VQ.
            if (this.ActiveConnection.dy(ConnectionFlag.ResetCacheAfterDdl, false))
            {
                try
                {
                    this.ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    this.ActiveConnection.VJ(3, LogCategory.MetaCache, "Resetting cache in CREATE SCHEMA statement is failed. Error: " + StringUtil.hR(ex), new object[0]);
                }
            }
            return result;
        }

        public override void CheckCapabilities()
        {
            base.CheckCapabilities();
            if (this.PassthroughEnabled)
            {
                this.CheckReadOnlyRestriction(TraceOptions.FlagOne, "CREATE SCHEMA");
            }
        }
    }
}
