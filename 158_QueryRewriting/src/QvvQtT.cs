/*
 * Runs stored procedure calls. It resolves the procedure name, lazily loads the procedure's
 * parameter metadata, and matches the query's arguments to its input parameters. It then either
 * runs a built-in local procedure from a ".rsb" entry or sends a prepared statement to the data
 * source. When connection flags ask for it, PrepareForExecution first rewrites EXEC forms into a
 * call statement (Qzf) and renames the matched arguments to "@name". The four getters share lists
 * that LoadProcedureParameters fills. The procedure name and local state are cached after first
 * use. CustomProcedureQuery changes name resolution and parameter loading when the query carries
 * Wn().
 */
using System;
using System.Collections.Generic;

using QueryRewriting;
using QueryRewriting.jft;
using QueryRewriting.bnp;
using QueryRewriting.aza;

namespace QueryRewriting {
internal class StoredProcedureQuery : QueryCommandBase {

protected internal ParameterList AllColumns;
/// <summary>
/// RequiredParameters holds the metadata columns with direction 1, 2 or 4, the same set
/// IsInputParameter accepts.
/// </summary>
protected internal ParameterList RequiredParameters;
protected internal ParameterList ProcedureParameters;
/// <summary>
/// In the argument-matching branches, ProcedureParameters and ParameterValues are added in step, so
/// index i of one belongs to index i of the other. FindParameterByName relies on this.
/// </summary>
protected internal ValueList<RowMatch> ParameterValues;
private MappingSpec procedureName = null;
private bool bound = false;
/// <summary>
/// -1 means not yet computed, 0 means a local procedure, and 1 means the call goes to the data
/// source.
/// </summary>
private int localProcedureState = -1;
protected internal bool HasWildcard;
private bool skipColumnLoad = false;

public StoredProcedureQuery() {
this.bound = false;
}

public ParameterList GetAllColumns() {
// Any getter whose field is null triggers LoadProcedureParameters, which may fill all four lists
// at once.
if (this.AllColumns == null) {
LoadProcedureParameters();
}
return this.AllColumns;
}

public ParameterList GetRequiredParameters() {
if (this.RequiredParameters == null) {
LoadProcedureParameters();
}
return this.RequiredParameters;
}

public ParameterList GetProcedureParameters() {
if (this.ProcedureParameters == null) {
LoadProcedureParameters();
}
return this.ProcedureParameters;
}

public ValueList<RowMatch> GetParameterValues() {
if (this.ParameterValues == null) {
LoadProcedureParameters();
}
return this.ParameterValues;
}

public bool IsWildcardSelected()
{
return this.HasWildcard;
}

public override DataReaderWrapper CreateStatement() {
BindParameterValues();

DataReaderWrapper result;
// Local procedures bypass the data source entirely.
if (0 == GetLocalProcedureState()) {
result = ExecuteLocalProcedure();
} else {
IDataSource source = GetStatementFactory();

// An existing statement is reused only when a cursor also exists.
if (CurrentStatement == null || base.Cursor == null) {
IOptions options = new IOptions(this.CurrentQuery, GetTimeout(), null, null);
CurrentStatement = CreatePreparedStatement(source, options);
if (CurrentStatement is BoundRequest) {
((BoundRequest)CurrentStatement).A(this);
}
}

LookupTable<String, Object> properties = CurrentStatement.pw().j();
// The properties table is created if missing so that the SpName and DataMetadata entries below
// have somewhere to go.
if (properties == null) properties = new LookupTable<String, Object>();

CurrentStatement.pw().L(properties);

// add procedure name and metadata
CurrentStatement.pw().j().j("SpName", GetProcedureName());
CurrentStatement.pw().j().j("DataMetadata", GetStatementBuilder());

// Call the procedure using the driver.
result = source.VQ(CurrentStatement, this.Parameters, GetRowLimit());

// A null result from the source is treated as an unknown procedure.
if (result == null) {
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"The \"{0}\" Stored Procedure is not found.",
new object[]{this.CurrentQuery.F()});
}
}

// This runs after both local and remote execution. A failed cache reset is only logged at level 3,
// so the result is still returned.
if (this.IsSchemaResetProcedure()) {
try {
ResetSchemaCache();
} catch (Exception ex) {
this.ActiveConnection.VJ(3, LogCategory.MetaCache, "Resetting cache in CREATE SCHEMA procedure is failed. Error: " + StringUtil.hR(ex), new object[0]);
}
}

return result;
}

public override void CheckCapabilities() {
base.CheckCapabilities();
if (PassthroughEnabled) CheckReadOnlyRestriction(TraceOptions.MaskByLookupFlag, "EXECUTE");
}

public override void PrepareForExecution() {
if (IsQueryPassthrough()) {
return;
}

Qzf callStatement = null;
// Named EXEC forms (StoredProcedure) and EXEC statements (Execute) are each converted only when
// their own flag is set. The rebuilt query keeps the original text F() and becomes a Call
// operation.
if (this.ActiveConnection.GetBoolProperty(ConnectionFlag.ConvertNamedExecToCall, false) && OperationType.StoredProcedure == this.CurrentQuery.Y()) {
callStatement = BuildNamedExec(ActiveConnection.GetActiveStore(), GetProcedureName(), GetAllColumns(), Parameters);
} else if (this.ActiveConnection.GetBoolProperty(ConnectionFlag.ConvertExecToCall, false) && OperationType.Execute == this.CurrentQuery.Y()) {
callStatement = BuildExecCall(ActiveConnection.GetActiveStore(), GetProcedureName(), GetAllColumns(), this.CurrentQuery.Wn());
}

if (callStatement != null) {
CurrentQuery = new QueryDefinition(CurrentQuery.F(), callStatement, OperationType.Call);
if (CurrentStatement != null) {
CurrentStatement.pw().j(CurrentQuery);
}
}
EnsureBound();

DbObject statement = this.CurrentQuery.j();
if (statement is Qzf) {
ParameterList columns = GetProcedureParameters();
ValueList<RowMatch> values = GetParameterValues();

ColumnCollection<RowMatch> arguments = this.CurrentQuery.j().GetExpressions();
// Each argument found in ParameterValues is renamed to its matching parameter name with an "@"
// prefix, so "id" becomes "@id" and "@id" stays as is. Arguments not found are left alone.
for (int a = 0; a < arguments.j(); a++) {
RowMatch argument = arguments.N(a);
int index = values.IndexOf(argument);
if (index <= -1) continue;
string pName = columns.i(index);
if (pName.StartsWith("@")) {
arguments.N(a, argument.G(pName));
} else {
arguments.N(a, argument.G("@" + pName));
}
}
}
}

public override int GetRetryLimit() {
// Local procedures get no retries.
if (0 == GetLocalProcedureState()) return 0;
return base.GetRetryLimit();
}

protected internal void EnsureBound()
{
if (bound) return;
try {
if (IsQueryPassthrough()) return;

} finally {
// The finally block sets bound on the first call whichever path returns, so later calls return at
// once.
bound = true;
}
}

protected internal virtual MappingSpec GetProcedureName() {

MappingSpec name;

// A null result is not cached, so it is recomputed on the next call.
if (procedureName != null) return procedureName;
if (this.CurrentQuery.Wd() != null) {
name = this.CurrentQuery.j().GetIdentifier();
} else {
string text = this.CurrentQuery.F();
try {
// With ParseFullProcedureName the whole text is parsed into parts. Otherwise the name is rebuilt
// from the three parsed parts. Any parse failure falls back to MappingSpec.P on the raw text.
if (this.ActiveConnection.GetBoolPropertyDefault(ConnectionFlag.ParseFullProcedureName)) {
ValueList<string> parts = QueryParser.s(new CommandTextSource(text));
name = QueryParser.E(parts);
} else {
MappingSpec parsed = QueryParser.F(new CommandTextSource(text));
name = MappingSpec.j(parsed.j(), parsed.L(), parsed.M()).v();
}
} catch (Exception) {
name = MappingSpec.P(text).v();
}
}

return (procedureName = name);
}

protected internal virtual void BindParameterValues() {
if (IsQueryPassthrough()) {
return;
}

DbObject statement = this.CurrentQuery.j();

if (Parameters != null) {
for (int a = 0; a < Parameters.j(); a++) {
DbParameter2 parameter = Parameters.N(a);
// A null slot in the parameter list is rejected with its index.
if (parameter == null) {
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"Unable to bind the parameter: {0}.", a);
}

String name = parameter.N();
ParameterInfo2 info = null;
// Names starting with "?" are looked up among procedure parameters with offset 1. Other names are
// matched through ParameterValues. On a match, the metadata's j() value is set onto the parameter
// through h().
if (name != null && name.StartsWith("?")) {
int offset = 1;
info = FindProcedureParameter(name, offset);
} else if (statement != null) {
info = FindParameterByName(name, 0);
}
if (info != null) parameter.h(info.j());
}

// evaluate
if (CurrentQuery.j() != null) {
BindParameterValues(CurrentQuery, Parameters, ActiveConnection.UQ());
}
}
}

