/*
 * Runs CREATE, ALTER and DROP LOCAL VIEW statements by preparing and executing them on the
 * connection handle. Validate throws when permissions are checked and the connection lacks local
 * view support.
 */
namespace Compression {
	/// <summary>Represents a command that executes a SQL CREATE LOCAL VIEW, ALTER LOCAL VIEW or DROP LOCAL VIEW statement.</summary>
internal sealed class UpdateViewStatement : SqlReader {
#region UpdateViewStatement : Public
protected internal override void Validate() {
base.Validate();
bool check = this.CheckPermissions && this.Connection.Supports(Capability.LocalViews)==false;
if (check) {
// The operation name only shapes the error text. It stays Unknown for a DROP whose object type is
// not LOCAL VIEW and for any other operation, and the error is thrown in every case.
string operation = "Unknown";
check=this.Query.GetCreateView()!=null;
if (check) {
operation="CREATE LOCAL VIEW";
}
else {
check=this.Query.GetAlterView()!=null;
if (check) {
operation="ALTER LOCAL VIEW";
}
else {
check=this.Query.GetDrop()!=null;
if (check) {
DropOperation drop = this.Query.GetDrop();
check = StringUtil.EqualsIgnoreCase(drop.GetObjectType(), "LOCAL VIEW");
if (check) {
operation="DROP LOCAL VIEW";
}
}
}
}
string name = "UpdateViewStatement";
string message = "The provider does not allow the \"{0}\" operation.";
object[] args = new object[1];
args[0] = operation;
throw ResourceFormatter.CreateError(name, message, args);
}
}
protected internal override IResultReader CreatePlan() {
IStatementOptions options = new IStatementOptions(this.Query, this.StatementFlags, null, null);
ConnectionHandle handle = this.GetConnectionHandle();
this.Statement = handle.Prepare(options);
IResultReader reader = handle.Execute(this.Statement, this.Parameters, this.Behavior);
return reader;
}
#endregion
}
}
