/*
 * Runs a DROP statement through the connection core once the provider's operation flag permits it.
 * When ResetCacheOnSchemaChange is on, it then clears the cache.
 */
namespace Archiving {
    using System;
    
    internal sealed class DropTableStatement : CacheStatementBase
    {
        public override CacheReader Build() {
            PlanOwner owner = new PlanOwner(statement, nestingLevel, null, null);
            ConnectionCore core = GetConnectionCore();
            request = CreateMetadata(core, owner);
            CacheReader result = core.CreateCommand(request, parameters, executionMode);
            // The command is created first, so a failed reset is only logged at level 3 and never
            // replaces the returned reader.
            bool condition = !connection.GetBoolSettingOr(ContextKey.ResetCacheOnSchemaChange, false);
            if (!condition) {
                try {
                    ResetCache();
                }
                catch (Exception ex) {
                    connection.WriteLog(3, LogEntry.MetaCache, "Resetting cache in DROP TABLE statement is failed. Error: " + StringUtil.GetExceptionMessage(ex), new object[0]);
                }
            }
            return result;
        }
        
        public override void Validate() {
            base.Validate();
            // The flag is consulted only when checkSupport is set.
            bool condition = !this.checkSupport || connection.HasOperationFlag(OperationFlags.Bit0);
            if (!condition) {
                throw CreateUnsupportedError("DropTableStatement", "DROP");
            }
        }
    }
}
