/*
 * Runs an ALTER TABLE statement. Validate rejects it when permissions are checked and the
 * connection lacks DDL support. CreatePlan builds a query plan on the connection handle, executes
 * it with the statement's parameters and behavior, and can then reset the cache.
 */
using System;

namespace Compression {
	/// <summary>This visitor generates commands that modify a table using ALTER TABLE statement.</summary>
internal sealed class AlterTableStatement : SqlReader {
#region AlterTableStatement : Public
protected internal override void Validate() {
base.Validate();
bool notAllowed = this.CheckPermissions && this.Connection.Supports(Capability.Ddl)==false;

if (notAllowed) {
throw this.CreateNotAllowedError("AlterTableStatement", "ALTER");
}
}
protected internal override IResultReader CreatePlan() {
IStatementOptions options = new IStatementOptions(this.Query, this.StatementFlags, null, null);
ConnectionHandle handle = this.GetConnectionHandle();
this.Statement = this.CreateQueryPlan(handle, options);
IResultReader reader = handle.Execute(this.Statement, this.Parameters, this.Behavior);
IResultReader result;
bool resetCache = this.Connection.GetBool(ColumnKind.ResetCacheOnSchemaChange, false);
// The reset happens only when ResetCacheOnSchemaChange is enabled, since it defaults to false. A
// reset failure is only logged, so the reader from the executed statement is still returned.
if (resetCache) {
try {
this.ResetCache();
} catch(System.Exception ex) {
this.Connection.Log(3, LogCategory.Execution, "Resetting cache in ALTER TABLE statement is failed. Error: "+StringUtil.GetMessage(ex));
}
}
result=reader;
return result;
}
#endregion
}
}
