/*
 * Inserts the rows of a source query into a target table by one of three paths: staging them in a
 * temporary table and flushing with INSERT ... SELECT, queuing one prepared parameterized INSERT
 * per row into a batch writer, or executing a parameterized INSERT for each row. A mode of 0 skips
 * the source query and uses the base single-row insert. PrepareForExecution rewrites and validates
 * the statement and then sets mode through ResolveBatchMode, so it must run before
 * CreateStatement. A separate rewriter removes references to configured names from WHERE
 * conditions and collapses the expressions that lose an operand. A metadata SELECT command runs
 * against a lazily created data source and routes option and service requests through a private
 * overlay on the connection, which also registers two scalar functions that map a type code to a
 * type name and to a scale.
 */
using System;
using System.Data;
using System.Text;
using EvdeFen.Sql;

namespace QueryRewriting{
/// <summary>
/// Insert command fed by a source query; batchSize controls how many rows gather before a flush,
/// and the inherited mode field selects the execution path in CreateStatement.
/// </summary>
internal class BulkInsertCommand : InsertCommand2{
/// <summary>
/// Read from the BatchSize setting with -1 as default; any value of zero or less turns off
/// intermediate flushes, so every row goes out in the final flush.
/// </summary>
private int batchSize;

/// <summary>
/// The base capture runs first, then the batch size is read so later execution can flush in chunks.
/// </summary>
public override void CaptureTarget(){
base.CaptureTarget();
this.batchSize=this.ActiveConnection.GetIntSetting("BatchSize", -1);
return;
}

/// <summary>
/// Dispatches on mode: 0 uses the base single-row insert and never opens a source query; otherwise
/// the source query runs once and its reader goes to the temp-table path (1), the batch path (3) or
/// the per-row path (any other value).
/// </summary>
public override DataReaderWrapper CreateStatement(){
DataReaderWrapper source=null;DataReaderWrapper result=null;
if(this.mode==0)
{
result=base.ExecuteSingleRow();
}
else
{
source=null;try
{
source=this.ExecuteSourceQuery();
if(this.mode==1)
{
result=this.ExecuteThroughTempTable(source);
}
else if(this.mode==3)
{
result=this.ExecuteAsBatch(source);
}
else
{
result=this.ExecuteRowByRow(source, null);
}

}finally
{
// pK is called on the source reader in finally so it runs even when the chosen path throws; the
// null check covers ExecuteSourceQuery failing before the reader is assigned.
if(source!=null)
{
source.pK();
}

}

}

return result;
}

/// <summary>
/// Does nothing in passthrough mode, leaving mode as it was. Otherwise parameters are bound before
/// rewriting, a changed rewrite replaces Target with the object name, validation and the column
/// count check follow, and mode is chosen last so it reflects the rewritten statement.
/// </summary>
public override void PrepareForExecution(){
string[] requiredColumns=null;PlainInsertStatement insert=null;
if(!this.ActiveConnection.IsQueryPassthrough())
{
this.BindParameters();
if(this.RewriteQuery())
{
this.Target=this.GetObjectName();
}

// Target validation needs both UseParameterCache and a false result from the connection
// properties' k().
if(!this.ActiveConnection.GetConnectionProperties().k()&&this.UseParameterCache)
{
this.ValidateTarget();
}

// The required-column list is optional; null or an empty array skips the column validation below.
requiredColumns=this.ActiveConnection.GetStringArrayOrDefault(ConnectionFlag.RequiredInsertColumns, null);
if(!this.ActiveConnection.GetConnectionProperties().k()&&requiredColumns!=null&&requiredColumns.Length>0)
{
InsertCommand2.ValidateColumns(this.CurrentQuery.dA(),this.BuildColumnDefinitions(this.GetStatementBuilder()), requiredColumns);
}

insert=this.CurrentQuery.dA();
// A non-empty column list must match the source's column list, per the error text; e.g. INSERT
// INTO t (a, b) SELECT x FROM s is rejected, while a statement with no column list skips the
// check.
if(insert.GetDefinitionColumns().j()>0&&insert.GetDefinitionColumns().j()!=insert.GetSource().GetDefinitionColumns().j())
{
throw CacheErrorFactory.W(ErrorCode.InvalidStatement, "Column count does not match value count.");
}

this.mode=this.ResolveBatchMode();
}

return;
}

/// <summary>
/// Runs the rewrites in a fixed order and ORs their change flags: type coercion (not in
/// passthrough), subquery resolution, formatting with the column filter, the base rewrites, and
/// finally filling an empty INSERT column list. The non-short-circuiting | keeps every step running
/// after an earlier one reports a change.
/// </summary>
public override bool RewriteQuery(){
TypeCoercionRewriter coercion=null;bool changed=false;string[] filter=null;ColumnSet columns=null;PlainInsertStatement insert=null;bool result=false;
if(!this.ActiveConnection.IsQueryPassthrough())
{
coercion=new TypeCoercionRewriter(this.ActiveConnection);
// Column metadata is handed to the coercion rewriter only when AllowNormalizeBitAsBool is set.
if(this.ActiveConnection.GetBoolSetting("AllowNormalizeBitAsBool", false))
{
coercion.SetColumnMetadata(this.BuildColumnDefinitions(this.GetStatementBuilder()));
}

if(coercion.Visit(this.CurrentQuery))
{
this.ReplaceQuery(this.CurrentQuery);
}

}

changed=this.ResolveSubquery();
// Without a column filter the formatting step gets the set built from ColumnSet.cgt.
filter=this.HasColumnFilter() ? (string[])this.Context.GetRawOption(ConnectionFlag.ColumnFilter) : ColumnSet.cgt;
columns=ColumnSet.M(filter);
this.ApplyFormatting(this.CurrentQuery,columns);
changed=changed | columns.Ef();
changed=changed | base.RewriteQuery();
if(this.CurrentQuery.Y()==OperationType.Insert)
{
insert=this.CurrentQuery.dA();
// The column list is filled only when batching is neither deferred by setting nor managed through
// a temp-table source and the insert has no explicit columns; HasRowSource then always counts as a
// change.
if(!this.IsBatchDeferredBySetting()&&!this.IsBatchManaged()&&insert.GetDefinitionColumns().j()==0)
{
changed=changed | this.HasRowSource(insert);
}

}

result=changed;
return result;
}

/// <summary>
/// Batching counts as managed exactly when the insert's source is a temp table.
/// </summary>
protected internal override bool IsBatchManaged(){
bool result=this.IsBulkSource();
return result;
}

/// <summary>
/// Returns the source identifier when the source keyword names a temp table, and null when it does
/// not or when the query, insert or source is missing.
/// </summary>
protected internal override MappingSpec GetBatchTable(){
SourceItem source=null;string name=null;MappingSpec result=null;
if(this.CurrentQuery!=null&&this.CurrentQuery.dA()!=null&&this.CurrentQuery.dA().GetSource()!=null)
{
source=this.CurrentQuery.dA().GetSource();
name=source.GetKeyword();
if(name!=null&&SqlHelpers.IsTempTable(name))
{
result=source.GetIdentifier();
return result;
}

}

result=null;
return result;
}

/// <summary>
/// A temp-table source is never deferred, whatever DeferBatchInsert says.
/// </summary>
protected internal override bool IsBatchDeferred(){
bool result=(!this.IsBulkSource()&&this.IsBatchDeferredBySetting());
return result;
}

/// <summary>
/// Checked in order: 0 when batches are deferred by setting (the query is then not evaluated) or
/// when the encryption handler's evaluation yields ResultCode.None; 3 when the BatchMode property
/// passes StringUtil.nk against "General"; 1 when UsesBulkInsert holds; 2 otherwise.
/// </summary>
protected internal override int ResolveBatchStrategy(QueryContext context, DbObject target){
EvaluationContext evaluation=null;int strategy=0;
if(this.IsBatchDeferredBySetting())
{
strategy=0;
}
else
{
evaluation=this.ActiveConnection.GetEncryptionHandler().QR(new IOptions(this.CurrentQuery, this.Timeout, (string)null, (string)null));
if(ResultCode.None==evaluation.np())
{
strategy=0;
}
else if(StringUtil.nk("General", this.ActiveConnection.GetPropertyValue(ConnectionFlag.BatchMode)))
{
strategy=3;
}
else if(this.UsesBulkInsert())
{
strategy=1;
}
else
{
strategy=2;
}

}

return strategy;
}

/// <summary>
/// Produces INSERT INTO target, the optional column list, then SELECT with each descriptor
/// bracketed, FROM the temp table. Each select item is the descriptor's base column name unless
/// StringUtil.uu holds for it, in which case the native type name is used. The same builder first
/// holds the select list and is then reset for the full statement.
/// </summary>
protected internal override string BuildInsertSelect(ColumnCollection<NamedReference> columns, ColumnDescriptor[] descriptors, MappingSpec tempTable){
CodeContext context=CodeContext.N();string columnList=null;TextBuilder builder=new TextBuilder();string selectList=null;string result=null;
columnList=context.bI(columns);
for(int i=0;i<descriptors.Length;i++)
{
if(i>0)
{
builder.ZT(", ");
}

ColumnDescriptor descriptor=descriptors[i];
builder.ZT("[").ZT(!StringUtil.uu(descriptor.GetBaseColumnName()) ? descriptor.GetBaseColumnName() : descriptor.GetNativeTypeName()).ZT("]");
}

selectList=builder.ToString();
builder.C(0);
builder.ZT("INSERT INTO ").ZT(context.bf(this.Target)).ZT(StringUtil.uu(columnList) ? "" : " (" + columnList + ") ").ZT("SELECT ").ZT(selectList).ZT(" FROM " + context.bf(tempTable));
result=builder.ToString();
return result;
}

/// <summary>
/// Rewrites the insert rather than testing it: every descriptor accepted by IsWritable adds its
/// native type name as a column, the list is applied to the insert, and true is returned however
/// many columns were added.
/// </summary>
protected internal override bool HasRowSource(PlainInsertStatement insert){
ColumnCollection<NamedReference> columns=new ColumnCollection<NamedReference>();ColumnDescriptor[] descriptors=this.BuildColumnDefinitions(this.GetStatementBuilder());
for(int i=0;i<descriptors.Length;i++)
{
ColumnDescriptor descriptor=descriptors[i];
if(InsertCommand2.IsWritable(descriptor))
{
string name=descriptor.GetNativeTypeName();
columns.Add(new NamedExpression(name));
}

}

insert.ApplyColumns(columns);
bool result=true;
return result;
}

/// <summary>
/// Same temp-table test as GetBatchTable but answers only yes or no; false when the query, insert
/// or source is null.
/// </summary>
private bool IsBulkSource(){
SourceItem source=null;string name=null;bool result=false;
if(this.CurrentQuery!=null&&this.CurrentQuery.dA()!=null&&this.CurrentQuery.dA().GetSource()!=null)
{
source=this.CurrentQuery.dA().GetSource();
name=source.GetKeyword();
result=(name!=null&&SqlHelpers.IsTempTable(name));
}
else
{
result=false;
}

return result;
}

/// <summary>
/// A temp-table source throws here; any other source is wrapped as its own query and run with this
/// command's parameters, and the caller owns the returned reader.
/// </summary>
private DataReaderWrapper ExecuteSourceQuery(){
DataReaderWrapper reader=null;SourceItem source=null;
if(this.IsBulkSource())
{
throw new CodedException("Insert", "The bulk operation should be executed directly!");
}

source=this.CurrentQuery.dA().GetSource();
QueryDefinition query=new QueryDefinition((DbObject)source);
reader=this.ExecuteParameterized(query, this.Parameters);
return reader;
}

/// <summary>
/// Stages source rows in a temp table built from the source descriptors, flushes with an INSERT ...
/// SELECT that reads from the name made by SqlHelpers.CreateTempCopy, and returns a result carrying
/// only the affected-row total. The finally block drops the temp table and empties the row table
/// even when a flush throws.
/// </summary>
private DataReaderWrapper ExecuteThroughTempTable(DataReaderWrapper source){
PlainInsertStatement insert=this.CurrentQuery.dA();ColumnCollection<NamedReference> columns=insert.GetDefinitionColumns();BulkRowsTable table=this.ActiveConnection.GetRowSetter();MappingSpec tempTable=null;ColumnDescriptor[] descriptors=null;MappingSpec tempCopy=null;ValueParser2 parser=null;ColumnEncodings columnIndex=null;ValueList<object> lastRow=null;QueryDefinition insertSelect=null;int affected=0;int pending=0;DataReaderWrapper result=null;
try
{
descriptors=source.pd();
tempTable=this.GetTempTable();
tempCopy=SqlHelpers.CreateTempCopy(tempTable);
table.CreateTable(tempTable, descriptors);
parser=this.ActiveConnection.GetImportTool();
// Maps each lower-cased native type name to its column position for the staged rows.
columnIndex=this.BuildColumnIndex(descriptors);
lastRow=new ValueList<object>();
insertSelect=null;
affected=0;
pending=0;
while(source.pV())
{
// lastRow holds the raw values of the latest row so a lone trailing row can be inserted without
// the temp table.
lastRow.Clear();
IStringList row=StatementFactory.t();
row.HR(true);
StringList2 values=new StringList2();
for(int i=0;i<source.pO();i++)
{
object value=source.ln(i);
lastRow.Add(value);
// Staged values are stored as text produced by the import tool's FormatDateValue.
string text=parser.FormatDateValue(value);
values.Add((object)text);
}

row.Hw(columnIndex);
row.HI(values);
table.InsertRows(tempTable, row);
pending++;
// A flush fires when exactly batchSize rows are pending; e.g. batchSize 100 with 250 rows flushes
// at 100 and 200 and leaves 50 for the final flush.
if(this.batchSize>0&&this.batchSize==pending)
{
pending=0;
if(insertSelect==null)
{
// The INSERT ... SELECT text is built on the first flush and reused by later ones.
insertSelect=QueryDefinition.i(this.BuildInsertSelect(columns, descriptors, tempCopy));
}

affected+=this.FlushTempTable(insertSelect, table, tempTable);
}

}

if(pending>0)
{
// With exactly one pending row and the batch setting passing nk against "BULK", the temp table is
// dropped and the saved row goes through ExecuteRowByRow, counted as one affected row.
bool bulk=StringUtil.nk(this.ActiveConnection.GetPropertyValue(this.batchSetting), "BULK");
if((pending==1)&&bulk)
{
table.DropTable(tempTable);
this.ExecuteRowByRow(source, lastRow);
affected++;
}
else
{
if(insertSelect==null)
{
insertSelect=QueryDefinition.i(this.BuildInsertSelect(columns, descriptors, tempCopy));
}

affected+=this.FlushTempTable(insertSelect, table, tempTable);
}

}

result=new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(affected).GetCurrent();
}finally
{
if(tempTable!=null)
{
table.DropTable(tempTable);
}

table.Empty();
}

return result;
}

/// <summary>
/// Runs the INSERT ... SELECT, clears the staged rows even when it throws, then reads the result
/// table: each successful row adds its AffectedRows value, and the first failed row throws. E.g.
/// successful rows reporting 5, -1 and 3 add up to 9, since a negative count counts as 1 and
/// StringUtil.nJ falls back to 1.
/// </summary>
private int FlushTempTable(QueryDefinition insertSelect, BulkRowsTable table, MappingSpec tempTable){
this.ClearBatchResult();
try
{
this.ExecuteParameterized(insertSelect, null).pK();
}finally
{
table.ClearRows(tempTable);
}

RecordReaderBase results=table.OpenTableReader(BulkRowsTable.ResultTableName);try
{
int affected=0;int successOrdinal=results.GetOrdinal("Success");int rowsOrdinal=results.GetOrdinal("AffectedRows");int messageOrdinal=results.GetOrdinal("ErrorMessage");int statusOrdinal=results.GetOrdinal("ErrorStatusCode");while(results.MoveNext())
{
int rows=StringUtil.nJ(results.GetString(rowsOrdinal), 1);bool success=StringUtil.nw(results.GetString(successOrdinal), false);if(success)
{
affected+=((rows<0)) ? 1 : rows;
}
else
{
// The error carries ErrorStatusCode (BatchException when StringUtil.na falls back) and the
// message, or a generic text when uu holds for it; throwing skips the ClearRows call on the result
// table, while ClearRecords still runs in finally.
string code=StringUtil.na(results.GetString(statusOrdinal), "BatchException");string message=results.GetString(messageOrdinal);throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource(ErrorCode.ServerError).SetMessage(StringUtil.uu(message) ? "An unknown exception occurred." : message).SetPropertyIfValid("exception.code", code).BuildWithSource());
}

}

table.ClearRows(BulkRowsTable.ResultTableName);int result=affected;
return result;
}finally
{
results.ClearRecords();
}

}

private DataReaderWrapper ExecuteAsBatch(DataReaderWrapper source){
BulkWriter writer=this.ActiveConnection.GetCommandHandler(this.CurrentQuery.j());PlainInsertStatement insert=this.CurrentQuery.dA();ColumnCollection<NamedReference> columns=insert.GetDefinitionColumns();ColumnDescriptor[] descriptors=source.pd();int count=descriptors.Length;TextBuilder builder=new TextBuilder();CodeContext context=CodeContext.N();builder.ZT(DataTypeConverter.NB(this.CurrentQuery.Y())).ZT(" INTO ").ZT(context.bf(this.Target)).ZT(columns.j()==0 ? "" : " (" + context.bI(columns) + ")").ZT(" VALUES (");
for(int i=0;i<count;i++)
{
if(i>0)
{
builder.ZT(", ");
}

builder.ZT("@p"+i);
}

builder.ZT(")");
QueryDefinition query=QueryDefinition.i(builder.ToString());int affected=0;ValueParser2 parser=this.ActiveConnection.GetExportTool();int pending=0;CommandParameters parameters=null;
while(source.pV())
{
parameters=new CommandParameters(count);
for(int i=0;i<count;i++)
{
object value=source.ln(i);
// The descriptor's column size serves as the parameter type, and the export tool converts each
// value using it and the descriptor offset.
int type=descriptors[i].GetColumnSize();
parameters.Add(new DbParameter2("@p" + i, type, parser.ParseValue(value, type, descriptors[i].GetOffset())));
}

// The statement is prepared on the first row and kept in CurrentStatement, so later rows and later
// calls reuse it.
if(this.CurrentStatement==null)
{
QueryCommandBase command=base.GetConnection().Uy().CreateFromParsed(this.ActiveConnection, query);
this.CurrentStatement=command.Prepare();
}

writer.VR(this.CurrentStatement, query, parameters);
pending++;
// With preBuildBatchParameters set, the collection is cleared after being handed to the writer.
if(this.preBuildBatchParameters)
{
parameters.Clear();
}

if(this.batchSize>0&&this.batchSize==pending)
{
affected+=this.CollectBatchCounts(writer);
pending=0;
}

}

if(pending>0)
{
affected+=this.CollectBatchCounts(writer);
}

DataReaderWrapper result=new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(affected).GetCurrent();
return result;
}

/// <summary>
/// Sums the entries of dg(); the first entry for which gn returns an exception is rethrown and the
/// partial sum is lost. dn() runs in finally either way, and a null array gives 0.
/// </summary>
private int CollectBatchCounts(BulkWriter writer){
int affected=0;
try
{
int[] counts=writer.dg();
Exception error=null;
if(counts!=null)
{
for(int i=0;i<counts.Length;i++)
{
error=writer.gn(i);
if(error==null)
{
affected+=counts[i];
}
else
{
throw error;
}

}

}

}finally
{
writer.dn();
}

int result=affected;
return result;
}

/// <summary>
/// Executes the placeholder INSERT once for each row still in the source, adding each reader's pU()
/// and calling pK() on it in finally. When lastRow is given, one more insert runs with those saved
/// values.
/// </summary>
private DataReaderWrapper ExecuteRowByRow(DataReaderWrapper source, ValueList<object> lastRow){
PlainInsertStatement insert=this.CurrentQuery.dA();ColumnCollection<NamedReference> columns=insert.GetDefinitionColumns();ColumnDescriptor[] descriptors=source.pd();int count=descriptors.Length;TextBuilder builder=new TextBuilder();CodeContext context=CodeContext.N();builder.ZT(DataTypeConverter.NB(this.CurrentQuery.Y())).ZT(" INTO ").ZT(context.bf(this.Target)).ZT(columns.j()==0 ? "" : " (" + context.bI(columns) + ")").ZT(" VALUES (");
for(int i=0;i<count;i++)
{
if(i>0)
{
builder.ZT(", ");
}

builder.ZT("@p"+i);
}

builder.ZT(")");
int affected=0;ValueParser2 parser=this.ActiveConnection.GetExportTool();CommandParameters parameters=null;DataReaderWrapper reader=null;
while(source.pV())
{
parameters=new CommandParameters(count);
for(int i=0;i<count;i++)
{
object value=source.ln(i);
int type=descriptors[i].GetColumnSize();
parameters.Add(new DbParameter2("@p" + i, type, parser.ParseValue(value, type, descriptors[i].GetOffset())));
}

reader=null;
try
{
reader=this.ExecuteParameterized(QueryDefinition.i(builder.ToString()), parameters);
affected+=reader.pU();
}finally
{
if(reader!=null)
{
reader.pK();
}

}

}

if(lastRow!=null)
{
parameters=new CommandParameters(count);
for(int i=0;i<count;i++)
{
object value=lastRow.RX(i);
// Saved values are passed as they are, without the ParseValue conversion used in the loop above.
parameters.Add(new DbParameter2("@p" + i, descriptors[i].GetColumnSize(), value));
}

reader=null;
try
{
reader=this.ExecuteParameterized(QueryDefinition.i(builder.ToString()), parameters);
affected+=reader.pU();
}finally
{
if(reader!=null)
{
reader.pK();
}

}

}

DataReaderWrapper result=new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(affected).GetCurrent();
return result;
}

/// <summary>
/// Null descriptors give an empty index; names are lower-cased, so columns Name and ID map to name
/// 0 and id 1.
/// </summary>
private ColumnEncodings BuildColumnIndex(ColumnDescriptor[] descriptors){
ColumnEncodings index=new ColumnEncodings();
if(descriptors!=null)
{
for(int i=0;i<descriptors.Length;i++)
{
ColumnDescriptor descriptor=descriptors[i];
index.u(descriptor.GetNativeTypeName().ToLower(), (object)i);
}

}

ColumnEncodings result=index;
return result;
}

/// <summary>
/// DeferBatchInsert is read with false as the default.
/// </summary>
private bool IsBatchDeferredBySetting(){
bool result=this.ActiveConnection.GetBoolProperty(ConnectionFlag.DeferBatchInsert, false);
return result;
}

}
/// <summary>
/// Removes references to excluded names from WHERE conditions and rebuilds the expressions that
/// held them.
/// </summary>
internal class NameExclusionRewriter : BaseRewriter{
private string[] excludedNames;

public NameExclusionRewriter(string[] names){
this.excludedNames=names;
}

protected override SchemaNode Rewrite(SchemaNode node){
SchemaNode result=null;
// Only a NamedExpression visited while currentStep is BindingContext.Where can be removed; a name
// that passes StringUtil.nk against any excluded entry returns null, which callers read as
// removal.
if((BindingContext.Where==this.currentStep) && (node is NamedExpression))
{
string name=((NamedExpression)node).GetName();
string[] names=this.excludedNames;
for(int i=0;i<names.Length;i++)
{
string excluded=names[i];
if(StringUtil.nk(excluded, name))
{
return null;
}

}

}

result=base.Rewrite(node);
return result;
}

/// <summary>
/// Children are compared by reference, so unchanged expressions are returned as they are. A logical
/// expression that loses one side becomes the other side, or null when both go; a comparison that
/// loses either side becomes null, e.g. SchemaName = 'x' disappears when SchemaName is excluded.
/// </summary>
protected override TableRef Rewrite(TableRef condition){
TableRef result=null;if(condition is LogicalExpression)
{
LogicalExpression logical=(LogicalExpression)condition;SchemaNode left=this.Rewrite(logical.o());SchemaNode right=this.Rewrite(logical.s());if(left!=logical.o() || right!=logical.s())
{
if(left!=null && right!=null)
{
result=new LogicalExpression(left, logical.F(), right);
}
else
{
if(left!=null)
{
result=(TableRef)left;
}
else
{
if(right!=null)
{
result=(TableRef)right;
}
else
{
result=null;
}

}

}

}
else
{
result=logical;
}

}
else
{
if(condition is ComparisonExpression)
{
ComparisonExpression comparison=(ComparisonExpression)condition;SchemaNode left=this.Rewrite(comparison.D());SchemaNode right=this.Rewrite(comparison.L());if(left!=comparison.D() || right!=comparison.L())
{
if(left!=null && right!=null)
{
result=new ComparisonExpression(left, comparison.W(), right);
}
else
{
result=null;
}

}
else
{
result=comparison;
}

}
else
{
result=base.Rewrite(condition);
}

}

return result;
}

}
/// <summary>
/// Metadata SELECT command; useQueryEngine chooses between an execution-model source and a direct
/// metadata source, each built once and cached in its own field.
/// </summary>
internal class SqlMetadataCommand : DualTableStatement{
private IDataSource directSource;private IDataSource tracedSource;private bool useQueryEngine;private SqlMetadataCommand.OptionsOverlay optionsOverlay = null;

public SqlMetadataCommand(bool useQueryEngine){
this.useQueryEngine=useQueryEngine;
}

public SqlMetadataCommand():
this(true){
}

/// <summary>
/// Runs the capability check, the pre-execute hook and preparation while IsPreparing is true,
/// stores a BoundRequest built on the shared overlay, and returns null; IsPreparing is reset even
/// on failure.
/// </summary>
public override ISqlContext Prepare(){
ISqlContext result=null;this.IsPreparing=true;try
{
this.CheckCapabilities();
this.OnBeforeExecute();
this.PrepareForExecution();
this.CurrentStatement=new BoundRequest(this.GetOptions(), new IOptions(this.CurrentQuery, 1));
result=null;
}finally
{
this.IsPreparing=false;
}

return result;
}

/// <summary>
/// Always false, so the inherited rewrite never reads a column filter for this command.
/// </summary>
public override bool HasColumnFilter(){
bool result=false;
return result;
}

/// <summary>
/// Applies the fixed RewriteRuleNames set to the query through QueryDefinition.i with this
/// command's context.
/// </summary>
public override void ApplyColumnSelection(QueryDefinition query){
ColumnSet rules=ColumnSet.M(SqlMetadataCommand.RewriteRuleNames);
QueryDefinition.i(query, (ConfigReader)this.Context, rules);
}

/// <summary>
/// With the query engine on, PlanRewriter rewrites the query; a constant select then turns the
/// engine off, so GetDataSource later returns the direct source, while other queries also get the
/// query filter and the rule set. With the engine off, name exclusion may run, followed by the base
/// preparation, which only this branch calls.
/// </summary>
public override void PrepareForExecution(){
if(this.useQueryEngine)
{
this.DualTable=this.GetObjectName();
if(SqlMetadataCommand.IsConstantSelect(this.CurrentQuery.B()))
{
this.ReplaceQuery(PlanRewriter.k(this.CurrentQuery, this));
this.useQueryEngine=false;
}
else
{
this.ReplaceQuery(PlanRewriter.k(this.CurrentQuery, this));
this.ApplyQueryFilter();
this.ApplyColumnSelection(this.CurrentQuery);
}

}
else
{
if(this.ActiveConnection.GetBoolProperty(ConnectionFlag.ExcludeMetadataNames, false))
{
bool excludeSchema=this.ActiveConnection.GetBoolProperty(ConnectionFlag.ExcludeSchemaName, false);bool excludeCatalog=this.ActiveConnection.GetBoolProperty(ConnectionFlag.ExcludeCatalogName, false);string[] names=null;
// Exactly one of the two flags must be set: schema only gives SchemaName, catalog only gives
// CatalogName, and both or neither leave names null so no rewriter runs.
if(excludeSchema && !excludeCatalog)
{
string[] list=new string[1];list[0]="SchemaName";
names=list;
}
else
{
if(!excludeSchema && excludeCatalog)
{
string[] list=new string[1];list[0]="CatalogName";
names=list;
}

}

if(names!=null && names.Length>0)
{
NameExclusionRewriter rewriter=new NameExclusionRewriter(names);
rewriter.Visit(this.CurrentQuery);
}

}

base.PrepareForExecution();
}

}

/// <summary>
/// After the base check, scans every referenced table for the two connection property tables; when
/// one is found and passthrough is on, the connection's Y is called with FilterPrivateKeysFlag. The
/// || stops comparing once a match is seen.
/// </summary>
public override void CheckCapabilities(){
base.CheckCapabilities();ColumnCollection<MappingSpec> tables=SqlHelpers.CollectQueries(this.CurrentQuery.j());bool isPropertiesQuery=false;
using(ListEnumerator<MappingSpec> enumerator=tables.N()){
MappingSpec table;
while(enumerator.MoveNext()){
table=enumerator.Current;
isPropertiesQuery=isPropertiesQuery || StringUtil.nk("sys_connection_properties", table.M()) || StringUtil.nk("sys_connection_props", table.M());
}

}

if(this.PassthroughEnabled && isPropertiesQuery)
{
this.ActiveConnection.Y(TraceOptions.FilterPrivateKeysFlag, "SELECT SYS_CONNECTIONPROPS");
}

}

/// <summary>
/// For SELECTs the limit follows the main source keyword: 0 for sys_sqlinfo, sys_information and
/// sys_connection_hierarchy, 1 for the two connection property tables, 4 for sys_options and 6 for
/// anything else; other statements use the base limit.
/// </summary>
public override int GetRetryLimit(){
int limit=0;int result=0;
if(this.CurrentQuery.j() is SelectStatement2)
{
limit=0;
if(StringUtil.nk("sys_sqlinfo", this.CurrentQuery.B().GetKeyword()) || StringUtil.nk("sys_information", this.CurrentQuery.B().GetKeyword()) || StringUtil.nk("sys_connection_hierarchy", this.CurrentQuery.B().GetKeyword()))
{
}
else
{
if(StringUtil.nk("sys_connection_properties", this.CurrentQuery.B().GetKeyword()) || StringUtil.nk("sys_connection_props", this.CurrentQuery.B().GetKeyword()))
{
limit=1;
}
else
{
if(StringUtil.nk("sys_options", this.CurrentQuery.B().GetKeyword()))
{
limit=4;
}
else
{
limit=6;
}

}

}

result=limit;
}
else
{
result=base.GetRetryLimit();
}

return result;
}

/// <summary>
/// Returns a map keyed by the lower-cased table name holding the columns from the data source; when
/// uu holds for the table name the columns are still fetched but the map stays empty.
/// </summary>
protected internal override LookupTable<string, ColumnMapping> CreateDualMap(string catalog, string schema, string table, ValueList<Binding> bindings){
ColumnDescriptor[] columns=this.GetDataSource().Vd(catalog, schema, table, null);LookupTable<string, ColumnMapping> map=new LookupTable<string, ColumnMapping>();
if(!StringUtil.uu(table))
{
map.j(table.ToLower(), new ColumnMapping(columns));
}

LookupTable<string, ColumnMapping> result=map;
return result;
}

/// <summary>
/// Builds a new BoundRequest on each call, replacing the one Prepare stored, and runs it through
/// the current data source with the parameters and row limit.
/// </summary>
public override DataReaderWrapper CreateStatement(){
IOptions options=new IOptions(this.CurrentQuery, this.Timeout, (string)null, (string)null);
this.CurrentStatement=new BoundRequest(this.GetOptions(), options);
DataReaderWrapper result=this.GetDataSource().VQ(this.CurrentStatement, this.Parameters, this.RowLimit);
return result;
}

/// <summary>
/// Which cached source is returned depends on useQueryEngine at call time, which
/// PrepareForExecution can switch off.
/// </summary>
private IDataSource GetDataSource(){
IDataSource result=null;
if(this.useQueryEngine)
{
if(this.tracedSource==null)
{
this.tracedSource=this.CreateDataSource(true);
}

result=this.tracedSource;
}
else
{
if(this.directSource==null)
{
this.directSource=this.CreateDataSource(false);
}

result=this.directSource;
}

return result;
}

/// <summary>
/// The traced source wraps a direct metadata source in an ExecutionModel and calls its Kc,
/// swallowing any exception; either kind is then set as the overlay's override, so the overlay's
/// GetSource returns the most recently created source.
/// </summary>
private IDataSource CreateDataSource(bool traced){
SqlMetadataCommand.OptionsOverlay options=this.GetOptions();IDataSource source=null;
if(traced)
{
source=new ExecutionModel((ConfigReader)options, new DirectMetadataSource(this.ActiveConnection));
try
{
source.Kc();
}catch(Exception)
{
}
}
else
{
source=new DirectMetadataSource(this.ActiveConnection);
}

options.SetOverrideSource(source);
IDataSource result=source;
return result;
}

/// <summary>
/// One overlay per command, created on first use and shared by Prepare, CreateStatement and both
/// data sources.
/// </summary>
private SqlMetadataCommand.OptionsOverlay GetOptions(){
SqlMetadataCommand.OptionsOverlay result=null;
if(this.optionsOverlay==null)
{
this.optionsOverlay=new SqlMetadataCommand.OptionsOverlay(this.ActiveConnection);
}

result=this.optionsOverlay;
return result;
}

/// <summary>
/// True only when every nested check passes: no relation, not read-only, RH() and wV() each null or
/// with j() of 0, an identifier equal to its own h() with q() null, and j() of 1 definition columns
/// whose N(0) is a ComputedColumn. Any failed check sets needsRewrite and yields false.
/// </summary>
private static bool IsConstantSelect(SourceItem source){
bool needsRewrite=false;
if(source.GetRelation()==null && !source.IsReadOnly())
{
if(source.RH()==null || source.RH().j()==0)
{
if(source.wV()==null || source.wV().j()==0)
{
if(source.GetIdentifier()!=null && source.GetIdentifier().h()==source.GetIdentifier() && source.q()==null)
{
needsRewrite=source.GetDefinitionColumns().j()!=1 || !(source.GetDefinitionColumns().N(0) is ComputedColumn);
}
else
{
needsRewrite=true;
}

}
else
{
needsRewrite=true;
}

}
else
{
needsRewrite=true;
}

}
else
{
needsRewrite=true;
}

bool result=false;
if(needsRewrite)
{
result=false;
}
else
{
result=true;
}

return result;
}

/// <summary>
/// Rule set applied by ApplyColumnSelection; it is a public static array shared by every instance.
/// </summary>
public static string[] RewriteRuleNames={"ImplicitNaturalJoin", "TableExprWithQuery", "ConstantColumn", "Distinct", "SemiAntiJoinEXISTS", "CriteriaWithNot", "DistinctFrom", "Criteria", "MinimizeCriteria", "ResolveTableAlias", "FixUniqueAlias", "CriteriaInJoin", "OperationExpression", "AppendNestedQueryTableName", "FormulaAlias", "NestedJoin", "PredictTrue", "EquiInnerJoin", "StrExprOrderBy", "RemoveDistinctIfColumnUnique", "ConcatFlatten", "ReplaceAliasInGroupBy", "ReplaceAliasInOrderBy", "ReplaceAliasInHaving", "EmptyGroupBy", "WrapSubExpr", "DummyTable"};

/// <summary>
/// Configuration view given to the data sources and to rewriting; most members forward to the
/// connection, while QueryCaching is forced to Disable, the data source can be overridden, and type
/// resolution uses its own function registry.
/// </summary>
private sealed class OptionsOverlay : ConfigSource, ConfigReader{
/// <summary>
/// overrideSource is set by CreateDataSource, optionOverride is built on first request, and queryId
/// keeps its initial string until SetQueryId changes it.
/// </summary>
private DataConnection connection = null;private FunctionRegistry functions;private IDataSource overrideSource = null;private IMetadataSource2 optionOverride = null;private string queryId = "Q-Id";

/// <summary>
/// The registry is built over this overlay and the connection's table mapper, i() is called on it,
/// and then the two scalar functions are added; an exception during registration is swallowed, so
/// the registry may lack them.
/// </summary>
public OptionsOverlay(DataConnection connection){
this.connection=connection;
this.functions=new FunctionRegistry((ConfigSource)this, this.connection.CreateTableMapper());
this.functions.i();
try
{
this.functions.wI(new SqlMetadataCommand.DataTypeFunction());
this.functions.wI(new SqlMetadataCommand.ScaleFunction());
}catch(Exception)
{
}
}

/// <summary>
/// An override set by CreateDataSource wins; otherwise the connection's lazily obtained metadata
/// store is used.
/// </summary>
public IDataSource GetSource(){
IDataSource result=null;
if(this.overrideSource!=null)
{
result=this.overrideSource;
}
else
{
result=this.connection.GetMetadataStoreLazy();
}

return result;
}

public IDataSource GetFallbackSource(){
IDataSource result=this.connection.CreateCachedStore();
return result;
}

public CacheConfig GetSchemaProvider(){
CacheConfig result=this.connection.GetCacheConfig();
return result;
}

public DbConnection2 OpenConnection(bool value){
DbConnection2 result=this.connection.BuildCacheOptions(value);
return result;
}

public IQueryBuilder GetStatementFactory(){
IQueryBuilder result=this.connection.Uy();
return result;
}

/// <summary>
/// Returns the connection's catalog name; GetServerVersion below returns the schema name.
/// </summary>
public string GetServerName(){
string result=this.connection.GetCatalogName();
return result;
}

public string GetServerVersion(){
string result=this.connection.GetSchemaName();
return result;
}

public ValueList<string> GetMessages(){
ValueList<string> result=this.connection.GetTableNames();
return result;
}

public string ReadOptionText(string name){
string result=null;
if(StringUtil.nk("", name))
{
result="false";
}
else
{
result=this.connection.GetLocalProperty(name);
}

return result;
}

/// <summary>
/// The option text goes through StringUtil.nw with the default; a CodedException also yields the
/// default.
/// </summary>
public bool TryGetBoolOption(string name, bool defaultValue){
try
{
return StringUtil.nw(this.ReadOptionText(name), defaultValue);
}catch(CodedException)
{
return defaultValue;
}

}

public int GetIntSetting(string name, int defaultValue){
int result=this.connection.GetIntSetting(name, defaultValue);
return result;
}

public object GetRawOption(ConnectionFlag flag){
object result=this.ResolveOption(flag);
return result;
}

/// <summary>
/// A string passes through, a string array is joined with commas through StringUtil.aW, and
/// anything else, null included, gives the default.
/// </summary>
public string GetStringOption(ConnectionFlag flag, string defaultValue){
object value=this.ResolveOption(flag);string result=null;
if(value is string)
{
result=(string)value;
}
else
{
if(value is string[])
{
result=StringUtil.aW(",", (string[])value, true);
}
else
{
result=defaultValue;
}

}

return result;
}

/// <summary>
/// The typed getters here and below do no conversion: a value of another type gives the default, so
/// a stored string "5" makes GetIntOption return its default.
/// </summary>
public string[] GetStringArrayOption(ConnectionFlag flag, string[] defaultValue){
object value=this.ResolveOption(flag);string[] result=null;
if(value is string[])
{
result=(string[])value;
}
else
{
result=defaultValue;
}

return result;
}

public bool GetBoolOption(ConnectionFlag flag, bool defaultValue){
object value=this.ResolveOption(flag);bool result=false;
if(value is bool)
{
result=(bool)value;
}
else
{
result=defaultValue;
}

return result;
}

public int GetIntOption(ConnectionFlag flag, int defaultValue){
object value=this.ResolveOption(flag);int result=0;
if(value is int)
{
result=(int)value;
}
else
{
result=defaultValue;
}

return result;
}

public string GetQueryId(){
string result=this.queryId;
return result;
}

public void SetQueryId(string id){
this.queryId=id;
}

public bool IsOptionSet(string name){
bool result=this.connection.IsBulkKeyword(name);
return result;
}

public string GetDatabaseName(){
string result=this.connection.GetConnectionStringLogged();
return result;
}

/// <summary>
/// No transaction is supplied; callers always receive null.
/// </summary>
public ITransaction GetDefaultTransaction(){
ITransaction result=null;
return result;
}

public ValueParser2 GetValueConverter(){
ValueParser2 result=this.connection.GetExportTool();
return result;
}

public ValueParser2 GetIdentifierConverter(){
ValueParser2 result=this.connection.GetImportTool();
return result;
}

public ValueParser2 GetSqlConverter(){
ValueParser2 result=this.connection.Uw();
return result;
}

public void SetOption(string name, string value){
this.connection.ReplaceConfigPrefix(name, value);
}

public NamedValues[] GetDatabaseInfos(){
NamedValues[] result=this.connection.GetCatalogs();
return result;
}

public SchemaInfo[] GetTables(string catalog){
SchemaInfo[] result=this.connection.ya(catalog);
return result;
}

public TableInfo[] ListTables(string catalog, string schema, string table){
TableInfo[] result=this.connection.GetTables(catalog, schema, table);
return result;
}

public TableInfo[] ListViews(string catalog, string schema, string table){
TableInfo[] result=this.connection.GetViews(catalog, schema, table);
return result;
}

public ColumnDescriptor[] ListColumns(string catalog, string schema, string table){
ColumnDescriptor[] result=this.connection.GetColumnsWithKeys(catalog, schema, table);
return result;
}

public ProcedureInfo[] ListIndexes(string catalog, string schema, string table){
ProcedureInfo[] result=this.connection.GetProcedures(catalog, schema, table);
return result;
}

public ParameterInfo2[] ListKeys(string catalog, string schema, string table){
ParameterInfo2[] result=this.connection.KU(catalog, schema, table);
return result;
}

/// <summary>
/// QueryCaching resolves to Disable on every lookup; other flags come from the connection's raw
/// property.
/// </summary>
public object ResolveOption(ConnectionFlag flag){
object result=null;
if(flag==ConnectionFlag.QueryCaching)
{
result="Disable";
}
else
{
result=this.connection.ReadRawProperty(flag);
}

return result;
}

/// <summary>
/// Built on first call as a CreateDefaultStore holding QueryCaching set to Disable, then cached for
/// later calls.
/// </summary>
public IMetadataSource2 GetOptionOverride(){
IMetadataSource2 result=null;
if(this.optionOverride!=null)
{
result=this.optionOverride;
}
else
{
CreateDefaultStore store=new CreateDefaultStore(this, null, null);
store.j(ConnectionFlag.QueryCaching, "Disable");
this.optionOverride=store;
result=this.optionOverride;
}

return result;
}

public ColumnSet GetEmptyOptions(){
ColumnSet result=ColumnSet.M(ColumnSet.cgt);
return result;
}

public ICacheStore GetCache(){
ICacheStore result=this.connection.GetHostInfo();
return result;
}

public void RegisterListener(ConnectionFunction listener){
this.connection.yX(listener);
}

/// <summary>
/// A null target gets the registry itself; any other target gets the registry's i(target) result.
/// </summary>
public TypeResolver GetResolver(DbObject target){
TypeResolver result=null;
if(target==null)
{
result=this.functions;
}
else
{
result=this.functions.i(target);
}

return result;
}

public IDispatcher GetDispatcher(){
IDispatcher result=this.connection.GetEncryptionHandler();
return result;
}

public ISqlDialect GetDialect(){
ISqlDialect result=this.connection.GetDescriptorCache();
return result;
}

public CommandContext GetExecutor(){
CommandContext result=this.connection.UO();
return result;
}

public object GetService(System.Type type){
object result=this.connection.GetRegisteredService(type);
return result;
}

public void Log(int level, ErrorCategory category, string format, params object[] args){
this.connection.VJ(level, category, format, args);
}

public void Flush(){
this.connection.ProcessPendingUpdates();
}

public void ExecuteCommand(string catalog, string schema, string table){
this.connection.ApplyUpdatePayload(catalog, schema, table);
}

public LookupTable<string, ColumnMapping> GetTypeMap(DbObject target){
LookupTable<string, ColumnMapping> result=this.connection.lO(target);
return result;
}

public CachedSettings GetPlanner(){
CachedSettings result=this.connection.CreateAuthFlags();
return result;
}

public uint GetFlags(){
uint result=this.connection.GetPermissions();
return result;
}

public DataConnection GetParent(){
DataConnection result=this.connection.GetSelf();
return result;
}

public void Reset(){
this.connection.FinishReaders();
}

public BulkRowsTable GetSession(){
BulkRowsTable result=this.connection.GetRowSetter();
return result;
}

public ValueList<string> GetNameList(string name){
ValueList<string> result=this.connection.lU(name);
return result;
}

internal void SetOverrideSource(IDataSource source){
this.overrideSource=source;
}

}
/// <summary>
/// Scalar function _EF_DATA_TYPE_ with one argument and a string result naming a type.
/// </summary>
public sealed class DataTypeFunction : ScalarFunctionBase{

public DataTypeFunction():
base("_EF_DATA_TYPE_", (int)System.Data.DbType.String, 1, 1){
}

/// <summary>
/// When IsValidArgument accepts the argument the result is varchar; otherwise py converts it to a
/// DbType code, mapped e.g. Int64 to bigint, Double to real and Single to float, with any unlisted
/// code also giving varchar.
/// </summary>
public override object Invoke(global::EvaluationContext context, object[] args){
this.ValidateArgumentCount(args);
int type=0;object result=null;
if(this.IsValidArgument(args[0]))
{
result="varchar";
}
else
{
type=ScalarFunctionBase.ValueConverter.py(args[0], (int)System.Data.DbType.String);
switch(type){
case (int)System.Data.DbType.Int64:{
result="bigint";
break;
}
case (int)System.Data.DbType.Binary:{
result="binary";
break;
}
case (int)System.Data.DbType.Boolean:{
result="bool";
break;
}
case (int)System.Data.DbType.SByte:{
result="tinyint";
break;
}
case (int)System.Data.DbType.Date:{
result="date";
break;
}
case (int)System.Data.DbType.Decimal:{
result="decimal";
break;
}
case (int)System.Data.DbType.Double:{
result="real";
break;
}
case (int)System.Data.DbType.Int32:{
result="int";
break;
}
case (int)System.Data.DbType.Single:{
result="float";
break;
}
case (int)System.Data.DbType.Int16:{
result="smallint";
break;
}
case (int)System.Data.DbType.Time:{
result="time";
break;
}
case (int)System.Data.DbType.DateTime:{
result="datetime";
break;
}
case (int)System.Data.DbType.String:{
result="varchar";
break;
}
case (int)System.Data.DbType.Guid:{
result="uuid";
break;
}
default:{
result="varchar";
break;
}

}
}
return result;
}
}
/// <summary>
/// Scalar function _EF_GET_SCALE_ with one argument and an Int32 result.
/// </summary>
public sealed class ScaleFunction : ScalarFunctionBase{

public ScaleFunction():
base("_EF_GET_SCALE_", (int)System.Data.DbType.Int32, 1, 1){
}

/// <summary>
/// Returns 0 when IsValidArgument accepts the argument; otherwise the argument goes through py with
/// 0 as the default code, and DefaultValues2.u of that code is returned.
/// </summary>
public override object Invoke(global::EvaluationContext context, object[] args){
this.ValidateArgumentCount(args);
int type=0;object result=null;
if(this.IsValidArgument(args[0]))
{
result=0;
}
else
{
type=ScalarFunctionBase.ValueConverter.py(args[0], 0);
result=DefaultValues2.u(type);
}

return result;
}
}}}