protected internal ParameterInfo2 FindColumn(String name, int offset) {
ParameterList columns = GetAllColumns();

// Returns the first column in metadata order that matches, or null when none does.
for (int a = 0; a < columns.j(); a++) {
ParameterInfo2 column = columns.o(a);
if (StringUtil.t(column.j(), 0, name, offset)) {
return column;
}
}

return null;
}


protected internal ParameterInfo2 FindParameterByName(String name, int offset) {
ValueList<RowMatch> values = GetParameterValues();

for (int a = 0; a < values.lK(); a++) {
RowMatch value = values.RX(a);
if (StringUtil.t(value.q(), 1, name, offset)) {
ParameterList parameters = GetProcedureParameters();
// Returns the procedure parameter at the same index as the matched value. A match beyond the
// parameter list is ignored, and the search goes on.
if (a < parameters.j()) {
return parameters.o(a);
}
}
}

return null;
}

protected internal ParameterInfo2 FindProcedureParameter(String name, int offset) {
ParameterList parameters = GetProcedureParameters();

for (int a = 0; a < parameters.j(); a++) {
ParameterInfo2 parameter = parameters.o(a);
if (StringUtil.t(parameter.j(), 0, name, offset)) {
return parameter;
}
}

return null;
}

private bool IsSchemaResetProcedure() {
string[] names = (string[])Context.ReadRawProperty(ConnectionFlag.SchemaResetProcedures);
if (names != null) {
MappingSpec name = GetProcedureName();
if (name != null && name.M() != null) {
for (int i = 0; i < names.Length; i++) {
// Configured names lose a ".rsb" ending before comparison, so "resetschema.rsb" is compared as
// "resetschema" against the name's M().
if (StringUtil.nk(name.M(), StripScriptExtension(names[i]))) {
return true;
}
}
}
}

return false;
}

