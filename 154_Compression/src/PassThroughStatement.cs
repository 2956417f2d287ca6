/*
 * Runs a table query without statement preparation. Each non-null plan from the base
 * CreateQueryPlan is marked unprepared, CreatePlan builds directly through BuildPlan, caching
 * preparation does nothing, and RegisterPlan returns the reader it receives.
 */
namespace Compression {
	/// <summary>Represents a command that is executed without using a prepared statement.</summary>
internal sealed class PassThroughStatement : CacheableTableQuery {
#region PassThroughStatement : Public
protected internal override void PrepareCaching() {
}
protected internal override IStatement CreateQueryPlan(ConnectionHandle handle, IStatementOptions options) {
IStatement statement = base.CreateQueryPlan(handle, options);
IStatement result;
bool check = statement!=null;
if (check) {
statement.SetUnprepared(true);
}
result = statement;
return result;
}
protected internal override IResultReader CreatePlan() {
IResultReader reader = this.BuildPlan();
return reader;
}
protected internal override IResultReader RegisterPlan(IResultReader reader) {
IResultReader result = reader;
return result;
}
#endregion
}
}
