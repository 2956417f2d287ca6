/*
 * Reads row changes of one Oracle table from the redo and archived logs through LogMiner and uses
 * SCNs as versions. OnAcknowledged sets startScn and endScn from the last acknowledged SCN and
 * opens a LogMiner session when needed. GetMinVersion and GetCurrentVersion return those values,
 * and GetChanges runs a subclass-built query over the mined contents. logMinerStopped records
 * whether a session is open, and Reset ends the session and clears both SCNs.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using sysdata = System.Data;
namespace QueryEngine{
internal abstract class LogMinerCdcBase: IChangeSource {
static private  string InitialScn = "0";
private  OracleDataProvider provider;
private  string startScn;
private  string endScn;
protected internal static  string ScnColumn = "SCN";
private  bool logMinerStopped = true;
public abstract string BuildContentsQuery(string a, string b, NodeList<Expression> c, ColumnRef[] d, IColumnInfo[] e);
public LogMinerCdcBase(OracleDataProvider a): base(){ provider=a;}
/// <summary>
/// a is the last acknowledged SCN: null starts from InitialScn, otherwise GetStartScn picks the
/// start. When CheckVersion reports a change, only endScn is refreshed. Otherwise endScn is
/// cleared, and if no session is open and the start is not InitialScn, LogMiner starts one SCN past
/// the start, so startScn "1000" starts it at "1001".
/// </summary>
public void OnAcknowledged(object a, object b){
bool i = !(a==null);
if (!i){
startScn=InitialScn;}else {
startScn=GetStartScn((string)a);}
i = !(CheckVersion(null,null,null,b)==DatabaseMetaDataBase.VersionChanged);
if (!i){
endScn=GetEndScn();}else {
endScn=null;
i = !logMinerStopped||StringUtil.EqualsIgnoreCase(startScn, InitialScn);
if (!i){
i = !provider.LogState.IsMultitenant;
if (!i){
// The current pluggable database is saved so the connection can return to it after LogMiner has
// been started from the root container.
string d = GetPdbName();
SetContainer(RootContainer);
string [] e = GetLogFiles( startScn);
string f = string.Concat((long)(StringUtil.ToLong(startScn, 0)+1));
StartLogMiner( e, f);
logMinerStopped = false;
SetContainer(d);}else {
string [] e = GetLogFiles( startScn);
string f = string.Concat((long)(StringUtil.ToLong(startScn, 0)+1));
StartLogMiner( e, f);
logMinerStopped = false;}}}
}
public string GetMinVersion(string a, string b, string d){
string e = startScn;
return e;
}
public string GetCurrentVersion(string a, string b, string d){
string e = endScn;
return e;
}
public string GetVersionColumn(string a, string b, string d){
string e = ScnColumn;
return e;
}
/// <summary>
/// The select's table must resolve to exactly one table with primary keys, else CdcException is
/// thrown. A lone projection clause is expanded to every metadata column, the SCN parameter is
/// copied into a fresh context, and the cursor's table is replaced by the BuildContentsQuery
/// statement. In a multitenant database the container is switched to the root and is not switched
/// back here.
/// </summary>
virtual public DataReader GetChanges(IResultCursor a, ExecutionContext b){
DataReader d = null;
string e = null;
string f = null;
IColumnInfo[] g = null;
bool i = a==null||a.GetTable()==null||a.GetTable().GetCommand()==null||a.GetTable().GetCommand().GetSelect()==null;
if (!i){
ColumnSet h = a.GetTable().GetCommand().GetSelect();
NodeList<Expression> j = h.GetColumns();
TableInfo k = h.GetTable();
OracleDataProvider be=provider;
string bf=k.GetCatalog(),bg=k.GetSchema(),bh=k.GetName();
string[] ba=new string[1];
ba[0]="table";
ITableEntry[] n = be.GetTables(bf, bg, bh, ba);
i = n==null||n.Length!=1;
if (!i){
e = n[0].GetSchema();
f = n[0].GetName();} else
{throw new CdcException("[Oracle CDC]", StringUtil.Format("The table {0} does not exist.", k.GetName()));}
g = provider.GetColumns(null, e, f, null);
i = j.GetCount()!=1||!(j.GetAt(0) is ProjectionClause);
if (!i){
j.Clear();
foreach(IColumnInfo o in g) {
j.Add(new ColumnExpression(o.GetColumnName()));}}
CaptureFilter q = a.GetTable().GetCommand().GetSelect().GetWhere();
ExecutionContext r = new ExecutionContext();
i = q==null;
if (!i){
// The value bound to the first SCN condition in the filter is what the query's "SCN > ?"
// placeholder receives.
IParameterItem t = DbUtilities.FindMatchingParameter(b, DbUtilities.FindFirstMatch(q, ScnColumn, false));
r.Add(t);}
ColumnRef[] v = provider.GetPrimaryKeys(null, e, f);
i = v!=null&&v.Length!=0;
if (!i){
throw new CdcException("[Oracle CDC]", StringUtil.Format("The CDC does not support the table {0} without primary keys", f));}
string w = BuildContentsQuery( e, f, j, v, g);
a.SetTable(new DbRequest(CommandParameter.Parse(RewriteParameters(w)), 1));
i = !provider.LogState.IsMultitenant;
if (!i){
SetContainer(RootContainer);}
d = provider.ExecuteReader( a, r, 0);}
DataReader z = new MappedRowReader(d, g);
return z;
}
/// <summary>
/// A null version, or a startScn above it, counts as changed: with startScn "500", version "600"
/// gives 500 - 600 &lt; 0 and so VersionUnchanged, while "400" gives VersionChanged.
/// </summary>
public int CheckVersion(string a, string b, string d, object e){
int f;
bool g = !(e==null);
if (!g){
f=DatabaseMetaDataBase.VersionChanged;}else {
g = CompareScn(startScn, (string)e) <= 0;
if (!g){
f=DatabaseMetaDataBase.VersionChanged;} else
{f=DatabaseMetaDataBase.VersionUnchanged;}}
return f;
}
public void Invalidate(string a, string b, string d, object e){
}
public bool SupportsTruncate(){
bool a = true;
return a;
}
public bool SupportsBulkCopy(){
bool a = false;
return a;
}
public bool RequiresKeyColumns(){
bool a = true;
return a;
}
/// <summary>
/// A failure to end the session is only logged as a warning, so the state is still cleared and the
/// next OnAcknowledged decides again whether to start LogMiner.
/// </summary>
public void Reset(){
bool b = logMinerStopped;
if (!b){
try {
EndLogMiner();}
catch (Exception a) {
provider.Log(StringUtil.GetMessage(a), DatabaseMetaDataBase.LogLevelWarning);}
}
logMinerStopped = true;
startScn = null;
endScn = null;
}
/// <summary>
/// Case-insensitive lookup that returns the first match, or null when the array is null or holds no
/// such name.
/// </summary>
protected internal IColumnInfo FindColumn( IColumnInfo[] a, string b){
IColumnInfo e = null;
bool f = !(a==null);
if (f){
foreach(IColumnInfo d in a) {
f = !StringUtil.EqualsIgnoreCase(d.GetColumnName(), b);
if (!f){
e = d;
break;}}}
return e;
}
/// <summary>
/// A failure becomes a CdcException that carries the statement text; the reader and cursor are
/// released in every case, and the result is always false.
/// </summary>
private bool SetContainer( string a){
IResultCursor b = null;
DataReader d = null;
string e = null;
bool g;
try {
e = "alter session set container=" + provider.QuoteIdentifier(a);
b = provider.PrepareCursor(new DbRequest(CommandParameter.Parse(e), 1));
d = provider.ExecuteReader(b, new ExecutionContext(), 0);}
catch (Exception f) {
throw new CdcException("[Oracle CDC]", StringUtil.Format("Alter session set container failed. {0}", e), f);}
finally {
bool h = d == null;
if (!h){
d.Close();}
h = b == null;
if (!h){
b.Reset();}
}
g = false;
return g;
}
/// <summary>
/// Returns NAME from the first row of V$PDBS, or null when there are no rows; errors while
/// releasing the reader or cursor are ignored.
/// </summary>
private string GetPdbName(){
IResultCursor a = null;
DataReader b = null;
string d;
bool h;
try {
d = "SELECT NAME FROM V$PDBS";
a = provider.PrepareCursor(new DbRequest(CommandParameter.Parse(d), 1));
b = provider.ExecuteReader(a, null, 0);
string e = null;
h = !b.HasRows();
if (!h){
e = (string) b.GetValue(0);}
string g = e;
return g;}
catch (Exception f) {
throw new CdcException("[Oracle CDC]", "Cannot get pdbName", f);}
finally {
h = b == null;
if (!h){
try {
b.Close();}
catch (Exception) {
}}
h = a == null;
if (!h){
try {
a.Reset();}
catch (Exception) {
}}
}
}
/// <summary>
/// Builds one PL/SQL block that adds each file with AddFileOption, with single quotes doubled, then
/// starts LogMiner with the two option values added together, followed by b.
/// </summary>
private void StartLogMiner( string[] a, string b){
IResultCursor d = null;
SqlBuilder e = new SqlBuilder();
e.Append("BEGIN ");
int f = 0;
while (f<a.Length){
e.Append("DBMS_LOGMNR.ADD_LOGFILE(LOGFILENAME => '").Append(a[f] == null ? null : a[f].Replace("'", "''"));
e.Append("' , OPTIONS => ").Append(AddFileOption).Append(" );");
f++;
}
e.Append("DBMS_LOGMNR.START_LOGMNR(OPTIONS => ");
e.Append(ContinuousMineOption+CommittedDataOnlyOption);
e.Append("").Append(b).Append(");");
e.Append("END;");
try {
d = provider.PrepareCursor(new DbRequest(CommandParameter.Parse(e.ToString()), 1));
provider.ExecuteReader(d, null, 0);}
catch (Exception g) {
throw new CdcException("[Oracle CDC]", "Failed to start the LogMiner", g);}
finally {
bool h = d == null;
if (!h){
try {
d.Reset();}
catch (Exception) {
}}
}
}
private void EndLogMiner(){
string a = "BEGIN DBMS_LOGMNR.END_LOGMNR(); END;";
IResultCursor b = null;
try {
b = provider.PrepareCursor(new DbRequest(CommandParameter.Parse(a), 1));
provider.ExecuteReader(b, new ExecutionContext(), 0);}
catch (Exception d) {
throw new CdcException("[Oracle CDC]", "Failed to end the LogMiner", d);}
finally {
bool e = b == null;
if (!e){
try {
b.Reset();}
catch (Exception) {
}}
}
}
/// <summary>
/// Collects archived logs with NEXT_CHANGE# above a in SEQUENCE# order, adding names while HasRows
/// keeps returning true, then adds the member from the first unarchived online log row.
/// </summary>
private string[] GetLogFiles( string a){
ItemList<string> b = new ItemList<string>();
IResultCursor d = null;
DataReader e = null;
bool n;
try {
ExecutionContext f = new ExecutionContext();
f.Add(new IParameterItem("@1", a));
string g = "SELECT NAME FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? order by SEQUENCE#";
d = provider.PrepareCursor(new DbRequest(CommandParameter.Parse(g), 1));
e = provider.ExecuteReader(d, f, 0);
n = e.HasRows();
while (n){
b.Add( (string) e.GetValue(0));
n = e.HasRows();
}
string h = "SELECT b.MEMBER,a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
d = provider.PrepareCursor(new DbRequest(CommandParameter.Parse(h), 1));
e = provider.ExecuteReader(d, null, 0);
n = !e.HasRows();
if (!n){
b.Add( (string) e.GetValue(0));}}
catch (Exception i) {
throw new CdcException("[Oracle CDC]", "Failed to get the redo log files", i);}
finally {
n = e == null;
if (!n){
e.Close();}
n = d == null;
if (!n){
d.Reset();}
}
string[] k = StringUtil.ToStringArray(b);
return k;
}
/// <summary>
/// A negative result means a is the earlier SCN, so "100" and "250" give -150; a value that does
/// not parse counts as long.MaxValue.
/// </summary>
private long CompareScn( string a, string b){
long d = StringUtil.ToLong(a, long.MaxValue) - StringUtil.ToLong(b, long.MaxValue);
return d;
}
/// <summary>
/// Returns FIRST_CHANGE# of the first unarchived online log row, or null when there are none.
/// </summary>
private string GetEndScn( ){
IResultCursor a = null;
DataReader b = null;
string d;
bool g;
try {
d = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
a = provider.PrepareCursor(new DbRequest(CommandParameter.Parse(d), 1));
b = provider.ExecuteReader(a, null, 0);
g = !b.HasRows();
if (!g){
string f = StringUtil.ToStringValue(b.GetValue(0));
string e = f;
return e;}}
catch (Exception h) {
throw new CdcException("[Oracle CDC]", "Failed to get the end SCN", h);}
finally {
g = b == null;
if (!g){
b.Close();}
g = a == null;
if (!g){
a.Reset();}
}
string c = null;
return c;
}
/// <summary>
/// Returns the larger of a and the lowest FIRST_CHANGE# among archived logs past a: with a "1000",
/// a minimum of "900" gives "1000" and "1200" gives "1200". If that leaves nothing, the online
/// log's FIRST_CHANGE# is compared the same way.
/// </summary>
private string GetStartScn( string a){
string b = null;
IResultCursor d = null;
DataReader e = null;
bool q;
try {
ExecutionContext f = new ExecutionContext();
f.Add(new IParameterItem("@1", a));
string g = "SELECT MIN(FIRST_CHANGE#) FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? order by SEQUENCE#";
d = provider.PrepareCursor(new DbRequest(CommandParameter.Parse(g), 1));
e = provider.ExecuteReader(d, f, 0);
q = !e.HasRows();
if (!q){
string h = (string) e.GetMappedValue(0, 16);
q = CompareScn(a, h) >= 0;
if (!q){b = h;} else
{b = a;}}
q = !StringUtil.IsNullOrEmpty(b);
if (!q){
string i = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
d = provider.PrepareCursor(new DbRequest(CommandParameter.Parse(i), 1));
e = provider.ExecuteReader(d, null, 0);
q = !e.HasRows();
if (!q){
string k = (string) e.GetMappedValue(0, 16);
q = CompareScn(a, k) >= 0;
if (!q){b = k;} else
{b = a;}}}}
catch (Exception n) {
throw new CdcException("[Oracle CDC]", "Failed to get the Start Position", n);}
finally {
q = e == null;
if (!q){
e.Close();}
q = d == null;
if (!q){
d.Reset();}
}
string o = b;
return o;
}
private string RewriteParameters( string a){
ReplParamTemplate b = ReplParamTemplate.Default;
b.SetFormat("@replparam{0}");
SqlDialect d = SqlDialect.Create();
d.SetParamTemplate(b);
string e = d.Render(CommandParameter.Parse(a).GetRoot());
return e;
}
private static  int AddFileOption = 3;
private static  int ContinuousMineOption = 16;
private static  int CommittedDataOnlyOption = 2;
private static  string RootContainer = "CDB$ROOT";
}
}
