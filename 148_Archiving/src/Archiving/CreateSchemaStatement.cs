/*
 * Runs a CREATE SCHEMA statement through the connection core once the provider's operation flag
 * permits it. When ResetCacheOnSchemaChange is on, it then clears the cache.
 */
namespace Archiving {
    using System;
    
    internal sealed class CreateSchemaStatement: CacheStatementBase
    {
        public override CacheReader Build() {
            ConnectionCore core = GetConnectionCore();
            PlanOwner owner = new PlanOwner(statement, nestingLevel, null, null);
            request = CreateMetadata(core, owner);
            CacheReader result = GetConnectionCore().CreateCommand(request, parameters, executionMode);
            // The reset follows command creation, so a reset failure is logged at level 3 and the
            // built reader is still returned.
            bool condition = !connection.GetBoolSettingOr(ContextKey.ResetCacheOnSchemaChange, false);
            if (!condition) {
                try {
                    ResetCache();
                }
                catch (Exception ex) {
                    connection.WriteLog(3, LogEntry.MetaCache, "Resetting cache in CREATE SCHEMA statement is failed. Error: " + StringUtil.GetExceptionMessage(ex), new object[0]);
                }
            }
            return result;
        }
        
        public override void Validate() {
            base.Validate();
            // The support check applies only when checkSupport is set; otherwise the flag is
            // ignored.
            bool condition = !this.checkSupport || connection.HasOperationFlag(OperationFlags.Bit0);
            if (!condition) {
                throw CreateUnsupportedError("CreateSchemaStatement", "CREATE SCHEMA");
            }
        }
    }
}
