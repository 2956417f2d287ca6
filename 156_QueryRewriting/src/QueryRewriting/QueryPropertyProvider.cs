/*
 * Exposes parts of a parsed command as text under the "_query" root: the SQL, selected columns,
 * table, criteria, ordering, limits and pieces of bulk statements. ReadProjectList resolves one
 * name through ResolveProperty and wraps a non-null result in a one-item list. Any exception is
 * rethrown through ExceptionConverter with XE_INVALIDARGUMENT. Writes through ReadProjectValue are
 * ignored. Each lookup builds a printer and a second, derived printer whose options are adjusted;
 * only ResolvedCriteria uses the second.
 */
namespace QueryRewriting {
using System.Collections;
internal  class QueryPropertyProvider : IProjectReader {
private static System.String QueryKey = "Query";
private static System.String SelectColumnsKey = "SelectColumns";
private static System.String TableKey = "Table";
private static System.String IsJoinKey = "Isjoin";
private static System.String JoinTableKey = "Jointable";
private static System.String CriteriaKey = "Criteria";
/// <summary>
/// ResolvedCriteria is left out of ReadProjectNames but still resolves when asked for by name.
/// </summary>
private static System.String ResolvedCriteriaKey = "ResolvedCriteria";
private static System.String OrderByKey = "Orderby";
private static System.String GroupByKey = "Groupby";
private static System.String LimitKey = "Limit";
private static System.String OffsetKey = "Offset";
private static System.String InsertSelectKey = "Insertselect";
private static System.String UpdateSelectKey = "Updateselect";
private static System.String UpsertSelectKey = "Upsertselect";
private static System.String DeleteSelectKey = "Deleteselect";
private static System.String BulkOperationColumnsKey = "Bulkoperationcolumns";
private static System.String TempTableColumnsKey = "Temptablecolumns";
private static System.String NullUpdatesKey = "Nullupdates";
private static System.String IsSchemaOnlyKey = "Isschemaonly";
private ICommandText command;
private BindParameterList parameters;
/// <summary>
/// Only the value 2 is checked, and it makes Isschemaonly report "True".
/// </summary>
private System.Int32 mode;
public QueryPropertyProvider(ICommandText commandText, BindParameterList parameterList, System.Int32 executionMode) : base() {
command = commandText;
parameters = parameterList;
mode = executionMode;
}
public System.Collections.ArrayList ReadProjectList(System.String name) {
try {
System.String value = ResolveProperty(name);
if (null == value) {
return null;
}
RowValues result = new RowValues();
result.Add(value);
return result;
}
 catch (System.Exception ex) {
throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.XE_INVALIDARGUMENT);
}
}
public System.String ReadProjectValue(System.String name, System.String value) {
// Always returns "" and changes nothing, so the query properties are read-only.
return "";
}
public System.String[] ReadProjectNames() {
System.String[] names = new System.String[] {QueryKey, SelectColumnsKey, TableKey, IsJoinKey, JoinTableKey, CriteriaKey, OrderByKey, GroupByKey, LimitKey, OffsetKey, InsertSelectKey, UpdateSelectKey, UpsertSelectKey, DeleteSelectKey, BulkOperationColumnsKey, TempTableColumnsKey, NullUpdatesKey, IsSchemaOnlyKey};
return names;
}
public System.String ReadProjectRoot() {
System.String root = "_query";
return root;
}
private System.String ResolveProperty(System.String name) {
// Both printers are built on every call, whatever name is asked for.
Printer printer = Printer.b();
Printer resolvingPrinter = printer.LP();
ParameterBuilder options = resolvingPrinter.m();
options.G(true);
resolvingPrinter.CR(options);
// A null node, an unknown name or a node of the wrong kind falls through to the final "", so
// callers then get a one-item list holding "" rather than null.
QueryNode node = command.c();
if (node != null) {
if (StringUtil2.uQ(QueryPropertyProvider.QueryKey, name)) {
if (command != null) {
return command.k();
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.SelectColumnsKey, name)) {
return printer.Ct(node.GetAssignments());
}
 else if (StringUtil2.uQ(QueryPropertyProvider.TableKey, name)) {
return printer.Cl(node.Tv());
}
 else if (StringUtil2.uQ(QueryPropertyProvider.IsJoinKey, name)) {
SelectQuery query = node.Tv();
return query.HasWhere() ? "True" : "False";
}
 else if (StringUtil2.uQ(QueryPropertyProvider.JoinTableKey, name)) {
SelectQuery query = node.Tv();
if (query.HasWhere() && query.GetWhere() != null) {
return printer.Cl(query.GetWhere().V());
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.CriteriaKey, name)) {
return printer.Ck(node.GetCondition());
}
 else if (StringUtil2.uQ(QueryPropertyProvider.ResolvedCriteriaKey, name)) {
// Same condition as Criteria, printed with the derived printer set up above.
return resolvingPrinter.Ck(node.GetCondition());
}
 else if (StringUtil2.uQ(QueryPropertyProvider.OrderByKey, name)) {
// OrderBy and GroupBy apply only to SelectNode; Limit and Offset below only to ColumnSetNode.
if (node is SelectNode) {
return printer.CE(((SelectNode)(node)).Lg());
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.GroupByKey, name)) {
if (node is SelectNode) {
return printer.CI(((SelectNode)(node)).Ls());
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.LimitKey, name)) {
if (node is ColumnSetNode) {
return printer.CO(((ColumnSetNode)(node)).V());
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.OffsetKey, name)) {
if (node is ColumnSetNode) {
return printer.CO(((ColumnSetNode)(node)).U());
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.InsertSelectKey, name)) {
if (node is UpdateQuery && ((UpdateQuery)(node)).t() != null) {
return printer.CU(node);
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.UpdateSelectKey, name)) {
if (node is UpdateStatement && ((UpdateStatement)(node)).GetSourceSelect() != null) {
return printer.CU(node);
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.UpsertSelectKey, name)) {
if (node is UpsertStatement && ((UpsertStatement)(node)).t() != null) {
return printer.CU(node);
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.DeleteSelectKey, name)) {
if (node is SimpleSelect && ((SimpleSelect)(node)).c() != null) {
return printer.CU(node);
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.BulkOperationColumnsKey, name)) {
if (node is UpdateQuery && ((UpdateQuery)(node)).t() != null) {
return printer.Ct(node.GetAssignments());
}
if (node is UpdateStatement && ((UpdateStatement)(node)).GetSourceSelect() != null) {
return printer.Ct(node.GetAssignments());
}
if (node is UpsertStatement && ((UpsertStatement)(node)).t() != null) {
return printer.Ct(node.GetAssignments());
}
if (node is SimpleSelect && ((SimpleSelect)(node)).c() != null) {
return printer.Ct(((SimpleSelect)(node)).c().GetAssignments());
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.TempTableColumnsKey, name)) {
if (node is UpdateQuery && ((UpdateQuery)(node)).t() != null) {
return printer.Ct(((UpdateQuery)(node)).t().GetAssignments());
}
if (node is SimpleSelect && ((SimpleSelect)(node)).c() != null) {
return printer.Ct(((SimpleSelect)(node)).c().GetAssignments());
}
if (node is UpdateStatement && ((UpdateStatement)(node)).GetSourceSelect() != null) {
return printer.Ct(((UpdateStatement)(node)).GetSourceSelect().GetAssignments());
}
if (node is UpsertStatement && ((UpsertStatement)(node)).t() != null) {
return printer.Ct(((UpsertStatement)(node)).t().GetAssignments());
}
}
 else if (StringUtil2.uQ(QueryPropertyProvider.NullUpdatesKey, name)) {
return new SqlTextWriter().D(node);
}
 else if (StringUtil2.uQ(QueryPropertyProvider.IsSchemaOnlyKey, name)) {
// Reports "True" only when the execution mode passed in is 2.
return mode == 2 ? "True" : "False";
}
}
return "";
}
}
}