private int GetLocalProcedureState() {
// Computed once. It becomes 0 when M() equals any entry of LocalProcedures, otherwise 1.
if (-1 == localProcedureState) {
localProcedureState = 1;
MappingSpec name = GetProcedureName();
if (name != null) {
string[] names = LocalProcedures;
for (int i = 0; i < names.Length; i++) {
if (StringUtil.nk(names[i], name.M())) {
localProcedureState = 0;
}
}
}
}
return localProcedureState;
}

private DataReaderWrapper ExecuteLocalProcedure() {
MappingSpec name = GetProcedureName();
QueryFactory factory = new QueryFactory(ActiveConnection, null);
// Looks up the "<name>.rsb" entry. A missing entry means the procedure does not exist.
ConfigEntry entry = factory.u(name.M()+".rsb", QueryFactory.bzk);
if (entry == null) {
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"The procedure '{0}' does not exist.", name.M());
}

ColumnEncodings inputs = new ColumnEncodings();
if (this.Parameters != null) {
int count = this.Parameters.j();
for (int i = 0; i < count; i++) {
DbParameter2 parameter = Parameters.N(i);
// Inputs are keyed by lowercased parameter names.
inputs.u(parameter.N().ToLower(), parameter.u());
}
}

ResponseCollection responses = new ResponseCollection();
IFileSystemView view = factory.r(QueryArgs.Y(name.M(), inputs), responses);
factory.C(view, entry);

