/*
 * Runs UPSERT statements on the statement base. Initialize prepares the statement, resolves the
 * target table when it is updatable, prepares batching when the connection is not read-only and
 * batching is enabled, and records the statement flags. GetExecutionMode picks a mode from the row
 * count and bulk settings. BuildSql writes an UPSERT into the target that reads the same columns
 * from the target's temp table.
 */
namespace Compression {
	/// <summary>Represents a command that executes a SQL UPSERT statement.</summary>
internal sealed class UpsertStatement : StatementBase {
#region UpsertStatement : Public
protected internal override void Initialize() {
this.PrepareStatement();
bool check = this.IsUpdatable();
if (check) {
this.Table = this.ResolveTable();
}
check=this.Connection.GetOptions().IsReadOnly()==false && this.BatchEnabled;
if (check) {
this.PrepareBatch();
}
this.ResolvedFlags = this.GetStatementFlags();
}
protected internal override int GetExecutionMode(EvaluationContext context, IOperation operation) {
UpsertOperation upsert;
IExpressionList<ExpressionNode2[]> rows;
int mode;
bool check = operation is UpsertOperation;
if (check) {
upsert = (UpsertOperation)operation;
rows = upsert.GetRows();
// Single-row or empty upserts, and operations that are not upserts, use mode 0. With several rows,
// BulkMode General gives 3, an allowed bulk upsert gives 1, and anything else gives 2. For
// example, three rows with BulkMode General give 3.
check=rows.Size()<=1;
if (check) {
mode=0;
}
else {
check=StringUtil.EqualsIgnoreCase("General", this.Connection.GetString(ColumnKind.BulkMode));
if (check) {
mode=3;
}
else {
check=this.IsBulkUpsertAllowed()==true;
if (check) {
mode=1;
}
else {
mode=2;
}
}
}
}
else {
mode=0;
}
return mode;
}
protected internal override void Validate() {
base.Validate();
bool notAllowed = this.CheckPermissions && this.Connection.Supports(Capability.Upsert)==false && this.Query.GetUpsert()!=null;
if (notAllowed) {
throw this.CreateNotAllowedError("UpsertStatement", "UPSERT");
}
}
protected internal override bool IsBulkUpsertAllowed() {
// Requires the word BULK_UPSERT in the operation options and a BulkMode other than General. That
// means it is false whenever the mode-3 branch above would apply.
bool allowed = StringUtil.ContainsWord(this.Connection.GetOperationOptions(this.Query.GetOperation()), "BULK_UPSERT")==true && StringUtil.EqualsIgnoreCase("General", this.Connection.GetString(ColumnKind.BulkMode))==false;
return allowed;
}
protected internal override bool HasTargetSource() {
// Only an upsert that has a source counts as having one; a missing query or upsert gives false.
bool hasSource = this.Query!=null && (this.Query.GetUpsert()!=null && this.Query.GetUpsert().GetSource()!=null);
return hasSource;
}
protected internal override UriResolver GetTargetTable() {
SchemaRestrictions source;
UriResolver table;
bool missing = this.Query==null || (this.Query.GetUpsert()==null || this.Query.GetUpsert().GetSource()==null);
if (missing) {
table=null;
}
else {
source=this.Query.GetUpsert().GetSource();
table=source.GetTable();
}
return table;
}
protected internal override string BuildSql(IExpressionList<EntityProperty> columns, ColumnInfo[] keyColumns) {
UpsertOperation upsert = new UpsertOperation(null);
upsert.SetTable(this.Table);
upsert.SetColumns(columns);
SchemaRestrictions source = new ExpandExpression(null);
source.SetTable(DummyNames.ToTempTable(this.Table));
source.SetColumns(columns);
upsert.SetSource(source);
SqlWriter writer = SqlWriter.Create();
writer.Write(upsert);
string sql = writer.ToSql();
return sql;
}
#endregion
}
}
