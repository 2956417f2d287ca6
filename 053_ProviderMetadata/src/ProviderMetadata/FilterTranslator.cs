/*
 * Turns a parsed SQL statement into a provider request. SetCommand, SetColumns and SetQueryType
 * must be called first, because Dispatch chooses a path by query kind and each path reads Command
 * and Columns. SELECT visits columns, WHERE, select, group-by and ordering. INSERT collects column
 * values; UPDATE visits WHERE and then collects values; DELETE visits only WHERE. Every path ends
 * in BuildStatement, which a subclass must override. While the WHERE tree is walked, conditions
 * the provider can take are added to FieldMap under the lower-cased column name. Conditions it
 * cannot take go to UnsupportedFilters for the caller to handle.
 */
using System;
using System.Data;
using System.Data.Common;

namespace ProviderMetadata
{
internal class FilterTranslator
{
protected internal IConnectionProperties Root;
protected internal ColumnSchema Columns;
protected internal SqlStatement Command;
protected internal QueryKind QueryType;
protected internal string TableNameValue;
protected internal bool IsPartial = false;
/// <summary>
/// When true, CollectFields also keeps columns whose value resolved to null.
/// </summary>
private bool includeEmptyValues = false;
protected internal string Statement;
/// <summary>
/// None of the translate methods clears this, so entries build up across calls on the same
/// instance.
/// </summary>
protected internal KeyedList<string, FieldMapping> FieldMap = new KeyedList<string, FieldMapping>();
protected internal ItemList<FilterTerm> UnsupportedFilters = new ItemList<FilterTerm>();
/// <summary>
/// Names of columns that already hold a pushed condition. It is cleared before each WHERE walk, so
/// each column takes at most one condition per walk.
/// </summary>
private readonly System.Collections.Generic.HashSet<string> filteredNames = new System.Collections.Generic.HashSet<string>();


protected internal string SortExpression;
protected internal int Offset;
public FilterTranslator()
{
}
/// <summary>
/// Any other query kind does nothing and leaves Statement unchanged.
/// </summary>
public virtual void Dispatch()
{
if (this.QueryType == QueryKind.SELECT)
{
TranslateCommand(this.Command);
}
else if (this.QueryType == QueryKind.INSERT)
{
this.TranslateSimple();
}
else if (this.QueryType == QueryKind.UPDATE)
{
this.TranslateUpdate();
}
else if (this.QueryType == QueryKind.DELETE)
{
// DELETE uses TranslateSelect because it only needs the WHERE conditions.
TranslateSelect();
}
}

public virtual void TranslateSelect()
{
if (Command.pv() != null)
{
filteredNames.Clear();
// The mapping list passed here is discarded; pushed conditions go to FieldMap.
VisitExpression(Command.pv(), new ItemList<FieldMapping>(), false);
}
Statement = this.BuildStatement();
}
/// <summary>
/// WHERE conditions are visited first, and the SET columns are collected into FieldMap afterwards.
/// </summary>
public virtual void TranslateUpdate()
{
ItemList<FieldMapping> mappings = new ItemList<FieldMapping>();
if (Command.pv() != null)
{
filteredNames.Clear();
VisitExpression(Command.pv(), mappings, false);
}
BuildFieldMap();
Statement = this.BuildStatement();
}
public virtual void TranslateSimple()
{
BuildFieldMap();
Statement = this.BuildStatement();
}
public virtual void BuildFieldMap()
{
CollectFields(FieldMap);
}
/// <summary>
/// A column without a value expression is skipped, and the columns after it are still collected.
/// Null values are skipped unless includeEmptyValues is set.
/// </summary>
public virtual void CollectFields(KeyedList<string, FieldMapping> fields)
{
using (var columns = Command.IZ().X())
{
while (columns.MoveNext())
{
var column = columns.get_Current();
ColumnInfo info = new ColumnInfo();
if (column.pk() == null)
{
continue;
}
// Fills info from the column's value expression; info.H holds the resulting value, which may be
// null.
ConnectorUtil.K(column.pk(), info);
if (info.H != null || (this.includeEmptyValues))
{
FieldMapping mapping = new FieldMapping();
ResultColumn resultColumn = Columns.P(column.g());
mapping.SetName(resultColumn.R());
mapping.SetField(resultColumn);
mapping.SetValue(info.H);
this.NormalizeDate(mapping);
fields.A(mapping.GetName().ToLower(), mapping);
}
}
}
}
/// <summary>
/// Only fields whose m() type code is 5 or 6 are reformatted, to the pattern
/// yyyy-MM-dd'T'HH:mm:ssZ. A null value is stored back unchanged.
/// </summary>
public virtual void NormalizeDate(FieldMapping mapping)
{
string value = mapping.GetValue();
int dataType = mapping.GetField().m();

if (!((value == null || (dataType != 5 && dataType != 6)))) {
value = DateHelper.d(value, false, true).TD("yyyy-MM-dd'T'HH:mm:ssZ");
}

mapping.SetValue(value);
}
public virtual void TranslateCommand(SqlStatement statement)
{
VisitList(statement.IZ());
if (statement.pv() != null)
{
ItemList<FieldMapping> mappings = new ItemList<FieldMapping>();
filteredNames.Clear();
VisitExpression(statement.pv(), mappings, false);
}
// The statement is cast to Payload, so a statement of another type throws here.
if (((Payload) statement).O() != null)
{
VisitSelect(((Payload) statement).O());
}
if (((Payload) statement).j() != null)
{
VisitGroupBy(((Payload) statement).j());
}
if (((Payload) statement).pu() != null)
{
using (var orders = ((Payload) statement).pu().X())
{
while (orders.MoveNext())
{
var order = orders.get_Current();
VisitOrder(order);
}
}
}
Statement = this.BuildStatement();
}
/// <summary>
/// Every translate path ends here, so a subclass that does not override this makes Dispatch throw.
/// </summary>
public virtual string BuildStatement()
{
throw new JsonStreamException("Generic Core", "You must override this method.");
}
public virtual void VisitList(ColumnSet<ColumnDef> items)
{
using (var enumerator = items.X())
{
while (enumerator.MoveNext())
{
var item = enumerator.get_Current();
VisitItem(item);
}
}
}
public virtual bool VisitItem(ColumnDef item)
{
bool result = true;
return result;
}
/// <summary>
/// The mappings argument is only passed down in this class, so callers may pass null. A node that
/// is not a logical, NOT or comparison node fails the ComparisonNode cast and throws.
/// </summary>
public virtual bool VisitExpression(BaseNode expression,ItemList<FieldMapping> mappings,bool negated)
{

bool result;

if(expression is ILogicalNode) {
ILogicalNode logical = (ILogicalNode)expression;
LogicalOperator op = logical.W();
ItemList<FieldMapping> leftMappings = new ItemList<FieldMapping>();
bool leftResult = false;
bool rightResult = false;
if (op == LogicalOperator.AND) {
// Left-side mappings go into a list that is thrown away; both sides still add to FieldMap through
// TryAddField.
leftResult = this.VisitExpression(logical.h(), leftMappings, negated);
rightResult = this.VisitExpression(logical.A(), mappings, negated);
}
else {
// Non-AND operators go to VisitGroup, and the result stays false because neither side flag was
// set.
this.VisitGroup((ILogicalNode)expression);
}
// For example, "a = 1 AND b LIKE 'x'" with only a pushed gives false, telling the caller the
// filter was not fully handled.
result = rightResult && leftResult;
}
else if(expression is NotNode) {
NotNode negation = (NotNode)expression;
// The flag is only ever set to true, so NOT (NOT x) is still treated as negated.
result = VisitExpression(negation.g(), mappings, true);
}
else {
ComparisonNode comparison = (ComparisonNode)expression;
// For function-call comparisons, CONTAINS is handled by VisitContainsFilter, and any other
// function goes to VisitEquals, which returns false here.
if (comparison.t() is xVM) {
string function = comparison.g().ToUpper();
if (function.Equals("CONTAINS")) {
result = VisitContainsFilter(comparison);
}
else
{
result = VisitEquals(comparison);
}
}
else {
ColumnDataType operation = comparison.V();
ColumnInfo column = new ColumnInfo();
ColumnInfo value = new ColumnInfo();
if (operation == ColumnDataType.ISNULL) {
// IS NULL goes to VisitOperation, which returns false unless overridden.
result = this.VisitOperation(comparison, column, value, this.Columns, ColumnDataType.ISNULL, "other:internalname", comparison.n());
}
else if (ConnectorUtil.A(comparison, column, value, this.Columns, operation, "other:internalname")){
result = AddUnsupported(operation, column, value, negated, expression);
}
else {
// The column or value could not be resolved, so the whole condition is left for the caller.
this.UnsupportedFilters.Add(new FilterTerm(expression, TermKind.SELECT));
result = false;
}
}
}

return result;
}
public virtual void VisitGroup(ILogicalNode node)
{
}
public virtual bool VisitOperation(ComparisonNode comparison,ColumnInfo column,ColumnInfo value,ColumnSchema columns,ColumnDataType operation,string nameKey,string argument)
{
bool result = false;
return result;
}
/// <summary>
/// Because of short-circuiting, filteredNames.Add runs only after the other checks pass, so a
/// rejected condition does not claim the column. On success, the mapping stores column.H, value.H,
/// the operator and the column.
/// </summary>
public virtual bool TryAddField(ColumnDataType operation,ColumnInfo column,ColumnInfo value,bool negated)
{

bool added = true;

// A field is added only if the condition is not negated and its column is marked filterable and
// lists the operator as supported. The flag defaults to not filterable. A second condition on the
// same column is left for local evaluation.
if (negated || !(StringHelper.hV(column.T.uL("other:filterable"), false) && ConnectorUtil.iF(column.T.uL("other:supportedoperators"), operation)) || !filteredNames.Add(column.T.R().ToLower())) {
added = false;
} else {
this.FieldMap.A(column.T.R().ToLower(), new FieldMapping(column.H, value.H, operation, column.T));
}

bool result = added;
return result;
}
/// <summary>
/// Tries to push the condition; if it is refused, the expression is recorded in UnsupportedFilters
/// and false is returned.
/// </summary>
public virtual bool AddUnsupported(ColumnDataType operation,ColumnInfo column,ColumnInfo value,bool negated,BaseNode expression)
{
bool added = this.TryAddField(operation, column, value, negated);
if (!added) {
this.UnsupportedFilters.Add(new FilterTerm(expression, TermKind.SELECT));
}
return added;
}
public virtual bool VisitEquals(ComparisonNode comparison)
{
bool result = false;
return result;
}
/// <summary>
/// The first argument is resolved as a column through "other:filtername" and the second as a value.
/// The right-hand side is parsed as a boolean defaulting to true, so "CONTAINS(col, 'x') = false"
/// is treated as negated and is not pushed.
/// </summary>
public virtual bool VisitContainsFilter(ComparisonNode comparison)
{
ColumnInfo column = new ColumnInfo();
ColumnInfo value = new ColumnInfo();
ColumnSet<BaseNode> arguments = ((xVM) comparison.t()).t();
ConnectorUtil.f((ColumnRefNode) arguments.i(0), column, this.Columns, "other:filtername");
ConnectorUtil.K((ResultSet) arguments.i(1), value);
bool matched = StringHelper.hV((string) ((ResultSet) comparison.B()).S(), true);

bool result = AddUnsupported(ColumnDataType.LIKE, column, value, !matched, (BaseNode) comparison);
return result;
}
public virtual bool VisitOrder(xqC order)
{
bool result = true;
return result;
}
public virtual bool VisitSelect(BaseNode node)
{
bool result = true;
return result;
}
public virtual bool VisitGroupBy(BaseNode node)
{
bool result = true;
return result;
}
public void SetCommand(SqlStatement statement)
{
Command = statement;
}
public void SetColumns(ColumnSchema columns)
{
Columns = columns;
}
public virtual void SetRoot(IConnectionProperties root)
{
Root = root;
}
public void SetTableName(string tableName)
{
TableNameValue = tableName;
}
public void SetQueryType(QueryKind queryType)
{
QueryType = queryType;
}
public virtual void SetSort(string sort)
{
SortExpression = sort;
}
public virtual void SetOffset(int offset)
{
Offset = offset;
}
public KeyedList<string, FieldMapping> GetFieldMap()
{
KeyedList<string, FieldMapping> result = this.FieldMap;
return result;
}
public ItemList<FilterTerm> GetUnsupportedFilters()
{
ItemList<FilterTerm> result = this.UnsupportedFilters;
return result;
}
/// <summary>
/// For mappings a=1 and b=2, this yields "?a=" + TV("1") + "&amp;b=" + TV("2"); an empty list
/// yields an empty string.
/// </summary>
public virtual string BuildQueryString(ItemList<FieldMapping> mappings)
{


TextBuilder builder = new TextBuilder();
int count = mappings.IE();

if(count > 0) {
builder.Lc("?");
}
for ( int index = 0; index < count; index++ ) {
string pair = mappings.rL(index).GetName() + "=" + StringHelper.TV(mappings.rL(index).GetValue());
builder.Lc(index == count - 1 ?  pair : pair + "&");
}


string result = builder.ToString();
return result;
}
}
}