// The procedure's output is not returned. The caller gets an empty result set with no columns.
DataReaderWrapper result = new ResultSetBuilder(ActiveConnection, null).WithColumnList(new ColumnDescriptor[] {}, new ItemList<StringList2>()).GetCurrent();
return result;
}

protected internal virtual void LoadProcedureParameters() {
this.EnsureBound();
if (this.AllColumns == null) {
// In passthrough mode the procedure parameters are built from cursor rows, numbered from 1, and
// the other three lists stay empty.
if (IsQueryPassthrough()) {
ProcedureParameters = new ParameterList();
int num = 1;
if (GetCursor() != null) {
foreach (ResultRow row in GetCursor().N()) {
ParameterInfo2 info = new ParameterInfo2(num++, row.r, "", "", "", row.r, row.T, row.V, row.K, row.d, row.O, row.v, false, (string)null, (string)null, (System.Collections.Generic.IList<string>)null);
ProcedureParameters.F(info);
}
}
AllColumns = new ParameterList();
RequiredParameters = new ParameterList();
ParameterValues = new ValueList<RowMatch>();
return;
}
try {
MappingSpec procedure = GetProcedureName();
string name = procedure.j();
string schemaName = procedure.L();
string catalog = procedure.M();
if (!skipColumnLoad) {
// Metadata comes from KR(name, schema, catalog) and is narrowed to one overload by
// ConsolidateColumns. The surrounding catch also wraps that method's mismatch error as
// InvalidQuery.
AllColumns = new ParameterList(this.GetStatementBuilder().KR(name, schemaName, catalog));
AllColumns = ConsolidateColumns(AllColumns);
RequiredParameters = new ParameterList();
if (AllColumns != null) {
foreach (ParameterInfo2 column in AllColumns.k()) {
// A "*" column with direction 1 is removed from AllColumns and only sets HasWildcard.
if ("*".Equals(column.j()) && column.u() == 1) {
this.HasWildcard = true;
AllColumns.u(column);
} else if (column.u() == 1 || column.u() == 4 || column.u() == 2)
{
RequiredParameters.F(column);
}
}
}
}
} catch (Exception ex) {
throw ExceptionFactory.G(ex, ErrorCode.InvalidQuery);
}

// Execute operations skip argument matching and use all required parameters with an empty value
// list (see the else branch).
if (CurrentQuery != null && CurrentQuery.j() != null && CurrentQuery.Y() != OperationType.Execute) {
int max = RequiredParameters.j();
ColumnCollection<RowMatch> arguments = this.CurrentQuery.j().GetExpressions();
ProcedureParameters = new ParameterList();
this.ParameterValues = new ValueList<RowMatch>(max);

bool positional = false;
// Arguments are treated as positional when there are none or when any argument reports o().
if (arguments.get_Count() == 0) {
positional = true;
} else {
for (int i = 0; i < arguments.get_Count(); i++) {
RowMatch argument = arguments.N(i);
if (argument.o()) {
positional = true;
break;
}
}
}

if (positional) {
// Required parameters are paired with arguments by index, and arguments whose C() is false are
// skipped. A missing argument fails only when Xw() is true and the parameter has no "default". For
// example, with 3 required parameters and 2 arguments, only index 2 is checked.
for (int i = 0; i < max; i++) {
if (i < arguments.j()) {
RowMatch argument = arguments.N(i);
if (argument != null && argument.C()) {
ParameterInfo2 info = ((IndexedProcedureArguments<ParameterInfo2>)RequiredParameters).o(i);
this.ProcedureParameters.F(info);
this.ParameterValues.Add(argument);
}
} else {
ParameterInfo2 info = ((IndexedProcedureArguments<ParameterInfo2>)RequiredParameters).o(i);
if (info.Xw() && info.be("default") == null) {
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"The number of parameters specified does not match the number of required parameters to execute this procedure.");
}
}
}
} else {
for (int i = 0; i < arguments.get_Count(); i++)
{
RowMatch argument = arguments.N(i);
if (argument != null && argument.C()) {
// Named arguments are resolved by q() with offset 1. An unknown name throws, and only directions
// 1, 2 and 4 are kept.
ParameterInfo2 info = FindColumn(argument.q(), 1);
if (info == null) {
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"Unable to bind the parameter: {0}.", argument.q());
}

switch (info.u()) {
case 1:
case 2:
case 4:
ProcedureParameters.F(info);
this.ParameterValues.Add(argument);
break;
default:
break;
}
}
}
}
} else {
ProcedureParameters = RequiredParameters;
this.ParameterValues = new ValueList<RowMatch>();
}
}
}

