/*
 * Runs a DROP SCHEMA statement. Validate throws when permissions are checked and DDL is
 * unsupported. CreatePlan plans the query on the connection handle, executes it, and returns the
 * resulting reader after an optional cache reset.
 */
using System;

namespace Compression {
	/// <summary>Represents a command that executes a SQL DROP SCHEMA statement.</summary>
internal sealed class DropSchemaStatement : SqlReader {
#region DropSchemaStatement : Public
protected internal override IResultReader CreatePlan() {
ConnectionHandle handle = this.GetConnectionHandle();
IStatementOptions options = new IStatementOptions(this.Query, this.StatementFlags, null, null);
this.Statement = this.CreateQueryPlan(handle, options);
IResultReader reader = this.GetConnectionHandle().Execute(this.Statement, this.Parameters, this.Behavior);
IResultReader result;
// The cache is reset only when ResetCacheOnSchemaChange is enabled. A reset failure is logged, not
// rethrown, so the executed drop still returns its reader.
bool resetCache = this.Connection.GetBool(ColumnKind.ResetCacheOnSchemaChange, false);
if (resetCache) {
try {
this.ResetCache();
} catch(System.Exception ex) {
this.Connection.Log(3, LogCategory.Execution, "Resetting cache in DROP SCHEMA statement is failed. Error: "+StringUtil.GetMessage(ex));
}
}
result=reader;
return result;
}
protected internal override void Validate() {
base.Validate();
bool notAllowed = this.CheckPermissions && this.Connection.Supports(Capability.Ddl)==false;
if (notAllowed) {
throw this.CreateNotAllowedError("DropSchemaStatement", "DROP SCHEMA");
}
}
#endregion
}
}
