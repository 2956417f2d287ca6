using System;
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
internal abstract class CacheableQueryBase : SqlReader {
protected internal abstract IResultReader BuildPlan();
public void SetCacheState(int state) {
this.CacheState=state;
}
protected internal override void ValidateSource() {
bool check=(WU()&2)<=0;
if (!check) {
check = U!=null;
if (!check) {
throw cY.m(240);
}
check = U.m();
if (!check) {
throw cY.m(201);
}
}
}
protected internal override void ValidateSelectInto() {
base.ValidateSelectInto();
bool check=U.tl();
if (!check) {
N();
}
check = !n;
if (!check) {
check = cef.j()!=OperationKind.SelectInto || U.Vz(Rk.G);
if (!check) {
throw G("SelectIntoStatement","SELECTINTO");
}
}
}
protected internal override void PrepareCaching() {
bool check=CacheState!=0;
if (!check) {
check = cef.PY()!=null || !ceb.VO("autocache",false);
if (!check) {
CacheState=2;
}
else {
CacheState=1;
}
}
check = cef.N()==null || cef.N().nU()==null;
if (!check) {
new Hwu().Ip(cef);
}
check = cen.e();
if (!check) {
base.PrepareCaching();
}
}
protected internal override IResultReader CreatePlan() {
bool schemaOnly=Au.m(cee);
if (schemaOnly) {
if (IsProcedureSource(cef.N())) {
bool isExecSp = cef.N()!=null && cef.N().nR()!=null && StringUtil.HV("ExecSp",cef.N().nR().G());
if (isExecSp) {
IResultReader execPlan=this.CreateExecSpPlan();
if (execPlan!=null) {
return execPlan;
}
}
}
else if (!ceb.VI(ColumnKind.ExecuteSchemaQueries,false)) {
if (cef.N()!=null && ((IOperation)cef.N()).k().Equals("")) {
IExpressionList<EntityProperty> properties=cef.N().nU();
ExpressionEnumerator<EntityProperty> enumerator=properties.e();
try {
for (;enumerator.MoveNext();) {
EntityProperty property=enumerator.Current;
if (!DummyNames.iV(property)) {
throw ResourceFormatter.w("Core",
ResourceFormatter.a("The table name is not specified."));
}
}
}
finally {
if (enumerator!=null) {
((System.IDisposable)enumerator).Dispose();
}
}
IResultReader emptyPlan=new HOA(ceb,null).P(new ColumnInfo[0],new EntryList<BatchPartList>()).j();
RL options=new RL(ceb,null,new ColumnInfo[0]);
options.j(ColumnKind.AutoCache,"Disable");
HuH result=new HuH(ceb,cef.P(),emptyPlan);
result.h(new HYV(emptyPlan.It()));
result.i(options);
result.X(false);
result.Q();
return result;
}
QueryOperation query=cef;
HcL columnCollector=new HcL(ceb.VI(ColumnKind.CaseSensitive,false));
columnCollector.s(query.P().nb());
columnCollector.P(U.mh());
IExpressionList<EntityProperty> columns=query.P().nU();
Hbb binder=e(ceb,query.P());
for (int i=0;i<columns.j();i++) {
binder.i(columns.o(i),(cj)columnCollector);
if (columnCollector.T()!=null) {
throw columnCollector.T();
}
}
if (this.E==null) {
return new HOA(U,null).P(columnCollector.i().j(),new EntryList<BatchPartList>()).j();
}
return new HOA(ceb,null).i(cef,columnCollector.i(),null,this.E);
}
}
if (!cen.e() && IsFunctionSource(cef)) {
ConnectionHandle metadata=new MetadataQuery(U,ceb.FF());
cec=metadata.Vq(new IStatementOptions(cef,this.X(),null,null));
return metadata.qJ(cec,cea,a());
}
if (ceh) {
QueryOperation cached=this.GetCachedQuery();
HOR reader=new HOR(ceb,cached.P(),new RowList<BatchResponse>());
reader.pg(cei);
return new HOA(ceb,reader).X(new mE(),cached.P(),true).j();
}
string viewsSchema=U.FI("UserViewsSchemaName");
bool check = !StringUtil.Ts(viewsSchema);
if (!check) {
viewsSchema="UserViews";
}
CacheableQueryBase.SchemaNameMatcher matcher=new CacheableQueryBase.SchemaNameMatcher(viewsSchema);
matcher.Ip(cef);
if (schemaOnly || matcher.WasSchemaMatched() || CacheState!=2) {
return BuildPlan();
}
IExpressionList<UriResolver> tables=DummyNames.f(cef.P());
try {
for (int i=0;i<tables.j();i++) {
this.RunAutoCache(tables.o(i));
}
}
catch (System.Exception ex) {
string resource=("QueryStatement");
string message=
("AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}");
throw ResourceFormatter.Q(resource,message,ex,StringUtil.yF(ex));
}
HfZ cacheReader=new HfZ();
QueryOperation rewritten=(QueryOperation)cef.nC();
PbL naming=PbL.r(ceb.FU(),null,null);
int tableCount=tables.j();
LookupTable<string,string> aliases=new LookupTable<string,string>();
LookupTable<string,ColumnInfo> columnsByAlias=new LookupTable<string,ColumnInfo>();
PHZ columnMapper=new PHZ();
for (int i=0;i<tableCount;i++) {
UriResolver table=tables.o(i);
ColumnFilter tableColumns=UriFormatter.w((ServiceContext)ceb,table.m(),table.e(),table.G());
int columnCount=tableColumns.m();
for (int j=0;j<columnCount;j++) {
ColumnInfo column=tableColumns.k(j);
string alias=Hmk.Q(aliases,table,column.v(),naming.p,!naming.I);
string key=StringUtil.Pa(string.Concat(table.r(),"[",column.v(),"]"));
aliases.T(key,alias);
columnsByAlias.T(alias,column);
columnMapper.j(table.m(),table.e(),table.G(),column.v());
columnMapper.X(table.m(),table.e(),table.G(),column.v(),alias);
}
}
columnMapper.Ip(rewritten);
PPH rewriter=new PPH();
rewriter.e(1);
rewriter.Ip(rewritten);
cacheReader.k(U);
cacheReader.bM(rewritten);
cacheReader.Q(1);
cacheReader.WR();
cacheReader.l(ceb.Fp(false));
IResultReader cachedResult=cacheReader.bd(cea);
ColumnInfo[] resultColumns=cachedResult.It();
ColumnInfo[] mappedColumns=new ColumnInfo[resultColumns.Length];
QueryOperation original=cef;
if (cef.N()!=null && cef.N().w()) {
original=cb.j(cef,this);
}
IExpressionList<EntityProperty> selected=original.P().nU();
for (int i=0;i<resultColumns.Length;i++) {
EntityProperty property=selected.o(i);
ColumnInfo resultColumn=resultColumns[i];
ColumnInfo source=columnsByAlias.X(resultColumn.v());
string label=property.Ld() ? property.w() : property.i();
if (source==null) {
mappedColumns[i]=ColumnDefinition.P(i,null,null,property.i(),label,resultColumn);
}
else {
string baseTable=property.nY()==null ? source.h() : property.nY().h();
mappedColumns[i]=ColumnDefinition.P(i,source.h(),baseTable,property.i(),label,source);
}
}
return new HuP(ceb,cachedResult,mappedColumns);
}
public override void ApplyQuery(QueryOperation query) {
base.ApplyQuery(query);
}
private void RunAutoCache(UriResolver table) {
HgO builder=HgO.j();
HZR source=new HZR((SqlDialect)null);
source.WR(table);
builder.j((IOperation)source);
Hcj cacheStatement=new Hcj(false);
cacheStatement.k(U);
cacheStatement.bM(QueryOperation.o(builder.N()));
((SqlReader)cacheStatement).Q(1);
cacheStatement.WR();
ForeignKeyInfo[] keys=U.k(table.m(),table.e(),table.G());
bool check=keys.Length==0 && cacheStatement.chd!=null;
if (check) {
cacheStatement.chd.u=true;
}
cacheStatement.che=ceb.Vq("CacheTolerance",600);
check = cacheStatement.chd!=null && StringUtil.Ts(cacheStatement.chd.N);
if (check) {
cacheStatement.chd.N=ceb.FC().k();
}
check = cacheStatement.chd!=null && StringUtil.Ts(cacheStatement.chd.cpg);
if (check) {
cacheStatement.chd.cpg=ceb.FC().P();
}
cacheStatement.bd(new SchemaContext());
}
protected internal QueryOperation GetCachedQuery() {
QueryOperation query=ResolveQuery(null);
return query;
}
protected internal QueryOperation ResolveQuery(string name) {
Wx();
QueryOperation query=cef;
bool check=cef.N()==null || !cef.N().w();
if (!check) {
query=cb.j(cef,this);
}
return query;
}
private IResultReader CreateExecSpPlan() {
bool check=cef.N()==null;
if (!check) {
SchemaRestrictions source=cef.N();
UriResolver function=source.nR();
check = function!=null && function.tm() && StringUtil.HV("ExecSp",function.G());
if (check) {
IExpressionList<ExpressionNode2> arguments=function.B().e();
if (arguments!=null && arguments.j()>0) {
this.E=Hbc.j(arguments.o(0));
}
else {
throw ResourceFormatter.w("ExecSP","There are no parameters specified in the ExecSP TableValueFunction.");
}
}
}
IResultReader plan=Hbc.m(U,cef,this.E);
return plan;
}
static bool IsProcedureSource(SchemaRestrictions source) {
if (source!=null) {
UriResolver function=source.nR();
if (function!=null) {
if (function.tW()) {
return IsProcedureSource(function.l());
}
if (function.tm()) {
return true;
}
}
}
return false;
}
static bool IsFunctionSource(QueryOperation query) {
bool check=query.N()!=null;
if (check) {
SchemaRestrictions source=query.N();
UriResolver function=source.nR();
check = function!=null && function.tm();
if (check) {
return true;
}
}
return false;
}
internal protected int CacheState=0;
protected CacheableQueryBase() {
}
internal sealed class SchemaNameMatcher : NodeRewriter {
bool matched;
string schemaName;
public SchemaNameMatcher(string name) {
schemaName=name;
this.matched=false;
}
public bool WasSchemaMatched() {
bool result=this.matched;
return result;
}
protected override UriResolver MatchSchema(UriResolver node) {
bool differs=!StringUtil.HV(node.e(),schemaName);
if (!differs) {
this.matched=true;
}
UriResolver result=base.MatchSchema(node);
return result;
}
}
}
}
