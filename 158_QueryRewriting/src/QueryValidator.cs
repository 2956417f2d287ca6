/*
 * Checks named column references in a query and throws a clause-specific error for ones that
 * cannot be resolved. Names are first gathered with CollectNames, and rows are registered per
 * source with AddColumns. Validate then walks every registered row, chooses a check by the row's
 * kind and source, and finally scans the GROUP BY and HAVING items. A name gathered by
 * CollectNames is never reported as unresolved.
 */
using System;
using System.Collections.Generic;
using QueryRewriting;
namespace QueryRewriting {
sealed class QueryValidator {
readonly IExecutionContext executionContext;
readonly HashSet<string> knownNames;readonly LookupTable<IFieldSet, ValueList<ITableRow>> rowsBySource;
readonly ConfigSource settings;
readonly DatabaseSession session;
public QueryValidator(IExecutionContext context) {
executionContext = context;
settings = executionContext.GetSettings();
session = executionContext.GetContext();
knownNames = new HashSet<string>();
rowsBySource = new LookupTable<IFieldSet, ValueList<ITableRow>>();
}
public void CollectNames(ValueList<ITableRow> rows) {
foreach(var item in rows.M()) {
SchemaNode node = item.bX();
if(node is NamedReference) {
knownNames.Add(BuildKey(item));
}
}
}
static string BuildKey(ITableRow row) {
// The key is the table name plus the row name, lower-cased, so lookups ignore case. IsUnresolved
// builds the same form but takes the table from GetTable, which differs for rows whose parent is a
// SubQueryItem.
string key = (row.bm().M() + row.ba()).ToLower();
return key;
}
public void AddColumns(IFieldSet source, ValueList<ITableRow> rows) {
rowsBySource.j(source, rows);
}
public void Validate(ValueList<IFieldSet> groupBy, ValueList<IFieldSet> having) {
IStreamSource sources = StringUtil.Ak(rowsBySource);
while(sources.cb()) {
IFieldSet source = (IFieldSet)sources.cI();
var rows = rowsBySource.t(source);
foreach(var item in rows.M()) {
var node = item.bX();
if(node is NamedReference) {
var table = GetTable(item);
// A row counts as unresolved only when its key was not collected and IdentifierUtils.u also
// agrees.
if(IsUnresolved(item, table, settings)) {
if(item is SubQueryItem) {
var scope = session.u();
if(IsReferencedIn(item, scope)) {
throw IdentifierUtils.D(table, (NamedReference)node);
}
}else if(source is AggregateOperator && item.SupportsBatching()) {
var orderScope = session.v(QueryItem.Order);
if(((IValueHolder)source).ba(orderScope)) {
string clause = DescribeWindowClause(node, (AggregateOperator)source);
throw IdentifierUtils.L(table, (NamedReference)node, clause);
}
}else if(item.IsLeaf() && !item.HasSideEffects()) {
if(item.HasValue()) {
throw IdentifierUtils.L(table, (NamedReference)node, "JOIN condition");
}else if(IsTopLevelCondition(item)) {
var whereScope = session.v(QueryItem.Where);
if(this.IsReferencedInCondition(item, whereScope)) {
throw IdentifierUtils.v(table, (NamedReference)node, QueryItem.Where);
}else {
item.fg(true);
}
}
}else if(item.IT()) {
var selectScope = session.v(QueryItem.Select);
if(((IValueHolder)item).ba(selectScope)) {
throw IdentifierUtils.v(table, (NamedReference)node, QueryItem.Select);
}
}
}
}
}
}
CheckClause(groupBy, QueryItem.GroupBy);
CheckClause(having, QueryItem.Having);
}
/// <summary>
/// Items outside the clause's scope are skipped. In the remaining items, any unresolved named row
/// throws with the clause as context.
/// </summary>
void CheckClause(ValueList<IFieldSet> items, QueryItem clause) {
var scope = session.v(clause);
foreach(var item in items.M()) {
if(!((IValueHolder)item).ba(scope)) {
continue;
}
var rows = SqlHelper.s(item);
foreach(var row in rows.M()) {
var node = row.bX();
if(node is NamedReference) {
var table = GetTable(row);
if(IsUnresolved(row, table, settings)) {
throw IdentifierUtils.v(table, (NamedReference)node, clause);
}
}
}
}
}
static MappingSpec GetTable(ITableRow row) {
IFieldSet parent = row.wS();
MappingSpec table;
if(parent is SubQueryItem) {
table = ((SubQueryItem)parent).B();
}else {
table = row.bm();
}
return table;
}
/// <summary>
/// Matches by reference and checks ORDER BY items before PARTITION BY items. It falls back to the
/// plain label when there is no window or no match.
/// </summary>
string DescribeWindowClause(SchemaNode node, AggregateOperator aggregate) {
ColumnSource2 over = aggregate.A().t();
if(over != null) {
ColumnCollection<OrderItem> orderItems = over.i();
foreach(OrderItem item in orderItems.N()) {
if((object)item.C() == (object)node) {
return "Window function ORDER BY";
}
}
ColumnCollection<SchemaNode> partitionItems = over.N();
foreach(SchemaNode item in partitionItems.N()) {
if((object)item == (object)node) {
return "Window function PARTITION BY";
}
}
}
return "Window function";
}
bool IsUnresolved(ITableRow row, MappingSpec table, ConfigSource config) {
bool unresolved = !knownNames.Contains((table.M() + row.ba()).ToLower()) && IdentifierUtils.u(row.ba(), table, config);
return unresolved;
}
/// <summary>
/// Climbs from the row to the root, testing each node and its direct children against the scope; a
/// null scope gives false.
/// </summary>
bool IsReferencedIn(ITableRow row, ValueList<object> scope) {
if(scope == null) {
return false;
}
IFieldSet current = row;
do {
if(((IValueHolder)current).ba(scope)) {
return true;
}
var children = current.GetChildren2();
if(children != null) {
foreach(IFieldValue item in children.M()) {
if(((IValueHolder)item).ba(scope)) {
return true;
}
}
}
current = current.wS();
}while(current != null);
return false;
}
/// <summary>
/// Same climb as IsReferencedIn, but it stops at the first LogicalExpression2 ancestor without
/// testing it. A KeyListCriteria child in scope is tolerated when the session's key list holds a
/// ComparisonExpression on the same node.
/// </summary>
bool IsReferencedInCondition(ITableRow row, ValueList<object> scope) {
if(scope == null) {
return false;
}
IFieldSet current = row;
do {
if(((IValueHolder)current).ba(scope)) {
return true;
}
var children = current.GetChildren2();
if(children != null) {
foreach(IFieldValue item in children.M()) {
if(((IValueHolder)item).ba(scope)) {
if(item is KeyListCriteria) {
var keys = executionContext.GetContext().r();
bool hasKeys = keys != null && keys.JO() > 0;
SchemaNode keyNode = ((KeyListCriteria)item).bX();
if(hasKeys) {
bool matched = false;
foreach(object key in keys.Jp()) {
if(key is ComparisonExpression && (object)((ComparisonExpression)key).L() == (object)keyNode) {
matched = true;
break;
}
}
if(matched) {
continue;
}
}
}
return true;
}
}
}
current = current.wS();
}while(current != null && !(current is LogicalExpression2));
return false;
}
/// <summary>
/// True when the parent is a ColumnExpression whose ancestors are all LogicalExpression2 up to the
/// root. For example, row, then ColumnExpression, then LogicalExpression2, then null gives true.
/// </summary>
static bool IsTopLevelCondition(ITableRow row) {
if(!(row.wS() is ColumnExpression)) {
return false;
}
IFieldSet current = row.wS();
while(true) {
IFieldSet parent = current.wS();
if(parent == null) {
return true;
}
if(!(parent is LogicalExpression2)) {
return false;
}
current = parent;
}
}
}
}
