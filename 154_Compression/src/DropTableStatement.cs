/*
 * Runs a DROP TABLE statement. Validate rejects it when permissions are checked and DDL is
 * unsupported. CreatePlan builds and executes the plan on one connection handle, then may reset
 * the cache.
 */
using System;

namespace Compression {
	/// <summary>Represents a command that executes a SQL DROP TABLE statement.</summary>
internal sealed class DropTableStatement : SqlReader {
#region DropTableStatement : Public
protected internal override IResultReader CreatePlan() {
IStatementOptions options = new IStatementOptions(this.Query, this.StatementFlags, null, null);
ConnectionHandle handle = this.GetConnectionHandle();
this.Statement = this.CreateQueryPlan(handle, options);
IResultReader reader = handle.Execute(this.Statement, this.Parameters, this.Behavior);
IResultReader result;
// ResetCacheOnSchemaChange defaults to false, so the reset is opt-in. Any exception from
// ResetCache is logged, and the drop's reader is returned regardless.
bool resetCache = this.Connection.GetBool(ColumnKind.ResetCacheOnSchemaChange, false);

if (resetCache) {
try {
this.ResetCache();
} catch(System.Exception ex) {
this.Connection.Log(3, LogCategory.Execution, "Resetting cache in DROP TABLE statement is failed. Error: "+StringUtil.GetMessage(ex));
}
}
result=reader;
return result;
}
protected internal override void Validate() {
base.Validate();
bool notAllowed = this.CheckPermissions && this.Connection.Supports(Capability.Ddl)==false;
if (notAllowed) {
throw this.CreateNotAllowedError("DropTableStatement", "DROP");
}
}
#endregion
}
}
