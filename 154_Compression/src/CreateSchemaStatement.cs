/*
 * Runs a CREATE SCHEMA statement. CreatePlan plans the query on the connection handle, executes
 * it, and can then reset the cache. Validate throws a not-allowed error when permissions are
 * checked and the connection reports no DDL support.
 */
using System;

namespace Compression {
	/// <summary>Represents a command that executes a SQL CREATE SCHEMA statement.</summary>
internal sealed class CreateSchemaStatement : SqlReader {
#region CreateSchemaStatement : Public
protected internal override IResultReader CreatePlan() {
ConnectionHandle handle = this.GetConnectionHandle();
IStatementOptions options = new IStatementOptions(this.Query, this.StatementFlags, null, null);
this.Statement = this.CreateQueryPlan(handle, options);
IResultReader reader = this.GetConnectionHandle().Execute(this.Statement, this.Parameters, this.Behavior);
IResultReader result;
// The cache is reset only when the connection enables ResetCacheOnSchemaChange. Reset errors are
// logged and swallowed, so the schema change itself is still reported through the returned reader.
bool resetCache = this.Connection.GetBool(ColumnKind.ResetCacheOnSchemaChange, false);
if (resetCache) {
try {
this.ResetCache();
} catch(System.Exception ex) {
this.Connection.Log(3, LogCategory.Execution, "Resetting cache in CREATE SCHEMA statement is failed. Error: "+StringUtil.GetMessage(ex));
}
}
result=reader;
return result;
}
protected internal override void Validate() {
base.Validate();
bool notAllowed = this.CheckPermissions && this.Connection.Supports(Capability.Ddl)==false;
if (notAllowed) {
throw this.CreateNotAllowedError("CreateSchemaStatement", "CREATE SCHEMA");
}
}
#endregion
}
}
