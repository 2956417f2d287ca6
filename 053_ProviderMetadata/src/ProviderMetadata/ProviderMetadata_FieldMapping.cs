/*
 * FieldMapping carries one column's name, value, operator and result column between the translator
 * and the serializers. ReaderBase prepares a FilterTranslator for each payload and asks it whether
 * a filter can be pushed down. Setup errors are stored in PendingException instead of thrown. Yk
 * rethrows a stored error after the base call returns, holding lock(this), so calls on one
 * instance run one at a time. When KeyMap has entries, filters are also checked for equality
 * conditions on key columns.
 */
using System;
using System.Data.Common;

namespace ProviderMetadata
{
internal class FieldMapping
{
private ResultColumn field;
public FieldMapping()
{
}
/// <summary>
/// The name is usually the column's internal name, and the value is the comparison value.
/// </summary>
public FieldMapping(string name,string value,ColumnDataType operation,ResultColumn column)
{
this.name = name;
this.operation = operation;
this.value = value;
field = column;
}

private string name;
private string value;
private string path;
public ResultColumn GetField()
{
ResultColumn result = field;
return result;
}
public void SetField(ResultColumn column){
field = column;
}
public string GetName()
{
string result = this.name;
return result;
}
public void SetName(string newName)
{
name = newName;
}
private ColumnDataType operation = 0;
public void SetOperator(ColumnDataType newOperation)
{
operation = newOperation;
}
public string GetValue()
{
string result = this.value;
return result;
}
public void SetValue(string newValue)
{
value = newValue;
}
public string GetPath(){
string result = this.path;
return result;
}
}
internal abstract class ReaderBase : xiZ
{
protected internal FilterTranslator Translator;
protected internal ColumnSchema Schema;
/// <summary>
/// Maps a table key to its key column names; an empty map turns off ValidateFilter.
/// </summary>
protected internal readonly KeyedList<string, string[]> KeyMap = new KeyedList<string, string[]>();
protected internal System.Exception PendingException;
protected internal IConnectionProperties RootNode;
public abstract void Prepare();
public override xxi Yk(ExecutionRequest request)
{
xxi result;
lock(this) {
this.PendingException = null;
result = base.Yk(request);
if (this.PendingException != null)
throw this.PendingException;
}
return result;
}
/// <summary>
/// An exception here is stored so that base.YG still runs, and Yk rethrows it afterwards.
/// </summary>
protected internal override xxi YG(Payload payload)
{
try {
this.Schema = ConnectorUtil.U(this.drn, payload.n());
this.Prepare();
this.Translator.SetColumns(this.Schema);

this.Translator.SetQueryType(QueryKind.SELECT);
this.Translator.SetTableName(payload.n());
this.Translator.SetCommand(payload);
this.RootNode = ConnectorUtil.I(this.drn, null, null, payload.n(), true, false);
}
catch (System.Exception ex) {
this.PendingException = ex;
}
xxi result = base.YG(payload);
return result;
}
protected internal override bool YQ(BaseNode filter)
{

bool supported;

if (KeyMap.O() > 0) {
this.ValidateFilter(filter);
}

if(Translator == null) {
supported = false;
}
else {
try 
{
// A null mappings list is accepted because VisitExpression only passes it down; any exception
// counts as not supported.
supported = Translator.VisitExpression(filter, null, false);
}
catch (System.Exception) {
supported = false;
}
}

return supported;
}
protected internal void ValidateFilter(BaseNode filter)
{
if (filter is ILogicalNode) {
ILogicalNode logical = (ILogicalNode) filter;
this.ValidateFilter(logical.h());
this.ValidateFilter(logical.A());
}
else if (filter is NotNode) {
NotNode negation = (NotNode) filter;
this.ValidateFilter(negation.g());
}
else {
if (filter is ComparisonNode) {
ComparisonNode comparison = (ComparisonNode) filter;
// Matches an equality whose right side is a ValueNode, or any xVi node, and then only when the
// left side is a column reference.
if (comparison.V() == ColumnDataType.EQUAL && (comparison.B() is ValueNode) || (filter is xVi)) {
if (comparison.t() is ColumnRefNode) {
if ((RootNode != null) && (((RootNode.l()) != null) && this.KeyMap.ContainsKey(StringHelper.Au(RootNode.l())))) {
string[] keyColumns = this.KeyMap.h(StringHelper.Au(RootNode.l()));
string columnName = StringHelper.Au(((ColumnRefNode) comparison.t()).g());
// When the column is a key column of the root table, the filter is flagged with
// wVR.uq.InfiniteLoop through d.
if (StringHelper.hu(keyColumns, columnName)) {
this.d(filter, new wVR(wVR.uq.InfiniteLoop, -1));
}
}
}
}
}
}
}
}
}
