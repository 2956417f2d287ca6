/*
 * Runs local view statements (create, alter, drop) as a session command on the connection core,
 * after checking a provider operation flag. No cache reset follows.
 */
namespace Archiving {
    internal sealed class LocalViewStatement : CacheStatementBase
    {
        public override void Validate() {
            base.Validate();
            // When rejected, the error names the specific operation found via AsReturn, AsLabel or
            // AsThrow. A drop whose object type does not contain LOCAL VIEW, or any other form, is
            // reported as "Unknown".
            bool condition = !this.checkSupport || connection.HasOperationFlag(OperationFlags.Bit12);
            if (!condition) {
                string operation = "Unknown";
                condition = statement.AsReturn() == null;
                if (!condition) {
                    operation = "CREATE LOCAL VIEW";
                }
                else {
                    condition = statement.AsLabel() == null;
                    if (!condition) {
                        operation = "ALTER LOCAL VIEW";
                    }
                    else {
                        condition = statement.AsThrow() == null;
                        if (!condition) {
                            LocalViewDefinition dropView = statement.AsThrow();
                            condition = !StringUtil.ContainsItem(dropView.GetObjectType(), "LOCAL VIEW");
                            if (!condition) {
                                operation = "DROP LOCAL VIEW";
                            }
                        }
                    }
                }
                throw ErrorFactory3.Create(ErrorCode.General, "The provider does not allow the \"{0}\" operation.", new object[] {
                        operation
                    });
            }
        }
        
        public override CacheReader Build() {
            PlanOwner owner = new PlanOwner(statement, nestingLevel, null, null);
            ConnectionCore core = GetConnectionCore();
            // Unlike the table statements, the request comes from CreateSession rather than
            // CreateMetadata.
            request = core.CreateSession(owner);
            CacheReader c = core.CreateCommand(request, parameters, executionMode);
            return c;
        }
    }
}
