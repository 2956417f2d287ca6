/*
 * Configures the update builder for MERGE. It rejects the statement when permissions are checked
 * and upserts are unsupported, resolves the target table during column validation only for
 * updatable queries on a connection that is not metadata-only, and reports no source table.
 */
namespace Compression {
	/// <summary>Represents a SQL MERGE command.</summary>
internal sealed class MergeStatement : UpdateStatementBuilder {
#region MergeStatement : Public
protected internal override void ValidateStatement() {
base.ValidateStatement();
bool notAllowed = this.CheckPermissions && this.Connection.Supports(Capability.Upsert)==false && this.Query.GetMerge()!=null;
if (notAllowed) {
throw this.CreateNotAllowedError("MergeStatement", "UPSERT");
}
}
protected internal override void ValidateColumns() {
bool check = this.Connection.IsMetadataOnly()==false;
if (check) {
this.PrepareStatement();
check=this.IsUpdatable();
if (check) {
this.Table = this.ResolveTable();
}
}
}
protected internal override bool HasSourceTable() {
bool hasSource = false;
return hasSource;
}
#endregion
}
}