private bool IsQueryPassthrough()
{
// Passthrough needs both the connection capability and the QueryPassthrough setting.
return ActiveConnection.GetBoolProperty(ConnectionFlag.SupportsQueryPassthrough, false) && ActiveConnection.GetBoolSetting("QueryPassthrough", false);
}

private ParameterList ConsolidateColumns(ParameterList parameters)
{
// Group the columns by procedure name and keep the group that matches the given arguments.
ValueList<ParameterInfo2> columns = parameters.q();
ValueList<ValueList<ParameterInfo2>> groups = new ValueList<ValueList<ParameterInfo2>>();
ValueList<ParameterInfo2> group = null;
String name = null;
// Consecutive columns with equal P() form one group. Directions 0, 3 and 5 are left out of the
// groups but can still start a new group. For example, rows with P() values A,A,B,B,B give groups
// of 2 and 3.
for (int a = 0; a < columns.lK(); a++) {
ParameterInfo2 column = columns.RX(a);
bool skip = (column.u() == 0 || column.u() == 5 || column.u() == 3);
if (a > 0 && StringUtil.nk(name, column.P())) {
if (!skip) group.Add(column);
} else {
name = column.P();
group = new ValueList<ParameterInfo2>(columns.lK());
if (!skip) group.Add(column);
groups.Add(group);
}
}

// With a single group, the original list is returned unfiltered.
if (groups.lK() <= 1) return parameters;

ColumnCollection<RowMatch> arguments = CurrentQuery.j().GetExpressions();
for (int a = 0; a < groups.lK(); a++) {
ValueList<ParameterInfo2> candidate = groups.RX(a);
// The first group whose size equals the argument count wins. With 3 arguments, group B from the
// example above is chosen. No matching size throws.
if (arguments.j() == candidate.lK()) {
return new ParameterList(candidate.A());
}
}
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"The number of parameters specified does not match the number of required parameters to execute this procedure.");
}

private static string StripScriptExtension(String name)
{
if (StringUtil.ac(name, ".rsb", true)) {
return name.Substring(0, name.Length - 4);
}
return name;
}

