/*
 * Runs statements against the store of the in-memory cache database. Initialize unquotes the
 * target name, retargets a cloned query to it, and resets the last-result session for
 * LastResultInfo when that session lacks the entry. For inserts, it also opens the temp table,
 * registers the insert columns, and builds converters for certain string literals. CreatePlan then
 * sends SqlStatement operations to InsertFromQuery when they carry a source query and to
 * InsertValues otherwise. It passes CREATE TABLE, MERGE and DROP to the store directly, and
 * prepares and executes anything else on the store. Initialize must run before CreatePlan, because
 * both insert paths rely on tempTable and converters.
 */
using System;

namespace Compression {
	/// <summary>Executes statements against the tables of the in-memory cache database.</summary>
internal sealed class MemoryDbStatement : SqlReader {
#region MemoryDbStatement : Private
		/// <summary>
		/// Opened by Initialize only when the query has an insert. Both insert paths add nothing
		/// while it is null.
		/// </summary>
		private TempTable tempTable;
		/// <summary>
		/// Holds one slot per insert column, in the same order. A slot stays null unless the column
		/// is a non-parameter string literal matched to a cached column of a convertible type.
		/// </summary>
		private ValueConverter[] converters;
#endregion

#region MemoryDbStatement : Public
public override IStatement Execute() {
// Validation, source validation and initialization run in this order before the CommandRequest is
// stored in Statement.
this.Validate();
this.ValidateSource();
this.Initialize();
this.Statement = new CommandRequest(this.Connection, new IStatementOptions(this.Query, 1));
IStatement statement = null;
return statement;
}
protected internal override void Initialize() {
bool check = this.Query.GetOperation()!=null;
if (check) {
string tableName = this.Query.GetOperation().GetTargetName();
check=tableName!=null;
if (check) {
// The unquoted name is combined with the current table's catalog and schema and normalized, so a
// quoted name loses its quotes but keeps its catalog and schema.
tableName=SqlTypeNameMapper.Unquote(tableName);
this.Table = UriResolver.Create(this.Table.GetCatalog(), this.Table.GetSchema(), tableName).Normalize();
check=StringUtil.EqualsIgnoreCase("LastResultInfo", tableName);
if (check) {
BatchSession lastResult = this.Connection.GetLastResult();
// The session is reset only when it does not already contain a LastResultInfo entry.
check=lastResult.Contains("LastResultInfo")==false;
if (check) {
lastResult.Reset();
}
}
// Query is replaced by a clone whose operation targets the normalized table.
QueryOperation query = (QueryOperation)this.Query.Clone();
query.GetOperation().SetTable(this.Table);
this.Query = query;
check=this.Query.GetInsert()!=null;
if (check) {
ColumnFilter tempColumns = this.GetTempColumns();
IExpressionList<EntityProperty> columns = this.Query.GetInsert().GetColumns();
int count = columns.Size();
this.converters = new ValueConverter[count];
this.tempTable = this.Connection.GetCacheDatabase().GetStore().OpenTable(this.Table, true);
int index=0;
while(index<count) {
EntityProperty column = columns.ItemAt(index);
this.tempTable.RegisterColumn(column);
// Only literal string values can get a converter. Parameter columns are formatted later from their
// bound values.
check=column.IsParameter()==false && column.GetValue().GetRawValue() is string;
if (check) {
// tempColumns is null when the column lookup failed, and then no converter is built for any
// column.
check=tempColumns!=null && tempColumns.Contains(column.GetName());
if (check) {
ColumnInfo info = tempColumns.Get(column.GetName());
int dataType = info.GetDataType();
// Converters are built only for data types 5, 6, 7, 8 and 15. Other types keep a null slot and are
// written through ToText.
check=7==dataType || 8==dataType || 15==dataType || 6==dataType || 5==dataType;
if (check) {
int precision = info.GetPrecision();
this.converters[index] = new ValueConverter(this.Connection.GetFormatter(), this.Connection.GetParser(), dataType, precision);
}
}
}
index+=1;
}
}
}
}
}
protected internal override IResultReader CreatePlan() {
CacheStore store = this.Connection.GetCacheDatabase().GetStore();
IOperation operation = this.Query.GetOperation();
SqlStatement statement;
IResultReader reader;
// Every SqlStatement operation is written into tempTable. A source query selects the row-copy
// path, and its absence selects the VALUES path.
bool check = operation is SqlStatement;
if (check) {
statement = (SqlStatement)operation;
check=statement.GetQuery()!=null;
if (check) {
reader=this.InsertFromQuery(statement, this.tempTable);
}
else {
reader=this.InsertValues(statement, this.tempTable);
}
}
else {
check = operation is CreateTableOperation;
if (check) {
store.CreateTable((CreateTableOperation)operation);
// CREATE TABLE, MERGE and DROP report zero affected rows whatever the store did.
reader = new ResultBuilder(this.Connection, null).SetAffectedRows(0).Build();
}
else {
check = operation is MergeOperation;
if (check) {
store.Merge((MergeOperation)operation);
reader = new ResultBuilder(this.Connection, null).SetAffectedRows(0).Build();
}
else {
check = operation is DropOperation;
if (check) {
store.Drop((DropOperation)operation);
reader = new ResultBuilder(this.Connection, null).SetAffectedRows(0).Build();
}
else {
this.Statement = store.Prepare(new IStatementOptions(this.Query, this.StatementFlags, null, null));
reader = store.Execute(this.Statement, this.Parameters, this.Behavior);
}
}
}
}
return reader;
}
#endregion

#region MemoryDbStatement : private
/// <summary>
/// Builds one row sized to the temp table's column count and fills it column by column. Parameter
/// columns take bound parameters in order, and other columns go through FormatValue with their
/// converter. Null values become NullValue.Instance. One affected row is reported even when
/// tempTable is null and no row was added.
/// </summary>
private IResultReader InsertValues(SqlStatement statement, TempTable table) {
IExpressionList<EntityProperty> columns;
int columnIndex, parameterIndex;
BatchPartList row;
int index;
EntityProperty column;
string value;
Parameter parameter;
bool check = this.tempTable!=null;
if (check) {
columns = statement.GetColumns();
parameterIndex=0;
row = new BatchPartList(table.GetColumnCount());
row.SetCount(table.GetColumnCount());
index=0;
while(index<columns.Size()) {
column=columns.ItemAt(index);
// The slot is found by column name, so the insert's column order need not match the table's order.
columnIndex=table.GetColumnIndex(column.GetName());

value=null;
check=column.IsParameter();
if (check) {
// Running out of parameters and finding a null parameter raise the same bind error, naming the
// column's expression text. For VALUES (?, 'a', ?) with one bound parameter, the first ? takes
// parameter 0. At the second ?, parameterIndex is 1 and Size is 1, so it throws.
check=parameterIndex>=this.Parameters.Size();
if (check) {
string name = "EvdeFenStatement";
string message = "Unable to bind the parameter: {0}.";
object[] args = new object[1];
args[0] = (column.GetExpression() as ConstantExpression).GetText();
throw new CodedException(name, ResourceFormatter.Format(message, args));
}
parameter = this.Parameters.ItemAt(parameterIndex++);

check=parameter==null;
if (check) {
string name = "EvdeFenStatement";
string message = "Unable to bind the parameter: {0}.";
object[] args = new object[1];
args[0] = (column.GetExpression() as ConstantExpression).GetText();
throw new CodedException(name, ResourceFormatter.Format(message, args));
}
// Bound values are formatted with the connection's format settings and the current culture.
value = ValueSource.Format(parameter.GetValue(), null, this.Connection.GetFormatSettings(), System.Globalization.CultureInfo.CurrentCulture);
}
else {
value = this.FormatValue(column, index);
}
row.SetValue(columnIndex, ((value==null) ? NullValue.Instance : value));
index+=1;
}
table.AddRow(row);
}
IResultReader reader = new ResultBuilder(this.Connection, null).SetAffectedRows(1).Build();
return reader;
}
/// <summary>
/// Executes the source query with this statement's parameters and copies each result row into
/// tempTable, reading every value as a string through GetValue with 16. One affected row is
/// reported however many rows were copied.
/// </summary>
private IResultReader InsertFromQuery(SqlStatement statement, TempTable table) {
SchemaRestrictions source;
SqlReader sourceReader;
IResultReader sourceRows;
IExpressionList<EntityProperty> columns;
BatchPartList row;
int index;
string value;
IResultReader reader;
bool check = this.tempTable!=null;
if (check) {
source=statement.GetQuery();
sourceReader = new ResultSet().CreateReader(this.Connection, new QueryOperation(source));
sourceRows = sourceReader.ExecuteQuery(this.Parameters);
while(sourceRows.Read()) {
columns = this.ExpandColumns(source);
// The count check sits inside the read loop, so an empty source result never raises the mismatch
// error.
check=columns.Size()!=table.GetColumnCount();
if (check) {
throw ResourceFormatter.CreateError("MemoryDbStatement", "The query column count doesn't match the column count in the #TEMP table");
}
row = new BatchPartList(table.GetColumnCount());
row.SetCount(table.GetColumnCount());
index=0;
while(index<columns.Size()) {
// Values are copied by position, so the source's column order must match the temp table's order.
value=(string)sourceRows.GetValue(index, 16);
row.SetValue(index, ((value==null) ? NullValue.Instance : value));
index+=1;
}
table.AddRow(row);
}
}

reader = new ResultBuilder(this.Connection, null).SetAffectedRows(1).Build();
return reader;
}
/// <summary>
/// Looks up the table's cached columns without hidden columns or aliases. A lookup failure is
/// logged and yields null, which makes Initialize skip every converter.
/// </summary>
private ColumnFilter GetTempColumns() {
string tableName = this.Table.GetName();
tableName=tableName!=null ? SqlTypeNameMapper.Unquote(tableName) : tableName;
ColumnRequest request = new ColumnRequest();
request.UseCache = true;
request.IncludeHidden = false;
request.IncludeAliases = false;
ColumnFilter columns;
try {
columns = new ColumnFilter(this.Connection.GetColumns(this.Table.GetCatalog(), this.Table.GetSchema(), tableName, request));
} catch(System.Exception ex) {
this.Connection.Log(1, LogCategory.Execution, StringUtil.GetMessage(ex));
columns = null;
}
return columns;
}
/// <summary>
/// Null values return null, which InsertValues stores as NullValue.Instance. A string literal with
/// a converter is parsed and reformatted for its column's type, and anything else uses ToText. For
/// string values, this depends on Initialize having allocated converters.
/// </summary>
private string FormatValue(EntityProperty column, int index) {
ValueSource source = column.GetValue();
object raw = source.GetRawValue();
string text;
bool check = source.GetKind()==ValueKind.Null;
if (check) {
text = null;
}
else {
check=raw is string && this.converters[index]!=null;
if (check) {
text=this.converters[index].ConvertToString((string)raw);
}
else {
text = source.ToText(null);
}
}
return text;
}
/// <summary>
/// Replaces each ComplexTypeMarker column with its table's columns, and passes every other column
/// through unchanged. The table's columns come from tempTable when the source targets a temp table
/// name, and from the connection otherwise. A marker followed by one plain column, over a
/// three-column table, yields four entries.
/// </summary>
private IExpressionList<EntityProperty> ExpandColumns(SchemaRestrictions source) {
IExpressionList<EntityProperty> expanded = new IExpressionList<EntityProperty>();
IExpressionList<EntityProperty> columns = source.GetColumns();
int index=0;
while(index<columns.Size()) {
EntityProperty column = columns.ItemAt(index);
bool check = column is ComplexTypeMarker;
ColumnInfo[] tableColumns;
if (check) {
check=DummyNames.IsTempTableName(source.GetTargetName())==true;
if (check) {
tableColumns = this.tempTable.GetColumns();
}
else {
UriResolver table = source.GetTable();
tableColumns = this.Connection.GetTableColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
}
int columnIndex=0;
while(columnIndex<tableColumns.Length) {
ColumnInfo info = tableColumns[columnIndex];
expanded.Add(new EntityTypeMarker(info.GetName()));
columnIndex+=1;
}
}
else {
expanded.Add(column);
}
index+=1;
}
return expanded;
}
#endregion
}
}
