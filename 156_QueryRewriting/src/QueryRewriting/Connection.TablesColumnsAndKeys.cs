/*
 * Resolves the column lists that query nodes produce, and reads table, column and key metadata
 * through a query session. AddColumnsRecursive and ProcessTableColumns walk a query tree
 * depth-first and fill a shared dictionary keyed by lower-cased source names. CollectColumns then
 * projects a node's select list against that dictionary, so the dictionary must be filled before
 * projection runs. ReadTables and ReadColumns turn the catalog, schema and table names into
 * restriction values, pass some of them to the session and apply the rest afterwards with
 * RemoveMatchingRules. ReadPrimaryKeys takes descriptors from GetTriggers when it returns any, and
 * otherwise builds them from columns loaded through GetColumnInfo.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
namespace QueryRewriting
{
internal partial class Connection : ConnectionBase, IConnectionHost, IOptionSetter
{
/// <summary>
/// Merges every column list in the dictionary into one list, in cursor order; this is the fallback
/// for an unqualified wildcard. A later column that ContainsColumn matches by J() and display name
/// throws DuplicateColumn rather than being skipped, so two sources that share a column name make a
/// bare * fail.
/// </summary>
private ColumnList2 BuildColumnMap(PropertyDictionary<string, ColumnList2> e)
{
ColumnList2 j = new ColumnList2();
Cursor o = e.G();
while (o.xi())
{
string s = o.xC().ToString();
ColumnList2 u = e.Y(s);
int y = 0;
while (y < u.Count())
{
ColumnInfo2 z = u.ColumnAt(y);
if (j.ContainsColumn(z.J(), z.GetDisplayName()))
{
ErrorCode ah = ErrorCode.DuplicateColumn;
string ak = "The column name [{0}] already exists.";
object[] ag = new object[1];
ag[0] = z.J();
throw SqlExceptionFactory.CreateExceptionForInstance(ah, ak, ag);
}
else
{
j.AddItem(z);
}
y++;
}
}
return j;
}
/// <summary>
/// Builds the output columns of node e's select list against the already-filled dictionary j,
/// putting source name o on each one. A wildcard expands to a whole list, a column reference copies
/// one matched column under the expression's t() name, and any other expression gets a new column
/// typed by an executor.
/// </summary>
private ColumnList2 CollectColumns(QueryNode e, PropertyDictionary<string, ColumnList2> j, string o)
{
ColumnList2 s = new ColumnList2();
ExpressionList<Expression2> u = e.Th();
using (ListEnumerator<Expression2> bm = u.c())
{
while (bm.MoveNext())
{
Expression2 y = bm.Current;
if (y is WildcardExpression)
{
SelectQuery z = y.TB();
ColumnList2 ae = null;
if (z == null)
{
// An unqualified wildcard uses the node's Tv() table when its lower-cased display name is a key in
// j; otherwise it merges every source through BuildColumnMap, which can throw on duplicates.
string af = e.Tv() == null ? null : e.Tv().GetDisplayName().ToLower();
if (af == null || !j.ContainsKey(af))
{
ae = BuildColumnMap(j);
}
else
{
ae = j.Y(af);
}
}
else
{
// A qualifier that is not a key leaves ae null, so the wildcard adds no columns and raises no
// error.
if (j.ContainsKey(z.GetDisplayName().ToLower()))
{
ae = j.Y(z.GetDisplayName().ToLower());
}
}
if (ae != null)
{
for (int ag = 0; ag < ae.Count(); ag++)
{
ColumnInfo2 ah = ae.ColumnAt(ag);
// Each copy keeps the column's own values but puts o in the slot that Y() later reads back, with
// nulls in the slots around it.
s.AddItem(ColumnInfo2.A(ah, ah.S(), null, null, o, null, ah.J(), ah.GetDisplayName(), ah.m(), ah.X(), ah.l(), ah.H(), ah.U(), ah.R(), ah.G(), ah.O(), ah.Z(), ah.Si(), ah.SS(), ah.Sc(), ah.Sk(), ah.SY()));
}
}
}
else
{
if (y is ColumnReference)
{
SelectQuery z = y.TB();
ColumnInfo2 ak = null;
string al = y.F();
if (z == null)
{
// An unqualified reference is searched for only in the Tv() table. When nothing matches, ak stays
// null and the expression is dropped from the result without an error.
string am = e.Tv() == null ? null : e.Tv().GetDisplayName().ToLower();
if (am != null && j.ContainsKey(am))
{
ColumnList2 ao = j.Y(am);
if (ao.ContainsName(al))
{
ak = ao.ColumnByName(al);
}
}
}
else
{
// The qualifier is resolved through iB, and the column is looked up by the name from
// e.R(qualifier, al).F() rather than by al.
SelectQuery ap = e.iB(z.GetDisplayName());
if (ap != null)
{
string aq = ap.GetDisplayName().ToLower();
if (j.ContainsKey(aq))
{
ColumnList2 ao = j.Y(aq);
if (ao.ContainsName(e.R(z.GetName(), al).F()))
{
ak = ao.ColumnByName(e.R(z.GetName(), al).F());
}
}
}
}
if (ak != null)
{
// y.t() fills both name slots, so the expression's alias replaces the source column's name.
s.AddItem(ColumnInfo2.A(ak, ak.S(), null, null, o, null, y.t(), y.t(), ak.m(), ak.X(), ak.l(), ak.H(), ak.U(), ak.R(), ak.G(), ak.O(), ak.Z(), ak.Si(), ak.SS(), ak.Sc(), ak.Sk(), ak.SY()));
}
}
else
{
// For computed expressions, the columns that y references are mapped over j by ColumnMapRewriter.
// The executor's result-set descriptor then supplies the type and size values of a new column at
// position 0.
IQueryExecutor @as = GetDefaultSchema2().sx(y);
ColumnList2 au = new ColumnMapRewriter(j).Map(y);
QueryContext ax = new QueryContext(this, e, au.ToArray());
TypeDescriptor ay = @as.GetResultSet(ax);
ColumnInfo2 ah = new ColumnInfo2(0, null, null, o, null, y.t(), y.t(), global::TypeMapper.I(ay.f), 0, ay.S, ay.I, ay.e, false, false, false, false, false, false, false, null, null, null);
s.AddItem(ah);
}
}
}
}
return s;
}
/// <summary>
/// Fills j for every source reachable from e. The order is join sides first, then derived sources
/// in V(), then table sources, nested selects from k(), Tv() and a parameter source. o carries the
/// enclosing source name down the walk, and s reaches FilterColumns unchanged.
/// </summary>
private void AddColumnsRecursive(QueryNode e, PropertyDictionary<string, ColumnList2> j, string o, PseudoColumnMap s)
{
if (e is JoinNode)
{
JoinNode u = (JoinNode) e;
AddColumnsRecursive(u.t(), j, o, s);
AddColumnsRecursive(u.E(), j, o, s);
}
if (e.V() != null)
{
using (ListEnumerator<NamedSource> sources = e.V().c())
{
while (sources.MoveNext())
{
NamedSource y = sources.Current;
if (y.GetSource() != null)
{
// The inner source is resolved first because CollectColumns reads the inner sources' lists from j.
AddColumnsRecursive(y.GetSource(), j, y.GetName(), s);
ColumnList2 z = CollectColumns(y.GetSource(), j, y.GetName());
ResultList<string> ae = y.GetColumns();
if (ae != null)
{
for (int af = 0; af < z.Count(); af++)
{
ColumnInfo2 ag = z.ColumnAt(af);
// An alias list renames columns by position. With three columns and aliases (a, b), the result is
// a, b and the third column's own name. Surplus aliases are ignored, because the loop runs over z.
if (af < ae.ra())
{
string ah = ae.LB(af);
ColumnInfo2 ak = ColumnInfo2.A(ag, ag.S(), ag.c(), ag.k(), ag.Y(), ag.GetTypeName(), ah, ah, ag.m(), ag.X(), ag.l(), ag.H(), ag.U(), ag.R(), ag.G(), ag.O(), ag.Z(), ag.Si(), ag.SS(), ag.Sc(), ag.Sk(), ag.SY());
z.SetItemAt(af, ak);
}
else
{
break;
}
}
}
// Keys are lower-cased, so every lookup into j lower-cases the name as well.
j.W(y.GetName().ToLower(), z);
}
}
}
}
bool al = false;
ExpressionList<TableSource> am = null;
ExpressionList<SelectQuery> ao = null;
if (e is ColumnSetNode)
{
am = ((ColumnSetNode) e).Lr();
if (e is SelectNode)
{
ao = ((SelectNode) e).k();
}
}
// al turns on CopyRoutines in ProcessTableColumns when k() holds more than one select or any table
// source exists. A lone Tv() table leaves al false.
if ((ao != null && ao.l() > 1) || (am != null && am.l() > 0))
{
al = true;
}
if (am != null)
{
using (ListEnumerator<TableSource> tables = am.c())
{
while (tables.MoveNext())
{
TableSource ap = tables.Current;
if (ap.V() != null)
{
ProcessTableColumns(ap.V(), j, al, o, s);
}
}
}
}
if (ao != null)
{
using (ListEnumerator<SelectQuery> queries = ao.c())
{
while (queries.MoveNext())
{
SelectQuery aq = queries.Current;
ProcessTableColumns(aq, j, al, o, s);
}
}
}
if (e.Tv() != null)
{
ProcessTableColumns(e.Tv(), j, al, o, s);
}
// Parameter sources are always processed with the copy flag off.
if (e is ParameterSource && ((ParameterSource) e).U() != null)
{
ProcessTableColumns(((ParameterSource) e).U(), j, false, o, s);
}
}
/// <summary>
/// Resolves one table reference into j. A nested source is resolved and stored under the display
/// name. A parent reference delegates to the parent and skips the rest; otherwise the where-clause
/// reference is handled first and then a plain named table.
/// </summary>
private void ProcessTableColumns(SelectQuery e, PropertyDictionary<string, ColumnList2> j, bool o, string s, PseudoColumnMap u)
{
if (e.GetNestedSource() != null)
{
AddColumnsRecursive(e.GetNestedSource(), j, s, u);
j.W(e.GetDisplayName().ToLower(), CollectColumns(e.GetNestedSource(), j, e.GetDisplayName()));
}
if (e.GetParent() != null)
{
SelectQuery y = e.GetParent();
if (y != null)
{
ProcessTableColumns(y, j, o, s, u);
}
}
else
{
if (e.GetWhere() != null)
{
SelectQuery z = e.GetWhere().V();
if (z != null)
{
ProcessTableColumns(z, j, o, s, u);
}
}
if (e.GetSource() == null)
{
if (!StringUtil2.CZ(e.GetName()))
{
// A table with no catalog or schema whose name satisfies uQ against s is not loaded. Neither is a
// name already keyed in j, so each table loads at most once per dictionary.
bool ae = StringUtil2.CZ(e.GetCatalog()) && StringUtil2.CZ(e.GetSchema()) && StringUtil2.uQ(s, e.GetName());
string af = e.GetDisplayName().ToLower();
if (!(ae || j.ContainsKey(af)))
{
SchemaOptions ag = new SchemaOptions();
ag.UseCache = true;
ag.UseSchema = false;
ag.UseLocks = true;
ag.AllowEmpty = true;
// AllowNulls makes ReadColumns append the columns from GetApiCallColumns.
if (GetSettingBool("ShowAPICallColumn", false))
{
ag.AllowNulls = true;
}
ColumnList2 ah = new ColumnList2(this.GetColumnInfo(e.GetCatalog(), e.GetSchema(), e.GetName(), ag)).FilterColumns(e.GetName(), false, u);
if (o)
{
ah = CopyRoutines(ah);
}
j.W(af, ah);
}
}
}
}
}
/// <summary>
/// Only an IHandleProvider receives this connection; any other object is ignored.
/// </summary>
private void ApplyDeferred(object e)
{
IHandleProvider j;
if (e is IHandleProvider)
{
j = (IHandleProvider) e;
j.SetHandle(this);
}
}
/// <summary>
/// GetDefaultTables and GetViews both call ReadTables; they differ only in passing the include
/// paths or the exclude paths.
/// </summary>
public TableInfo[] GetDefaultTables(string e, string j, string o, CommandOptions s)
{
IPathProvider u = this.GetDataTypeMap();
TableInfo[] y = this.ReadTables(e, j, o, u.GetIncludePaths(), s);
return y;
}
/// <summary>
/// Restrictions whose K is 1 go to the session as plain names. Those with K of 0 are collected in
/// af and applied locally with RemoveMatchingRules, so the session may return more rows than are
/// finally kept.
/// </summary>
public TableInfo[] ReadTables(string e, string j, string o, string[] s, CommandOptions u)
{
IQuerySource y;
bool z;
if (u.Compress)
{
z = IsUserViewTable(e, j);
}
else
{
z = true;
}
y = AcquireSession(z);
TableList ae = new TableList();
ResultList<RestrictionValue> af = new ResultList<RestrictionValue>();
RestrictionValue ag = RestrictionValue.F(e, "CatalogName", u.Secure);
RestrictionValue ah = RestrictionValue.F(j, "SchemaName", u.Secure);
RestrictionValue ak = RestrictionValue.F(o, "TableName", u.Secure);
// PassThroughRestrictions hands the raw names to GetViews with no local filtering.
if (this.GetBoolOptionOr(OptionKey.PassThroughRestrictions, false))
{
// Each catalog is read separately. A failure is swallowed when it is a driver failure with Async
// set or when IsHandledError accepts it; otherwise it is rethrown.
if (u.Log && !StringUtil2.CZ(OptionFlags.BrowsableCatalogs))
{
CatalogInfo[] al = this.GetCatalogs(e, u.Async);
foreach (CatalogInfo am in al)
{
try
{
SessionInfo[] ao = GetTableSet(am.E(), j, z, u.Async);
foreach (SessionInfo ap in ao)
{
ae.AddItems(y.GetViews(ap.GetName(), ap.GetValue(), o, s));
}
}
catch (System.Exception eb)
{
System.Exception aq = eb;
bool @as = ExceptionConverter.IsDriverFailure(aq) && u.Async;
if (!@as && !IsHandledError(this, aq))
{
throw;
}
}
}
}
else
{
if (u.Debug && !StringUtil2.CZ(OptionFlags.BrowsableSchemas))
{
SessionInfo[] ao = GetTableSet(e, j, z, u.Async);
foreach (SessionInfo ap in ao)
{
try
{
ae.AddItems(y.GetViews(ap.GetName(), ap.GetValue(), o, s));
}
catch (System.Exception ef)
{
System.Exception aq = ef;
bool @as = ExceptionConverter.IsDriverFailure(aq) && u.Async;
if (!@as && !IsHandledError(this, aq))
{
throw;
}
}
}
}
else
{
ae.AddItems(y.GetViews(e, j, o, s));
}
}
}
else
{
// be collects paths that the server filters and bm collects paths filtered here. Index 0 from
// FindParameterIndex routes by the "Tables" flag and index 1 by "Views"; any other index drops the
// path. With only "Tables" listed, a path at index 0 goes to be and one at index 1 goes to bm.
string[] au = (string[]) this.GetOption(OptionKey.ServerSideFilters);
bool ax = IndexOfName(au, "Tables") > -1;
bool ay = IndexOfName(au, "Views") > -1;
ResultList<string> be = new ResultList<string>();
ResultList<string> bm = new ResultList<string>();
if (s == null)
{
IPathProvider bq = this.GetDataTypeMap();
if (ax)
{
StringUtil2.ga(be, bq.GetIncludePaths());
}
else
{
StringUtil2.ga(bm, bq.GetIncludePaths());
}
if (ay)
{
StringUtil2.ga(be, bq.GetExcludePaths());
}
else
{
StringUtil2.ga(bm, bq.GetExcludePaths());
}
}
else
{
for (int bx = 0; bx < s.Length; bx++)
{
string cf = s[bx];
int co = FindParameterIndex(cf);
if (co == 0)
{
if (ax)
{
be.Add(cf);
}
else
{
bm.Add(cf);
}
}
else
{
if (co == 1)
{
if (ay)
{
be.Add(cf);
}
else
{
bm.Add(cf);
}
}
}
}
}
// A null argument leaves that part unrestricted for the session.
string cp = ag.K == 1 ? ag.e : null;
string cq = ah.K == 1 ? ah.e : null;
string cy = ak.K == 1 ? ak.e : null;
if (be.ra() > 0)
{
ae.AddItems(y.GetViews(cp, cq, cy, be.J()));
if (ag.K == 0)
{
af.Add(ag);
}
if (ah.K == 0)
{
af.Add(ah);
}
if (ak.K == 0)
{
af.Add(ak);
}
if (af.ra() > 0)
{
ae.RemoveMatchingRules(af);
}
}
if (bm.ra() > 0)
{
af.Clear();
ServerProfile df = ProfileFactory.D(this);
// The table name is sent only under this caching condition, or when FilterTableNameOnServer or
// TableFilterProperty re-enables it below.
bool dg = (ConnectionStringBuilder.J() == false || GetSettingBool("ForceMetadataCache", false) == true) && (df.B || df.V);
if (dg == false)
{
cy = null;
}
bool dk = GetBoolOptionOr(OptionKey.FilterTableNameOnServer, false);
bool dl = SapCommandRegistry.ConfigurationOptions.N(OptionKey.TableFilterProperty) != null;
if (dk == true || dl == true)
{
cy = ak.K == 1 ? ak.e : null;
}
string[] dm = bm.J();
if (u.Log && !StringUtil2.CZ(OptionFlags.BrowsableCatalogs))
{
CatalogInfo[] al = this.GetCatalogs(e, u.Async);
foreach (CatalogInfo dn in al)
{
try
{
SessionInfo[] ao = GetTableSet(dn.E(), j, z, u.Async);
foreach (SessionInfo @do in ao)
{
ae.AddItems(y.GetViews(@do.GetName(), @do.GetValue(), cy, dm));
}
}
catch (System.Exception ep)
{
System.Exception aq = ep;
bool @as = ExceptionConverter.IsDriverFailure(aq) && u.Async;
if (!@as && !IsHandledError(this, aq))
{
throw;
}
}
}
}
else
{
if (u.Debug && !StringUtil2.CZ(OptionFlags.BrowsableSchemas))
{
SessionInfo[] ao = GetTableSet(e, j, z, u.Async);
foreach (SessionInfo @do in ao)
{
try
{
ae.AddItems(y.GetViews(@do.GetName(), @do.GetValue(), cy, dm));
}
catch (System.Exception et)
{
System.Exception aq = et;
bool @as = ExceptionConverter.IsDriverFailure(aq) && u.Async;
if (!@as && !IsHandledError(this, aq))
{
throw;
}
}
}
}
else
{
if (u.Trace)
{
SessionInfo[] ao = GetTableSet(e, j, z, u.Async);
foreach (SessionInfo @do in ao)
{
try
{
ae.AddItems(y.GetViews(@do.GetName(), @do.GetValue(), cy, dm));
}
catch (System.Exception ew)
{
System.Exception aq = ew;
bool @as = ExceptionConverter.IsDriverFailure(aq) && u.Async;
if (!@as && !IsHandledError(this, aq))
{
throw;
}
}
}
}
else
{
ae.AddItems(y.GetViews(cp, cq, cy, dm));
}
}
}
if (IsValidRestriction(ag))
{
af.Add(ag);
}
if (IsValidRestriction(ah))
{
af.Add(ah);
}
// When the name was not filtered on the server, the table restriction is applied locally.
if (dk == false || cy == null)
{
af.Add(ak);
}
if (af.ra() > 0)
{
ae.RemoveMatchingRules(af);
}
}
}
// Without Retry, a 1001 restriction on TableName is applied to the result.
if (u.Retry == false)
{
af.Clear();
af.Add(new RestrictionValue(1001, null, null, "TableName"));
ae.RemoveMatchingRules(af);
}
if (u.Strict)
{
ae.Sort();
}
TableInfo[] dp = ae.ToArray();
return dp;
}
public TableInfo[] GetViews(string e, string j, string o, CommandOptions s)
{
IPathProvider u = this.GetDataTypeMap();
TableInfo[] y = this.ReadTables(e, j, o, u.GetExcludePaths(), s);
return y;
}
/// <summary>
/// Passing null for the column name requests all columns.
/// </summary>
public ColumnInfo2[] GetColumnInfo(string e, string j, string o, SchemaOptions s)
{
ColumnInfo2[] u = this.ReadColumns(e, j, o, null, s);
return u;
}
/// <summary>
/// Picks a source: ConnectionAdapter when TypeMapper.F matches, a table cache entry when
/// NameNormalizer.Y accepts the name, and otherwise a session. Restrictions then follow the same
/// split between session and local filtering as in ReadTables.
/// </summary>
public ColumnInfo2[] ReadColumns(string e, string j, string o, string s, SchemaOptions u)
{
IQuerySource y;
bool z;
if (TypeMapper.F(e, j, o))
{
y = new ConnectionAdapter(this);
}
else
{
if (StringUtil2.CZ(o) == false && NameNormalizer.Y(o))
{
y = GetTableCache().J(o);
}
else
{
if (u.AllowEmpty)
{
z = IsUserViewTable(e, j);
}
else
{
z = true;
}
y = AcquireSession(z);
}
}
ColumnList2 ae = new ColumnList2();
RestrictionValue af = RestrictionValue.F(e, "CatalogName", u.AllowDuplicates);
RestrictionValue ag = RestrictionValue.F(j, "SchemaName", u.AllowDuplicates);
RestrictionValue ah = RestrictionValue.F(o, "TableName", u.AllowDuplicates);
RestrictionValue ak = RestrictionValue.F(s, "ColumnName", u.AllowDuplicates);
ResultList<RestrictionValue> al = new ResultList<RestrictionValue>();
if (this.GetBoolOptionOr(OptionKey.PassThroughRestrictions, false))
{
ae.AddItems(y.GetProcedures(e, j, o, s));
}
else
{
if (y is ConnectionAdapter)
{
ae.AddItems(y.GetProcedures(af.e, ag.e, ah.e, ak.e));
}
else
{
if (y is DialectReader)
{
ae.AddItems(y.GetProcedures(af.e, ag.e, TypeMapper.m(ah.e), ak.e));
}
else
{
// When an .rsd script resolves for the table, columns come from the Rsb session and the generic
// read is skipped.
if (IndexOfName((string[]) this.GetOption(OptionKey.ServerSideFilters), "Columns") > -1)
{
ObjectInfo am = null;
if (StringUtil2.CZ(o) == false)
{
ScriptRepository ao = GetRsbStore();
am = ao.ResolveFile(o + ".rsd");
if (am != null)
{
ae.AddItems(GetRsbSession().GetProcedures(e, j, o, s));
}
}
if (am == null)
{
string ap = af.K == 1 ? af.e : null;
string aq = ag.K == 1 ? ag.e : null;
string @as = ah.K == 1 ? ah.e : null;
string au = ak.K == 1 ? ak.e : null;
ae.AddItems(y.GetProcedures(ap, aq, @as, au));
if (af.K == 0)
{
al.Add(af);
}
if (ag.K == 0)
{
al.Add(ag);
}
if (ah.K == 0)
{
al.Add(ah);
}
if (ak.K == 0)
{
al.Add(ak);
}
}
}
else
{
string ap = af.K == 1 ? af.e : null;
string aq = ag.K == 1 ? ag.e : null;
string @as = ah.K == 1 ? ah.e : null;
string au = ak.K == 1 ? ak.e : null;
bool ax = ConnectionStringBuilder.J();
bool ay = this.GetBoolOptionOr(OptionKey.UseDefaultCatalog, false);
// The default catalog and schema fill in only when their options are on and
// ConnectionStringBuilder.J() is false.
if (ap == null && ay == true && ax == false)
{
string be = GetDefaultCatalog();
if (!StringUtil2.CZ(be))
{
ap = be;
}
}
bool bm = this.GetBoolOptionOr(OptionKey.UseDefaultSchema, false);
if (aq == null && bm == true && ax == false)
{
string bq = GetDefaultSchema();
if (!StringUtil2.CZ(bq))
{
aq = bq;
}
}
bool bx = this.GetBoolOptionOr(OptionKey.EnumerateTables, true);
bool cf = ap == null && bx == true ? ay : false;
bool co = aq == null && bx == true ? bm : false;
bool cp = @as == null && bx == true ? true : false;
// Columns are read once for each enumerated table, with tables before views. With 2 tables and 1
// view, indexes 0 and 1 read cy, and index 2 reads dk[0].
if (u.UseCache && (cp || cf || co) && ax == false && this.FindRsbEntry(ap, aq, @as, "rsd") == null)
{
CommandOptions cq = new CommandOptions();
cq.Trace = true;
cq.Retry = u.UseSchema;
cq.Strict = false;
cq.Secure = true;
cq.Async = u.Verbose;
TableInfo[] cy = null;
try
{
cy = GetDefaultTables(e, j, o, cq);
}
catch (System.Exception es)
{
System.Exception df = es;
bool dg = ExceptionConverter.IsDriverFailure(df) && u.Verbose;
if (!dg && !IsHandledError(this, df))
{
throw;
}
}
TableInfo[] dk = null;
try
{
dk = GetViews(e, j, o, cq);
}
catch (System.Exception ev)
{
System.Exception df = ev;
bool dg = ExceptionConverter.IsDriverFailure(df) && u.Verbose;
if (!dg && !IsHandledError(this, df))
{
throw;
}
}
int dl = cy == null ? 0 : cy.Length;
int dm = dk == null ? 0 : dk.Length;
for (int @do = 0, dp = dl + dm; @do < dp; @do++)
{
try
{
TableInfo dq = @do < dl ? cy[@do] : dk[@do - dl];
ae.AddItems(y.GetProcedures(dq.W(), dq.b(), dq.E(), au));
}
catch (System.Exception fb)
{
System.Exception df = fb;
bool dg = ExceptionConverter.IsDriverFailure(df) && u.Verbose;
if (!dg && !IsHandledError(this, df))
{
throw;
}
}
}
// When nothing was enumerated, one direct read runs, and the catalog, schema and table
// restrictions are then applied locally.
if (dl + dm == 0)
{
ae.AddItems(y.GetProcedures(ap, aq, @as, au));
if (IsValidRestriction(af))
{
al.Add(af);
}
if (IsValidRestriction(ag))
{
al.Add(ag);
}
if (IsValidRestriction(ah))
{
al.Add(ah);
}
}
if (ak.K == 0)
{
al.Add(ak);
}
}
else
{
ae.AddItems(y.GetProcedures(ap, aq, @as, au));
if (IsValidRestriction(af))
{
al.Add(af);
}
if (IsValidRestriction(ag))
{
al.Add(ag);
}
if (IsValidRestriction(ah))
{
al.Add(ah);
}
if (ak.K == 0)
{
al.Add(ak);
}
}
}
}
}
}
if (u.UseSchema == false)
{
al.Add(new RestrictionValue(1001, null, null, "TableName"));
}
if (u.UseLocks == false)
{
al.Add(new RestrictionValue(1002, null, null, "TableName"));
}
ae.RemoveMatchingRules(al);
// Extra columns are numbered from the last column's S() value through a post-increment and take
// that column's other slot values.
if (y is ConnectionAdapter == false && u.AllowNulls && ae.Count() > 0)
{
ColumnList2 ds = this.GetApiCallColumns();
if (ds != null)
{
ColumnInfo2 dt = ae.ColumnAt(ae.Count() - 1);
int du = dt.S();
for (int @do = 0; @do < ds.Count(); @do++)
{
ColumnInfo2 dx = ds.ColumnAt(@do);
// An extra column tied to a table is added only when a table was asked for and it matches the
// extra column's name, not its table. Columns with no table are always added.
if (!(StringUtil2.CZ(dx.Y()) == false && (StringUtil2.CZ(o) || StringUtil2.uQ(o, dx.J()) == false)))
{
ae.AddItem(ColumnInfo2.A(dx, du++, dt.c(), dt.k(), dt.Y(), dt.GetTypeName(), dx.J(), dx.GetDisplayName(), dx.m(), dx.X(), dx.l(), dx.H(), dx.U(), dx.R(), dx.G(), dx.O(), dx.Z(), dx.Si(), dx.SS(), dx.Sc(), dx.Sk(), dx.SY()));
}
}
}
}
// A named table with no columns throws ColumnsNotFound; a null table name returns an empty array
// instead.
if (o != null && ae.Count() <= 0)
{
ErrorCode fk = ErrorCode.ColumnsNotFound;
string fl = "Unable to retrieve columns for table [{0}].";
object[] eb = new object[1];
eb[0] = o == null ? "<NULL>" : o;
throw SqlExceptionFactory.CreateExceptionForInstance(fk, fl, eb).I(false);
}
ColumnInfo2[] dy = ae.ToArray();
return dy;
}
/// <summary>
/// Returns key descriptors for a table, or an empty array when TypeMapper.F matches.
/// </summary>
internal ConnectionDescriptor2[] ReadPrimaryKeys(string e, string j, string o, ProviderFeatureFlags s)
{
IQuerySource u;
ConstraintList y;
ColumnList2 z;
RestrictionValue ae, af, ag;
ResultList<RestrictionValue> ah;
string ak, al, am;
CommandOptions ao;
TableInfo[] ap;
System.Exception aq;
bool @as;
TableInfo[] au;
int ax, ay, be, bm;
TableInfo bq;
ConnectionDescriptor2[] bx;
SchemaOptions cf;
string co, cp;
TextBuilder cq;
PropertyDictionary<string, short> cy;
ColumnInfo2 df;
string dg, dk;
short dl;
ConnectionDescriptor2[] dm;
if (TypeMapper.F(e, j, o))
{
dm = new ConnectionDescriptor2[0];
}
else
{
u = GetSession();
y = new ConstraintList();
z = new ColumnList2();
ae = RestrictionValue.F(e, "CatalogName", s.LogChanges);
af = RestrictionValue.F(j, "SchemaName", s.LogChanges);
ag = RestrictionValue.F(o, "TableName", s.LogChanges);
ah = new ResultList<RestrictionValue>();
if (this.GetBoolOptionOr(OptionKey.PassThroughRestrictions, false))
{
y.AddItems(u.GetTriggers(e, j, o));
}
else
{
ak = ae.K == 1 ? ae.e : null;
al = af.K == 1 ? af.e : null;
am = ag.K == 1 ? ag.e : null;
// In the enumeration branch ah stays empty, so the results are not filtered by restriction
// afterwards.
if (s.EnableCaching && this.GetBoolOptionOr(OptionKey.EnumerateTables, true))
{
ao = new CommandOptions();
ao.Trace = this.GetBoolOptionOr(OptionKey.EnumerateTables, true);
ao.Retry = s.UsePolling;
ao.Strict = false;
ao.Secure = true;
ao.Async = s.Verbose;
ap = null;
try
{
ap = GetDefaultTables(e, j, o, ao);
}
catch (System.Exception du)
{
aq = du;
@as = ExceptionConverter.IsDriverFailure(aq) && s.Verbose;
if (!@as && !IsHandledError(this, aq))
{
throw;
}
}
au = null;
try
{
au = GetViews(e, j, o, ao);
}
catch (System.Exception ea)
{
aq = ea;
@as = ExceptionConverter.IsDriverFailure(aq) && s.Verbose;
if (!@as && !IsHandledError(this, aq))
{
throw;
}
}
ax = ap == null ? 0 : ap.Length;
ay = au == null ? 0 : au.Length;
for (be = 0, bm = ax + ay; be < bm; be++)
{
try
{
bq = be < ax ? ap[be] : au[be - ax];
bx = u.GetTriggers(bq.W(), bq.b(), bq.E());
if (bx != null)
{
y.AddItems(bx);
}
else
{
cf = new SchemaOptions();
cf.UseCache = s.EnableCaching;
cf.AllowDuplicates = s.LogChanges;
cf.UseSchema = s.UsePolling;
cf.UseLocks = s.ShowErrors;
cf.Verbose = s.Verbose;
z.AddItems(this.GetColumnInfo(bq.W(), bq.b(), bq.E(), cf));
}
}
catch (System.Exception eg)
{
aq = eg;
@as = ExceptionConverter.IsDriverFailure(aq) && s.Verbose;
if (!@as && !IsHandledError(this, aq))
{
throw;
}
}
}
}
else
{
bx = u.GetTriggers(ak, al, am);
if (bx != null)
{
y.AddItems(bx);
}
else
{
cf = new SchemaOptions();
cf.UseCache = s.EnableCaching;
cf.AllowDuplicates = s.LogChanges;
cf.UseSchema = s.UsePolling;
cf.UseLocks = s.ShowErrors;
cf.Verbose = s.Verbose;
z.AddItems(this.GetColumnInfo(ak, al, am, cf));
}
if (IsValidRestriction(ae))
{
ah.Add(ae);
}
if (IsValidRestriction(af))
{
ah.Add(af);
}
if (IsValidRestriction(ag))
{
ah.Add(ag);
}
}
}
// Descriptors from GetTriggers take priority; when there are none, they are built from the columns
// whose SS() is true.
if (y != null && y.Count() > 0)
{
y.RemoveMatchingRules(ah);
dm = y.ToArray();
}
else
{
co = GetDefaultCatalog();
cp = GetDefaultSchema();
cq = new TextBuilder(30);
cy = new PropertyDictionary<string, short>();
for (be = 0; be < z.Count(); be++)
{
df = ((NamedItemList<ColumnInfo2>) z).GetItemAt(be);
if (df.SS())
{
ak = df.c();
if (ak == null)
{
ak = co;
}
al = df.k();
if (al == null)
{
al = cp;
}
// The key name is PrimaryKeyName when set, or else catalog_schema_table_PRIMARYKEY with missing
// parts left out. Schema "sales" and table "orders" with no catalog give
// "sales_orders_PRIMARYKEY".
dg = df.ResolveText("PrimaryKeyName");
cq.k(0);
if (StringUtil2.CZ(dg))
{
if (ak != null)
{
cq.Md(ak).Md("_");
}
if (al != null)
{
cq.Md(al).Md("_");
}
cq.Md(df.Y()).Md("_PRIMARYKEY");
}
else
{
cq.Md(dg);
}
dk = cq.ToString();
// dl counts columns per key name starting at 1, so a two-column key gets ordinals 1 and 2.
if (!(cy.ContainsKey(dk)))
{
dl = 1;
}
else
{
dl = (short) (1 + cy.Y(dk));
}
cy.W(dk, dl);
y.AddItem(new ConnectionDescriptor2(dl, dk, ak, al, df.Y(), df.J(), null));
}
}
y.RemoveMatchingRules(ah);
dm = y.ToArray();
}
}
return dm;
}
}
}