public static Qzf BuildNamedExec(SqlDialect dialect, MappingSpec procedure, ParameterList columns, CommandParameters parameters) {
// get provided list
LookupTable<String, RowMatch> values = new LookupTable<String, RowMatch>();
using (ListEnumerator<DbParameter2> enumerator = parameters.N()) {
while (enumerator.MoveNext()) {
DbParameter2 parameter = enumerator.get_Current();
if (parameter == null) continue;
String name = parameter.N();
// Every non-null supplied parameter must exist in the metadata. Values are keyed by lowercased
// name for BuildCall.
if (!columns.q(name)) {
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"The parameter '{0}' does not exist.", name);
}
values.j(name.ToLower(), new RowMatch(name));
}
}

return BuildCall(dialect, procedure, columns, values);
}

public static Qzf BuildExecCall(SqlDialect dialect, MappingSpec procedure, ParameterList columns, ExecuteStatement statement) {
ColumnCollection<NamedReference> order = statement.GetDefinitionColumns();

// look for named parameters.
bool noParams = false;
// The call is built positionally when there are no definition columns or when the first one has an
// empty name.
if (order.j() == 0) {
noParams = true;
} else {
NamedExpression first = (NamedExpression)order.N(0);
noParams = StringUtil.uu(first.GetName());
}

if (noParams) {
return BuildPositionalCall(dialect, procedure, columns, order);
}

// make hash table from name to value
LookupTable<String, RowMatch> values = new LookupTable<String, RowMatch>();

using (ListEnumerator<NamedReference> enumerator = order.N()) {
while (enumerator.MoveNext()) {
NamedReference reference = enumerator.get_Current();
// Once the first reference is named, every reference must be named. Names are lowercased and lose
// a leading "@", so "@Id" becomes "id".
if (StringUtil.uu(reference.GetName())) {
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"Error converting EXEC query to CALL syntax: {0}", "Cannot mix named and positional EXEC parameters");
}
String name = reference.GetName().ToLower();
if (name.StartsWith("@")) {
name = StringSlice.h(name, 1);
}
RowMatch val = (RowMatch)reference.GetReferencedNode();
values.j(name, val);
}
}

return BuildCall(dialect, procedure, columns, values);
}

private static Qzf BuildCall(SqlDialect dialect, MappingSpec procedure, ParameterList columns, LookupTable<String, RowMatch> values)
{
Qzf call = new Qzf(dialect);
call.SetIdentifier(procedure);
call.SetObjectName(procedure.M());
ColumnCollection<RowMatch> order = new ColumnCollection<RowMatch>();
// Walks the input parameters in metadata order and takes each supplied value by lowercased name. A
// parameter with no supplied value gets a RowMatch built from LiteralValue.k().
for (int a = 0; a < columns.j(); a++) {
if (!IsInputParameter(columns.j(a))) continue;
String pn = columns.i(a);
String lc = pn.ToLower();
if (values.ContainsKey(lc)) {
order.Add(values.t(lc));
continue;
}
order.Add(new RowMatch(LiteralValue.k()));
}
call.SetExpressions(order);
return call;
}

private static Qzf BuildPositionalCall(SqlDialect dialect, MappingSpec procedure, ParameterList columns, ColumnCollection<NamedReference> references)
{
Qzf call = new Qzf(dialect);
call.SetIdentifier(procedure);
call.SetObjectName(procedure.M());

// count input parameters
int remaining = 0;
// Only input parameters count toward the number of call slots.
for (int a = 0; a < columns.j(); a++) {
if (!IsInputParameter(columns.j(a))) continue;
remaining++;
}

ColumnCollection<RowMatch> values = new ColumnCollection<RowMatch>();
// copy provided order
using (ListEnumerator<NamedReference> enumerator = references.N()) {
while (enumerator.MoveNext()) {
NamedReference reference = enumerator.get_Current();
// References beyond the input count are skipped before the name check. With 3 inputs and 5
// references, the first 3 are used.
if (remaining == 0) continue;
remaining--;

if (!StringUtil.uu(reference.GetName())) {
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"Error converting EXEC query to CALL syntax: {0}", "Cannot mix named and positional EXEC parameters");
}

RowMatch value = (RowMatch)reference.GetReferencedNode();
values.Add(value);
}
}

