/*
 * Runs a DROP SCHEMA statement. Under passthrough it checks read-only access for "DROP SCHEMA". It
 * then prepares the statement, executes it through VQ and may reset the schema cache.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
    internal sealed class DropSchemaCommand : QueryCommandBase
    {
        public override DataReaderWrapper CreateStatement()
        {
            IDataSource dataSource = this.GetStatementFactory();
            IOptions options = new IOptions(this.CurrentQuery, this.Timeout, null, null);
            this.CurrentStatement = this.CreatePreparedStatement(dataSource, options);
            DataReaderWrapper result = this.GetStatementFactory().VQ(this.CurrentStatement, this.Parameters, this.RowLimit);
            // The reset runs only after VQ has returned. Its exception is caught and passed to VJ,
            // so the caller still receives the DROP result.
            if (this.ActiveConnection.dy(ConnectionFlag.ResetCacheAfterDdl, false))
            {
                try
                {
                    this.ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    this.ActiveConnection.VJ(3, LogCategory.MetaCache, "Resetting cache in DROP SCHEMA statement is failed. Error: " + StringUtil.hR(ex), new object[0]);
                }
            }
            return result;
        }

        public override void CheckCapabilities()
        {
            base.CheckCapabilities();
            if (this.PassthroughEnabled)
            {
                this.CheckReadOnlyRestriction(TraceOptions.FlagOne, "DROP SCHEMA");
            }
        }
    }
}
