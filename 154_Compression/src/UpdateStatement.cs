/*
 * Runs UPDATE statements by passing them through or by working on cached rows. When
 * PassThroughUpdate is set, CreatePlan delegates to a PassThroughStatement. Otherwise,
 * PrepareCaching loads the table's key columns. For a positioned update whose first cached row
 * lacks a value for any updated column, it rewrites the query into a plain UPDATE whose WHERE
 * clause matches that row's key values. CreatePlan then uses the base plan for rewritten queries
 * and a CachedResultReader over the cached rows for the rest. PrepareCaching must run before
 * CreatePlan for rewriteRequired to be set.
 */
using System;

namespace Compression {
internal sealed class UpdateStatement : CacheableTableQuery {
#region UpdateStatement : Private
		/// <summary>
		/// Set only in PrepareCaching. Once true, CreatePlan takes the base plan instead of the
		/// cached reader.
		/// </summary>
		private bool rewriteRequired=false;
#endregion

#region UpdateStatement : Public
protected internal override void PrepareCaching() {
ColumnFilter keyColumns;
string tableName, key;
SchemaRestrictions update;
RowList<BatchResponse> rows;
BatchResponse row;
QueryOperation keyQuery;
SqlWriter writer;
bool check = this.Connection.GetBool(ColumnKind.PassThroughUpdate, false);
if (check==false) {
base.PrepareCaching();
this.LoadKeyColumns();
keyColumns = null;
tableName = this.Table==null ? null : this.Table.GetName();
check = this.KeyColumns!=null && tableName!=null;
if (check) {
// KeyColumns is looked up by the lower-cased table name.
key = tableName.ToLower();
check = this.KeyColumns.ContainsKey(key);
if (check) {
keyColumns = this.KeyColumns.Get(key);
}
}
update = this.Query.GetPrimaryOperation();
check = update!=null && update.IsPositioned();
if (check) {
rows = this.GetRows();
check = rows!=null && rows.Count()>0;
if (check) {
row = rows.Get(0);
// Only the first cached row is examined, and a null value for any updated column triggers the
// rewrite.
check = keyColumns!=null && this.Query.GetPrimaryOperation().GetColumns().Size()>0;
if (check) {
foreach(EntityProperty column in this.Query.GetPrimaryOperation().GetColumns()) {
check = row.GetValue(column.GetName())==null;
if (check) {
this.rewriteRequired = true;
break;
}
}
check = this.rewriteRequired;
if (check) {
keyQuery = BuildKeyQuery(tableName, keyColumns, row);
writer = SqlWriter.Create();
// Positioning is cleared on the operation before it is written, and the WHERE clause of the parsed
// key query is set on the writer.
update.SetPositioned(false);
writer.Write(update);
writer.SetWhere(keyQuery.GetPrimaryOperation().GetWhere());
// The rewritten SQL is parsed back into a query, which replaces the current one.
this.ReplaceQuery(QueryOperation.Parse(writer.ToSql()));
}
}
else if (keyColumns==null) {
string message = "The table '{0}' was not found in the metadata database.";
object[] args = new object[1];
args[0] = tableName;
throw new CodedException("", ResourceFormatter.Format(message, args));
}
}
}
}
}
protected internal override IResultReader CreatePlan() {
PassThroughStatement passThrough;
RowList<BatchResponse> rows;
IRowSource rowSource;
QueryOperation query;
CachedResultReader cachedReader;
IResultReader reader;
bool check = this.Connection.GetBool(ColumnKind.PassThroughUpdate, false);
if (check) {
passThrough = new PassThroughStatement();
passThrough.SetQuery(this.Query);
passThrough.SetConnection(this.Connection);
passThrough.SetStatementFlags(this.GetStatementFlags());
passThrough.Prepare();
reader = passThrough.CreatePlan();
}
else {
check = this.rewriteRequired;
if (check) {
reader = base.CreatePlan();
}
else {
rowSource = this.Connection.GetRowSource();
check = rowSource!=null;
if (check) {
rows = this.GetRows();
}
else {
// Without a row source, the cached reader gets an empty row list.
rows = new RowList<BatchResponse>();
}
query = this.Query;
// Operations that require a rewrite go through QueryRewriter before the cached reader is built.
check = this.Query.GetPrimaryOperation()!=null && this.Query.GetPrimaryOperation().RequiresRewrite();
if (check) {
query = QueryRewriter.Rewrite(this.Query, this);
}
cachedReader = new CachedResultReader(this.Connection, query.GetOperation(), rows);
cachedReader.SetKeyColumns(this.KeyColumns);
reader = cachedReader;
}
}
return reader;
}
#endregion

#region UpdateStatement : private
/// <summary>
/// Returns null when the connection has no row source, all rows when no table name is known, and
/// that table's rows otherwise.
/// </summary>
private RowList<BatchResponse> GetRows() {
string tableName = this.Table==null ? null : this.Table.GetName();
IRowSource rowSource = this.Connection.GetRowSource();
RowList<BatchResponse> rows;
bool check = rowSource!=null;
if (check) {
check = this.Table==null || StringUtil.IsNullOrEmpty(tableName);
if (check) {
rows = rowSource.GetAllRows();
}
else {
rows = rowSource.GetRows(tableName);
}
}
else {
rows = null;
}
return rows;
}
/// <summary>
/// Builds SELECT * FROM [table] WHERE with one equality per key column, joined by AND. Values of
/// data types 3, 7, 8, 10, 11, 12, 14 and 15 are written as is, and all others are single-quoted
/// with inner quotes doubled. For table T with keys Id of type 3 and Code of another type, holding
/// 5 and O'K, this gives SELECT * FROM [T] WHERE [Id] = 5 AND [Code] = 'O''K'.
/// </summary>
private static QueryOperation BuildKeyQuery(string tableName, ColumnFilter keyColumns, BatchResponse row) {
DecimalBuilder sql = new DecimalBuilder();
sql.Append("SELECT * FROM [").Append(tableName).Append("] WHERE ");
bool first = true;
int index=0;
while(index<keyColumns.Count()) {
bool check = keyColumns.IsKey(index);
if (check) {
if (first==false) {
sql.Append(" AND ");
}
string name = keyColumns.GetName(index);
sql.Append("[").Append(name).Append("] = ");
bool quoted;
switch (keyColumns.GetDataType(index)) {
case 3:
case 7:
case 8:
case 10:
case 11:
case 12:
case 14:
case 15:
quoted = false;
break;
default:
quoted = true;
break;
}
if (quoted) {
sql.Append("'").Append(EscapeLiteral(row.GetValue(name))).Append("'");
}
else {
sql.Append(row.GetValue(name));
}
first = false;
}
index++;
}
// first is still true only when no column was a key, so no condition was written.
if (first) {
throw new CodedException("", ResourceFormatter.Format("Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] { tableName }));
}
QueryOperation query = QueryOperation.Parse(sql.ToString());
return query;
}
private static string EscapeLiteral(string value) {
return value==null ? null : value.Replace("'", "''");
}
#endregion
}
}
