/*
 * Runs an ALTER statement through the connection core once the provider's operation flag permits
 * it. When the ResetCacheOnSchemaChange setting is on, it then clears the cache.
 */
namespace Archiving {
    using System;
    
    internal sealed class AlterTableStatement: CacheStatementBase
    {
        public override void Validate() {
            base.Validate();
            // The flag is consulted only when checkSupport is set; with checkSupport off, every
            // ALTER passes.
            bool condition = !this.checkSupport || connection.HasOperationFlag(OperationFlags.Bit0);
            if (!condition) {
                throw CreateUnsupportedError("AlterTableStatement", "ALTER");
            }
        }
        
        public override CacheReader Build() {
            PlanOwner owner = new PlanOwner(statement, nestingLevel, null, null);
            ConnectionCore core = GetConnectionCore();
            request = CreateMetadata(core, owner);
            CacheReader query = core.CreateCommand(request, parameters, executionMode);
            // The command is created before the reset, so a failed reset is only logged at level 3
            // and the caller still gets the reader.
            bool condition = !connection.GetBoolSettingOr(ContextKey.ResetCacheOnSchemaChange, false);
            if (!condition) {
                try {
                    ResetCache();
                }
                catch (Exception ex) {
                    connection.WriteLog(3, LogEntry.MetaCache, "Resetting cache in ALTER TABLE statement is failed. Error: " + StringUtil.GetExceptionMessage(ex), new object[0]);
                }
            }
            return query;
        }
    }
}
