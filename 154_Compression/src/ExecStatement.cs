/*
 * Executes a statement through a MetadataConnection built from the connection and its handle,
 * preparing it with the statement flags and returning the executor's reader unchanged.
 */
namespace Compression {
internal sealed class ExecStatement : SqlReader {
#region ExecStatement : Public
protected internal override IResultReader CreatePlan() {
MetadataConnection connection = new MetadataConnection(this.Connection, this.GetConnectionHandle());
this.Statement = connection.Prepare(new IStatementOptions(this.Query, this.GetStatementFlags(), null, null));
IResultReader reader = connection.Execute(this.Statement, this.Parameters, this.GetBehavior());
return reader;
}
#endregion
}
}
