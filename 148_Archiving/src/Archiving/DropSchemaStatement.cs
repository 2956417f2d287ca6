/*
 * Runs a DROP SCHEMA statement through the connection core once the provider's operation flag
 * permits it. When ResetCacheOnSchemaChange is on, it then clears the cache.
 */
namespace Archiving {
    using System;
    
    internal sealed class DropSchemaStatement : CacheStatementBase
    {
        public override CacheReader Build() {
            ConnectionCore core = GetConnectionCore();
            PlanOwner owner = new PlanOwner(statement, nestingLevel, null, null);
            request = CreateMetadata(core, owner);
            CacheReader result = GetConnectionCore().CreateCommand(request, parameters, executionMode);
            // The reset comes after the command is built, so a reset failure is logged at level 3
            // and the result is still returned.
            bool condition = !connection.GetBoolSettingOr(ContextKey.ResetCacheOnSchemaChange, false);
            if (!condition) {
                try {
                    ResetCache();
                }
                catch (Exception ex) {
                    connection.WriteLog(3, LogEntry.MetaCache, "Resetting cache in DROP SCHEMA statement is failed. Error: " + StringUtil.GetExceptionMessage(ex), new object[0]);
                }
            }
            return result;
        }
        
        public override void Validate() {
            base.Validate();
            // The check applies only when checkSupport is set; otherwise the statement passes
            // without consulting the flag.
            bool condition = !this.checkSupport || connection.HasOperationFlag(OperationFlags.Bit0);
            if (!condition) {
                throw CreateUnsupportedError("DropSchemaStatement", "DROP SCHEMA");
            }
        }
    }
}
