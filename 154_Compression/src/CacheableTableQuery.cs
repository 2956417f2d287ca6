using System;
using System.Data.SqlTypes;
using evdefen.ado;
using tds_namespace;
using cstreamnamespace;
using cstreamnamespace;
using a7zip;
using System.Security.Cryptography;
using System.Net.Mail;
using evdefen.protocol.ssh;
using System.Security.Cryptography.X509Certificates;
#if UseSystemData
using System.Data.Common;
#else
using DbConnection = evdefen.ado.TracingDbConnection;
using DbDataReader = evdefen.ado.TracingDbDataReader;
#endif
namespace Compression {
internal class CacheableTableQuery : CacheableQueryBase {
protected internal override void PrepareSelection() {
bool check=U.tl();
if (!check) {
u();
}
}
protected internal override void PrepareCaching() {
base.PrepareCaching();
bool check = cen.e();
if (!check) {
check = cef.N()!=null || cef.PP()!=null || cef.PD()!=null || cef.Pc()!=null || cef.PO()!=null || cef.PY()!=null;
if (check) {
new HwO(ceb).Ip(cef);
ConnectionHandle handle=this.D();
LookupTable<string,ColumnFilter> columnsByTable=new LookupTable<string,ColumnFilter>();
for (;handle!=null;handle=handle.KU()) {
check = handle is Huf;
if (check) {
try {
Huf metadata=new Huf(this.ceb,null);
IExpressionList<UriResolver> tables=DummyNames.f(cef.P());
check = tables!=null;
if (check) {
ExpressionEnumerator<UriResolver> tableEnumerator=tables.e();
try {
for (;tableEnumerator.MoveNext();) {
UriResolver table=tableEnumerator.Current;
ColumnInfo[] columns=metadata.n(table.m(),table.e(),table.G(),null);
check = columns!=null;
if (check) {
columnsByTable.T(table.G(),new ColumnFilter(columns));
}
}
}
finally {
check = tableEnumerator==null;
if (!check) {
((System.IDisposable)tableEnumerator).Dispose();
}
}
}
}
catch (System.Exception) {
}
break;
}
}
new HwE(ceb,columnsByTable).Ip(cef);
}
}
}
protected internal override IResultReader RegisterPlan(IResultReader plan) {
plan=base.RegisterPlan(plan);
IRowSource rowSource=ceb.FY();
rowSource.i(this.E,cef,plan);
return plan;
}
protected internal override IResultReader BuildPlan() {
int isGrouped=a();
ConnectionHandle currentStrategy=D();
IStatementOptions queryKey;
if (cec!=null && ced!=null && String.Equals(cec.CC().G().D(),cef.D(),StringComparison.Ordinal)) {
return currentStrategy.qJ(cec,cea,isGrouped);
}
else {
queryKey=new IStatementOptions(cef,this.X(),null,null);
LookupTable<string,object> properties=new LookupTable<string,object>();
properties.T("DataMetadata",s());
queryKey.w(properties);
cec=Fx(currentStrategy,queryKey);
return currentStrategy.qJ(cec,cea,isGrouped);
}
}
public override bool ShouldRewriteQuery() {
bool rewritten=false;
if (cef.N()!=null) {
DummyNames.B(cef.N());
}
IOperation origPerformanceProvider=cef.P();
base.ApplyQuery(cef);
bool exApply=E!=null && !StringUtil.Ts(E.G()) && !E.tm() && ceb.VI(ColumnKind.EnableQueryRewrite,false) && !cen.e();
if (exApply) {
QueryOperation current=cef;
QueryOperation expanded=cb.j(current,this);
if (!expanded.Equals(current)) {
rewritten=true;
this.a(expanded);
}
}
if (CanPushDownLimit()) {
ValueSource win=cef.N().np().nJ();
if (win.k()==PXD.Parameter) {
if (!win.l(true)) {
this.cee=2;
}
else {
cef.N().WI(null);
this.a(cef);
rewritten=true;
}
}
}
if (cef.N()!=null) {
if (cef.N().h()==0) {
this.cee=2;
}
}
rewritten|=
origPerformanceProvider!=cef.P();
if (origPerformanceProvider!=cef.P()) {
this.u();
}
rewritten|=base.ShouldRewriteQuery();
return rewritten;
}
public override bool CanUseCache() {
return ceb.VI(ColumnKind.AlwaysUseCache,false) || cen.e() ||
cef.N()==null ||
cef.N().nR()!=null && !DummyNames.T(cef.N().nR().G());
}
bool CanPushDownLimit() {
bool enabled=ceb.VI(ColumnKind.SupportsLimit,true);
if (!enabled) {
return false;
}
SchemaRestrictions stage=cef.N();
if (stage==null || stage.np()==null) {
return false;
}
bool noFunctionSource=stage.nR()==null ||
stage.nR().Q()==null || !stage.nR().Q().tm();
if (!noFunctionSource) {
return false;
}
if (stage.np().nn()) {
return true;
}
return false;
}
public CacheableTableQuery() {
}
}
}
