/*
 * Executes CREATE TABLE in one of two ways. Validate decides whether the GenerateSchemaFiles
 * property equals OnCreate and is not overridden by a hidden flag, and stores that in
 * generateSchemaFiles. CreatePlan then either runs the CreateUserTable.rsb script through a lazily
 * created SchemaQuery2, or plans and executes the statement on the connection handle. Either path
 * ends with an optional cache reset whose failures are only logged. Validate must run before
 * CreatePlan, or the script path is never taken.
 */
using System;

namespace Compression {
	/// <summary>Represents a command that executes a SQL CREATE TABLE statement.</summary>
internal sealed class CreateTableStatement : SqlReader {
#region CreateTableStatement : Private
		/// <summary>
		/// Created on first use by GetSchemaQuery and reused for every later call on this
		/// statement.
		/// </summary>
		private SchemaQuery2 schemaQuery;
		/// <summary>
		/// Assigned only by Validate, so it stays false, and CreatePlan executes directly, until
		/// Validate has run.
		/// </summary>
		private bool generateSchemaFiles=false;
#endregion

#region CreateTableStatement : Public
protected internal override IResultReader CreatePlan() {
IStatementOptions options = new IStatementOptions(this.Query, this.StatementFlags, null, null);
IResultReader reader;
ConnectionHandle handle;
IResultReader result;
bool check = this.generateSchemaFiles;
if (check) {
reader = this.CreateFromScript();
}
else {
handle = this.GetConnectionHandle();
this.Statement = this.CreateQueryPlan(handle, options);
reader = this.GetConnectionHandle().Execute(this.Statement, this.Parameters, this.Behavior);
}
check = this.Connection.GetBool(ColumnKind.ResetCacheOnSchemaChange, false);

if (check) {
try {
this.ResetCache();
} catch(System.Exception ex) {
this.Connection.Log(3, LogCategory.Execution, "Resetting cache in CREATE TABLE statement is failed. Error: "+StringUtil.GetMessage(ex));
}
}
result=reader;
return result;
}
protected internal override void Validate() {
base.Validate();
bool check = this.CheckPermissions && this.Connection.Supports(Capability.Ddl)==false;
if (check) {
throw this.CreateNotAllowedError("CreateTableStatement", "CREATE");
}
// The mode is compared to OnCreate with SameText. The hidden _ignore_generateschemafiles flag
// defaults to false, and when set it disables the script path even if the mode matches.
string mode = this.Connection.GetProperty("GenerateSchemaFiles");
bool ignore = this.Connection.GetHiddenBool("_ignore_generateschemafiles", false);
this.generateSchemaFiles = StringUtil.SameText("OnCreate", mode) && !ignore;
check = this.generateSchemaFiles;
if (check) {
// On the script path, a permission check also requires schema-file support, on top of the DDL
// check above.
check = this.CheckPermissions && this.Connection.Supports(Capability.SchemaFiles)==false;
if (check) {
string name = "CreateTableStatement";
string message = "The provider does not allow the \"{0}\" operation.";
object[] args = new object[1];
args[0] = "CREATE SCHEMA";
throw ResourceFormatter.CreateError(name, message, args);
}
}
}
#endregion

#region CreateTableStatement : private
/// <summary>
/// Fills the script's input row with the table's catalog, schema and name, substituting the
/// connection defaults for an empty catalog or schema. It then adds one indexed entry per column
/// definition and runs the script. If the script cannot be loaded, nothing runs, but a zero-row
/// result is still returned.
/// </summary>
private IResultReader CreateFromScript() {
CreateTableOperation createTable = this.Query.GetCreateTable();
IExpressionList<ColumnDefinition> columns = createTable.GetColumns();
SchemaQuery2 query = this.GetSchemaQuery();
Script script = query.LoadScript("CreateUserTable.rsb");
bool check = script!=null;
if (check) {
ResultCollector collector = new ResultCollector();
IRequestContext context = query.CreateContext(null, collector);
RowData input = ((RowResult)context.GetInput()).GetData();
UriResolver table = createTable.GetTable();
input.Set("CreateNotExist", (createTable.IfNotExists()).ToString());
check=StringUtil.IsNullOrEmpty(table.GetCatalog());
if (check) {
input.Set("CatalogName", this.Connection.GetDefaultCatalog());
}
else {
input.Set("CatalogName", table.GetCatalog());
}
check=StringUtil.IsNullOrEmpty(table.GetSchema());
if (check) {
input.Set("SchemaName", this.Connection.GetDefaultSchema());
}
else {
input.Set("SchemaName", table.GetSchema());
}
input.Set("TableName", table.GetName());
int index=0;
while(index<columns.Size()) {
ColumnDefinition column = columns.ItemAt(index);
input.SetIndexed("ColumnNames#", column.Name, index);
input.SetIndexed("ColumnDataTypes#", column.DataType, index);
input.SetIndexed("ColumnSizes#", column.Size, index);
// A null scale is sent as an empty string rather than null.
input.SetIndexed("ColumnScales#", ((column.Scale==null) ? "" : column.Scale), index);
input.SetIndexed("ColumnIsKeys#", (column.IsKey).ToString(), index);
input.SetIndexed("ColumnIsNulls#", (column.IsNullable).ToString(), index);
input.SetIndexed("ColumnDefaults#", column.DefaultValue, index);
input.SetIndexed("ColumnAutoIncrements#", column.AutoIncrement, index);
index+=1;
}
input.Set("location", this.Connection.GetLocation());
query.Run(context, script);
RowList<BatchResponse> rows = collector.GetRows();
int affected=0;
check = rows.Count()>0;
if (check) {
// Only the first collected row is read. With no rows, affected stays 0 and the table is not
// invalidated; ToInt also falls back to 0.
affected = StringUtil.ToInt(rows.Get(0).GetValue("AffectedTables"), 0);
}
check = affected>0;
if (check) {
// Invalidation uses the catalog and schema exactly as written in the statement, which may be
// empty. It does not use the defaults substituted into the script input.
this.Connection.InvalidateTable(table.GetCatalog(), table.GetSchema(), table.GetName());
}
}
// Reports zero affected rows whether or not the script ran.
IResultReader reader = new ResultBuilder(this.Connection, null).SetAffectedRows(0).Build();
return reader;
}
private SchemaQuery2 GetSchemaQuery() {
SchemaQuery2 query;
bool missing = this.schemaQuery==null;
if (missing) {
this.schemaQuery = new SchemaQuery2(this.Services, this.GetConnectionHandle());
}
query = this.schemaQuery;
return query;
}
#endregion
}
}