// Too few references are padded. With 3 inputs and 1 reference, 2 LiteralValue.k() slots are
// added.
for (; remaining > 0; remaining--) {
values.Add(new RowMatch(LiteralValue.k()));
}

call.SetExpressions(values);

return call;
}

private static bool IsInputParameter(ParameterInfo2 column)
{
return (column.u() == 1 || column.u() == 4 || column.u() == 2);
}

/// <summary>
/// Compared against the procedure name's M() to mark a procedure as local.
/// </summary>
private static String[] LocalProcedures = new String[] {
"sys_installtriallicense",
"sys_activatelicense",
};
}

/// <summary>
/// When the query carries Wn(), that object's identifier supplies the procedure name. Parameter
/// binding skips the name-matching loop and the passthrough check.
/// </summary>
internal sealed class CustomProcedureQuery : StoredProcedureQuery {

protected internal override MappingSpec GetProcedureName() {
if (this.CurrentQuery.Wn() == null) {
return base.GetProcedureName();
}
return this.CurrentQuery.Wn().GetIdentifier();
}

protected internal override void BindParameterValues() {
BindParameterValues(CurrentQuery, Parameters, ActiveConnection.UQ());
}

protected internal override void LoadProcedureParameters() {
if (CurrentQuery.Wn() == null) {
// Clearing AllColumns forces the base class to reload the metadata.
this.AllColumns = null;
base.LoadProcedureParameters();
return;
}
else
{
this.EnsureBound();
if (AllColumns == null) {
MappingSpec name = GetProcedureName();
try {
string objectName = name.j();
string schema = name.L();
string catalog = name.M();
// Unlike the base class, this path does not call ConsolidateColumns, so overloads are not
// narrowed.
AllColumns = new ParameterList(this.GetStatementBuilder().KR(objectName, schema, catalog));
RequiredParameters = new ParameterList();
foreach (ParameterInfo2 column in AllColumns.k()) {
if ("*".Equals(column.j()) && column.u() == 1) {
this.HasWildcard = true;
AllColumns.u(column);
} else if (column.u() == 1 || column.u() == 4 || column.u() == 2)
{
RequiredParameters.F(column);
}
}
} catch (Exception ex) {
throw ExceptionFactory.G(ex, ErrorCode.InvalidQuery);
}

if (CurrentQuery != null && CurrentQuery.j() != null && CurrentQuery.Y() == OperationType.Execute) {
ProcedureParameters = new ParameterList();
this.ParameterValues = new ValueList<RowMatch>();
ColumnCollection<NamedReference> bind = CurrentQuery.j().GetDefinitionColumns();
for (int i = 0; i < bind.j(); i++) {
NamedReference reference = bind.N(i);
RowMatch prm = (RowMatch)reference.GetReferencedNode();
// Values whose C() is false or whose o() is true are skipped.
if (!prm.C()) continue;
if (prm.o()) continue;

ParameterInfo2 col = FindColumn(reference.GetName(), 0);
// Lookup order is the exact name first, then the text before "#" (so "p#2" becomes "p"). Otherwise
// a second try is made with offset 1 or with "@" prepended, chosen by StringUtil.nV(name, "@").
if (col == null) {
int hashIndex = reference.GetName() == null ? -1 : reference.GetName().IndexOf("#");
if (hashIndex > -1) {
col = FindColumn(reference.GetName().Substring(0, hashIndex), 0);
} else {
if (StringUtil.nV(reference.GetName(), "@")) {
col = FindColumn(reference.GetName(), 1);
} else {
col = FindColumn("@" + reference.GetName(), 0);
}
}
}
if (col == null) {
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"The parameter '{0}' does not exist.", reference.GetName());
}
this.ProcedureParameters.F(col);
this.ParameterValues.Add(prm);
}
}
}
}
}

}
}
