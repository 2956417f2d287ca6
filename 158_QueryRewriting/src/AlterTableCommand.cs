/*
 * Runs an ALTER statement. CheckCapabilities adds an "ALTER" read-only check under passthrough.
 * CreateStatement then prepares the current query against the statement factory, executes it
 * through VQ and may reset the schema cache afterwards.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
    internal sealed class AlterTableCommand : QueryCommandBase
    {
        public override void CheckCapabilities()
        {
            base.CheckCapabilities();
            if (this.PassthroughEnabled)
            {
                this.CheckReadOnlyRestriction(TraceOptions.FlagOne, "ALTER");
            }
        }

        public override DataReaderWrapper CreateStatement()
        {
            IOptions options = new IOptions(this.CurrentQuery, this.Timeout, null, null);
            IDataSource dataSource = this.GetStatementFactory();
            this.CurrentStatement = this.CreatePreparedStatement(dataSource, options);
            DataReaderWrapper result = dataSource.VQ(this.CurrentStatement, this.Parameters, this.RowLimit);
            // The cache reset runs only after VQ has produced the result. Its exception is caught
            // and passed to VJ, so a cache failure does not replace the DDL result returned below.
            if (this.ActiveConnection.dy(ConnectionFlag.ResetCacheAfterDdl, false))
            {
                try
                {
                    this.ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    this.ActiveConnection.VJ(3, LogCategory.MetaCache, "Resetting cache in ALTER TABLE statement is failed. Error: " + StringUtil.hR(ex), new object[0]);
                }
            }
            return result;
        }
    }
}
