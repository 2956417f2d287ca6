/*
 * Runs an ALTER statement through the command factory and then clears the cached schema if the
 * ResetCacheOnDdl connection option is on, which it is not by default. ValidatePassThrough is
 * checked before execution and refuses the statement when pass-through is enabled but the DDL flag
 * is not allowed.
 */
using System;

namespace DataProvider
{
    internal sealed class AlterTableStatement : DataStatement
    {
        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            // With pass-through off no permission is needed; with it on, the DDL scripting flag
            // must be allowed.
            bool allowed = !this.AllowPassThrough || Database.IsAllowed(ScriptingOptions.DdlFlag);
            if (!allowed)
            {
                throw this.CreateReadOnlyError("AlterTableStatement", "ALTER");
            }
        }

        protected internal override ResultSet BuildResult()
        {
            NamedItem item = new NamedItem(Query, Options, null, null);
            IStatementBuilder builder = this.GetCommandFactory();
            PreparedCommand = CreateCommand(builder, item);
            ResultSet result = builder.CreateTable(PreparedCommand, Parameters2, ExecutionMode2);
            bool skip = !Database.GetBoolOption(ConnectionOption.ResetCacheOnDdl, false);
            if (!skip)
            {
                // A failed cache reset is only logged at level 3. The ALTER has already run, so
                // its result is still returned.
                try
                {
                    this.ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    Database.Log(3, LogEntry.MetaCacheLog, "Resetting cache in ALTER TABLE statement is failed. Error: " + StringUtil.GetExceptionMessage(ex), new object[0]);
                }
            }
            return result;
        }
    }
}
