/*
 * Specializes the update builder for DELETE. It rejects a delete when permissions are checked and
 * DELETE is unsupported, and classifies an unfiltered delete as mode 0 when BatchDelete is on. It
 * reports the source table when the delete has one, and produces the SQL used for batched deletes:
 * a MERGE from a "#Temp" table holding the key columns, or a DELETE FROM on the target. Primary
 * key columns are fetched once through the ITracer service and cached.
 */
using System;

namespace Compression {
	/// <summary>Represents a command that executes a SQL DELETE statement.</summary>
internal sealed class DeleteStatement : UpdateStatementBuilder {
#region DeleteStatement : Private
			/// <summary>
			/// Null until GetPrimaryKeyColumns first runs; from then on it is returned as is.
			/// </summary>
			private IExpressionList<EntityProperty> primaryKeyColumns;
#endregion

#region DeleteStatement : Public
public DeleteStatement() {
this.OperationKind=ColumnKind.Delete;
}
protected internal override void ValidateStatement() {
base.ValidateStatement();
// The permission check applies only when the query actually carries a DELETE operation.
bool notAllowed = this.CheckPermissions && this.Connection.Supports(Capability.Delete)==false && this.Query.GetDelete()!=null;
if (notAllowed) {
throw this.CreateNotAllowedError("DeleteStatement", "DELETE");
}
}
protected internal override int ClassifyUpdateMode(EvaluationContext context, IOperation operation) {
int mode;
// A delete without a WHERE clause becomes mode 0 only when BatchDelete is enabled, which defaults
// to false. Every other delete uses the base classification.
bool deleteAll = this.Query.GetOperation().GetWhere()==null && this.Connection.GetBool(ColumnKind.BatchDelete, false);
if (deleteAll) {
mode=0;
}
else {
mode=base.ClassifyUpdateMode(context, operation);
}
return mode;
}
protected internal override bool HasSourceTable() {
bool hasSource = this.Query!=null && (this.Query.GetDelete()!=null && this.Query.GetDelete().GetSource()!=null);
return hasSource;
}
protected internal override UriResolver GetSourceTable() {
SchemaRestrictions source;
UriResolver table;
bool missing = this.Query==null || (this.Query.GetDelete()==null || this.Query.GetDelete().GetSource()==null);
if (missing) {
table=null;
}
else {
source=this.Query.GetDelete().GetSource();
table=source.GetTable();
}
return table;
}
protected internal override string BuildDerivedUpdateSql(IExpressionList<EntityProperty> columns, ColumnInfo[] keyColumns) {
IExpressionList<EntityProperty> keys = new IExpressionList<EntityProperty>();
foreach(ColumnInfo column in keyColumns) {
// Each key column is named by its base name when that is non-empty, and by its column name
// otherwise.
keys.Add(new EntityTypeMarker(((StringUtil.IsNullOrEmpty(column.GetBaseName())==false) ? column.GetBaseName() : column.GetName())));
}
ExpandExpression source = new ExpandExpression(null);
// The temp table keeps the target's catalog and schema and appends #Temp to the name, so a table
// named Orders gives Orders#Temp.
string tempName = this.Table.GetName()+"#Temp";
source.SetTable(UriResolver.Create(this.Table.GetCatalog(), this.Table.GetSchema(), tempName).Normalize());
source.SetColumns(keys);
MergeOperation merge = new MergeOperation(null);
merge.SetTable(this.Table);
merge.SetSource(source);
SqlWriter writer = SqlWriter.Create();
writer.Write(merge);
string sql = writer.ToSql();
return sql;
}
protected internal override string BuildWhereClause(IExpressionList<EntityProperty> columns) {
SqlWriter writer = SqlWriter.Create();
string tableName = writer.FormatTable(this.Table);
DecimalBuilder builder = new DecimalBuilder();
builder.Append("DELETE FROM ").Append(tableName);
string sql = builder.ToString();
return sql;
}
protected internal override bool UsesBulkUpdate() {
// Bulk deletes apply when BulkMode equals General, ignoring case, or when the operation options
// contain the word BULK_DELETE.
bool bulk = StringUtil.EqualsIgnoreCase("General", this.Connection.GetString(ColumnKind.BulkMode)) || StringUtil.ContainsWord(this.Connection.GetOperationOptions(this.Query.GetOperation()), "BULK_DELETE");
return bulk;
}
protected internal override int GetRowLimit() {
int limit = this.RowLimit;
return limit;
}
protected internal override IExpressionList<EntityProperty> GetPrimaryKeyColumns() {
ITracer tracer;
IExpressionList<EntityProperty> keys;
bool missing = this.primaryKeyColumns==null;
if (missing) {
// The tracer is resolved and asked for keys only on the first call. Later calls return the cached
// list even if the query has been replaced since.
tracer=(ITracer)this.Services.GetService(typeof(ITracer));
this.primaryKeyColumns=tracer.GetKeyColumns(this.GetMetadataProvider(), this.GetQuery().GetOperation());
}
keys = this.primaryKeyColumns;
return keys;
}
#endregion
}
}
