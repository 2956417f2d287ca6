/*
 * Wraps a data source with a query execution layer. pF routes each command in one of three ways:
 * straight to the wrapped source, through a row-by-row rewrite for joined or subquery UPDATEs, or
 * through evaluation by TH. An evaluated command is pushed down through an rNA plan where possible
 * and otherwise run decomposed through rLs. The constructor needs a non-null wrapped source,
 * registers handlers on the connection and writes a cache size derived from connection properties
 * into the options. Transaction and metadata calls pass through protected virtual hooks that
 * forward to the wrapped source. Static members gated by cki keep a locked stack of traced
 * contexts and print enter, exit, plan and row dumps to the console.
 */
using System;
using System.Collections.Generic;
using ue230D;
namespace ue230D {
internal class rKv: rKx, ep {
public static bool ckh = false;
/// <summary>
/// Master switch for console tracing: every static trace helper returns at once while it is false,
/// and pF and rr only build trace strings when it is true.
/// </summary>
public static bool cki = false;
/// <summary>
/// Number of the context whose result C dumps as schema and rows on exit. Context numbers start at
/// 1, so the default 0 never matches and nothing is dumped.
/// </summary>
public static int B = 0;
/// <summary>
/// Stack of traced contexts, each entry holding the context text at index 0 and its number at index
/// 1. It is also the lock object for all trace output.
/// </summary>
public static Mtq<object[]> ckj = new Mtq<object[]>();
public static bool ckk = false;
public static bool c = false;
/// <summary>
/// Incremented under the ckj lock before each push, so the first traced context is number 1.
/// </summary>
private static int enterCounter = 0;
/// <summary>
/// Number of the last popped context; C pops nothing when the top entry carries this number again.
/// </summary>
private static int lastExitedContext = 0;
private ep dataSource;
private Ks connection;
/// <summary>
/// True when the wrapped source is itself an rKx; BG and pF then hand non-MLt statements down to
/// it.
/// </summary>
private bool innerIsExecModel;
private rbr options;
private static int instanceCounter;
public rKv(KW connection, ep dataSource): this(connection, dataSource, rbr.cko) {
 }
/// <summary>
/// Asserts that the source is non-null and is not this instance. It then registers the connection
/// handlers and sets up the cache size.
/// </summary>
public rKv(KW connection, ep dataSource, rbr options) {
this.connection=(Ks)connection;
this.dataSource = dataSource;
rdt.Q(this.dataSource != null, "You should pass data source instance to ExecModel c-tor");
rdt.Q(this.dataSource != this, "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");
innerIsExecModel = this.dataSource is rKx;
RegisterHandlers();
// Options must be assigned before InitPageSize, which writes the computed cache size into them.
this.options=options;
InitPageSize();
 }
public Ks Np()  {
Ks result=this.connection;
return result;
 }
private sealed class QueryKind {
/// <summary>
/// A query counts as direct when the enum from I().a() compares equal to Mcs.rJP.
/// </summary>
public static bool IsDirect(rOd query) {
bool result = ((System.Enum)query.I().a()).CompareTo((object)Mcs.rJP) == 0;
return result;
 }
 }
private rAq state = new rAq();
private int instanceId=instanceCounter++;
public MIM TH(rOd query)  {
// Prefers the wrapped source as evaluator when it implements Myv, otherwise uses the connection's
// dp().
Myv evaluator= (dataSource is Myv ? (Myv)dataSource:this.Np().dp());
long started=yrd.E();
MIM evaluation=evaluator.qr(query);
bool tracing= cki;
// The elapsed milliseconds come from yrd.E() readings taken before and after qr.
if (tracing) {
rOp level=evaluation.Aq();
string elapsed=string.Format(" (evaluated in {0} msec)",yrd.E()-started);
Console.Out.WriteLine("Evaluation result -> "+level+elapsed);
 }
return evaluation;
 }
public rbr NL()  {
rbr result=options;
return result;
 }
public ep NB()  {
ep result=this.Np().rW();
return result;
 }
public rbO Bi(Kc command, MLy statement, rOs parameters, rtA extra)  {
// Wraps the statement in a new rOd with 1 as second argument, keeping the original command,
// parameters and extra.
rbO result=new rbM(command, new rOd(statement, 1), parameters, extra);
return result;
 }
public virtual rdb BG(Mbt statement, rbz context, MLb table, MKv mode)  {
// Statements the inner exec model can handle go down to it; the rest get a local executor.
rdb result= UsesInnerExecModel(statement) ? ((rKx)dataSource).BG(statement, context, table, mode) : this.CreateExecutor(statement, context, table, mode);
return result;
 }
/// <summary>
/// Logs the query text at level 3 when the connection has a log. The text comes from U(), or from
/// the statement's ToString() when U() is null.
/// </summary>
public void TW(Kc command)  {
Ks conn=this.Np();
fe log=conn.rH();
if (log != null) {
string text=command.dW().I().U();
if (text==null) {
text=command.dW().I().K().ToString();
 }
string userConnection=conn.rG("_userconnection");
string message=zs.n("Executing query: [{0}]", text);
log.c(3, sf.d.E(userConnection), message);
 }
 }
/// <summary>
/// The mode property (id 81, default "Other") picks the source of the cache size. "Fixed" reads a
/// page size from property 57; "ConnectionString" parses the PageSize connection property. Both use
/// five times the page size, so a PageSize of 100 gives 500. Any other mode uses SQLEngineCacheSize
/// as is and never fails.
/// </summary>
private void InitPageSize()  {
string mode="Other";
mode = this.connection.Bz((MzH)81, mode);
int defaultSize=-1;
int pageSize;
int cacheSize;
bool required=true;
if (briroto.K(mode, "Fixed")) {
pageSize = this.connection.LB((MzH)57, defaultSize);
cacheSize = 5 * pageSize;
 }
else if (briroto.K(mode, "ConnectionString")) {
// The -1 default stays when the property is missing or unparsable. That gives a cache size of -5,
// and the check below then throws.
pageSize=defaultSize;
string value=this.connection.rG("PageSize");
if (value != null) {
try {
pageSize=int.Parse(value);
 }
catch (Exception ex) {
fe log=this.connection.rH();
if (log != null) {
rLM.E(2, "Wrong connection property 'PageSize' value: "+value+"["+ex.Message+"]", log);
 }
 }
 }
else {
fe log=this.connection.rH();
if (log != null) {
rLM.E(2,"Connection property 'PageSize' is not initialized",log);
 }
 }
cacheSize = 5 * pageSize;
 }
else {
int engineCacheSize=-1;
// In this mode a missing or bad value is allowed: -1 is passed to the options unchanged.
required=false;
string value=this.connection.rG("SQLEngineCacheSize");
if (value != null) {
try {
engineCacheSize=int.Parse(value);
 }
catch (Exception ex) {
fe log=this.connection.rH();
if (log != null) {
rLM.E(2, "Wrong connection property 'SQLEngineCacheSize' (default value will be used): "+value+"["+ex.Message+"]", log);
 }
 }
 }
cacheSize=engineCacheSize;
 }
// Only the Fixed and ConnectionString modes require a positive size.
if (cacheSize<=0 &&  required) {
throw new Exception("Page size is either wrong or not assigned.");
 }
options.m(cacheSize);
 }
private rdb CreateExecutor(Mbt statement, rbz context, MLb table, MKv mode)  {
// Distinct applies only in mode rNp and only for an MLs statement whose U() is true.
bool isDistinct=mode==MKv.rNp && statement is MLs &&((MLs)statement).U();
rdb result;
// Table statements (MLt) get an rcp built from the statement; everything else gets an rdc built
// from the target table. Both share this instance's state object.
if (statement is MLt) {
MLt tableStatement=(MLt)statement;
result = new rcp(dataSource, this, tableStatement, mode, state, isDistinct, context);
 }
else {
result = new rdc(dataSource, this, table, mode, state, isDistinct, context);
 }
return result;
 }
/// <summary>
/// Opens a traced context: numbers it, prints the Enter line and pushes [context, number] onto ckj.
/// Each caller pairs it with C in a finally block.
/// </summary>
public static void U(string context)  {
if (!cki) {
return;
 }
bool locked=false;
Mtq<object[]> sync=null;
try {
System.Threading.Monitor.Enter(sync = ckj,ref locked);
enterCounter++;
Console.Out.WriteLine(string.Format("<< Enter (IN) #{0} [{1}] >>",enterCounter,context));
ckj.Add(new object[] {context,enterCounter});
 }
finally {
if (locked) {
System.Threading.Monitor.Exit(sync);
 }
 }
 }
/// <summary>
/// Builds the per-instance trace header, naming either the first entry or the number of the context
/// currently on top of ckj.
/// </summary>
private string TracePrefix() {
bool locked=false;
if (!cki) {
return "";
 }
string prefix;
Mtq<object[]> sync=null;
try {
System.Threading.Monitor.Enter(sync = ckj,ref locked);
prefix = "Execmodel("+instanceId+" instance) "+(ckj.eT()==0?"[First entry]":" loop in [Context #"+((int)ckj.As(ckj.eT()-1)[1]).ToString()+"]")+" -> \n\t";
 }
finally {
if (locked) {
System.Threading.Monitor.Exit(sync);
 }
 }
return prefix;
 }
/// <summary>
/// Prints a message prefixed with the top context number, or with nothing when the stack is empty.
/// </summary>
public static void j(string message)  {
if (!cki) {
return;
 }
bool locked=false;
Mtq<object[]> sync=null;
try {
System.Threading.Monitor.Enter(sync = ckj,ref locked);
string prefix=ckj.eT()==0?"":"[Current context #"+((int)ckj.As(ckj.eT()-1)[1]).ToString()+"] ";
Console.Out.WriteLine(prefix+message);
 }
finally {
if (locked) {
System.Threading.Monitor.Exit(sync);
 }
 }
 }
/// <summary>
/// Prints the title followed by "name = value ," for each non-null parameter. It does nothing for a
/// null or empty parameter set.
/// </summary>
public static void U(rOs parameters, string title)  {
if (!cki || parameters==null || parameters.t()==0) {
return;
 }
bool locked=false;
Mtq<object[]> sync=null;
try {
System.Threading.Monitor.Enter(sync = ckj,ref locked);
string text=title;
Mbv<rOf> items=parameters.U();
try {
while (items.MoveNext()) {
rOf parameter=items.Current;
if (parameter!=null) {
text=string.Format("{0} {1} = {2} ,", text, parameter.y(), parameter.h());
 }
 }
 }
finally {
if (items!=null) {
((IDisposable)items).Dispose();
 }
 }
Console.Out.WriteLine(text+"\n");
 }
finally {
if (locked) {
System.Threading.Monitor.Exit(sync);
 }
 }
 }
/// <summary>
/// Closes the top traced context. It pops the entry and prints an exit line, or an exception line
/// when error is set. When the popped number equals B and no error occurred, it dumps the result's
/// schema and rows after releasing the lock.
/// </summary>
public static void C(Exception error, AO result)  {
if (!cki) {
return;
 }
bool locked=false;
Mtq<object[]> sync=null;
try {
System.Threading.Monitor.Enter(sync = ckj,ref locked);
if (ckj.eT()==0) {
return;
 }
object[] entry=ckj.As(ckj.eT()-1);
// The same context number twice in a row means it was already closed, so the stack is left as is.
if (lastExitedContext==(int)entry[1]) {
return;
 }
lastExitedContext=(int)entry[1];
ckj.RemoveAt(ckj.eT()-1);
if (error!=null) {
Console.Out.WriteLine(string.Format("<< Exception while Exit (OUT) and getting result of context #{0} [{1}] ({2})>> \n\t",entry[1],entry[0],error));
return;
 }
else {
Console.Out.WriteLine(string.Format("<< Exit (OUT) and getting result of context#{0} [{1}] >> \n\t",entry[1],entry[0]));
 }
if (entry==null || (int)entry[1]!=B) {
return;
 }
 }
finally {
if (locked) {
System.Threading.Monitor.Exit(sync);
 }
 }
// Runs outside the lock. v reads through the result by calling rA until it returns false.
Mze[] schema=result.re();
m(schema);
v(result);
 }
public static void m(Mze[] schema)  {
Console.Out.WriteLine("@@@@@@ Intermediate schema");
// Every column is written on a single line that starts with "#00000", showing Q()/Fo() and
// U()/FN() for each.
string line=string.Format("#{0:d5} ", 0);
for(int index=0; index<schema.Length; index++) {
line=string.Format("{0}| {1}.{2} ", line, schema[index].Q()+"("+schema[index].Fo()+")", schema[index].U()+"("+schema[index].FN()+")");
 }
Console.Out.WriteLine(line);
Console.Out.WriteLine("\n\t");
 }
/// <summary>
/// Prints each remaining row as "#00001|v1|v2…", numbering from 1 and showing null cells as
/// &lt;NULL&gt;.
/// </summary>
public static void v(AO rows)  {
Mze[] schema=rows.re();
Console.Out.WriteLine("@@@@@@ Intermediate data");
try {
int rowNumber=0;
while (rows.rA()) {
string line=string.Format("#{0:d5} ", ++rowNumber);
for(int column=0; column<schema.Length; column++) {
object value=rows.rL(column);
line=string.Format("{0}|{1}", line, value==null?"<NULL>":value);
 }
Console.Out.WriteLine(line);
 }
 }
catch (Exception ex) {
// Any read failure is rethrown as a plain Exception that keeps only the original message; the
// footer still prints through finally.
throw new Exception("[Tracing info] Getting result set while tracing has been interrupted by exception: "+ex.Message);
 }
finally {
Console.Out.WriteLine("@@@@@@ \n\t");
 }
 }
/// <summary>
/// Runs the command through a new rLs bound to this instance, using the given plan. The trace
/// context is opened before execution and closed in finally, so failures are traced too. The
/// context is marked as distinct when the projection reports U().
/// </summary>
private AO ExecuteDecomposed(rbO command, int maxRows, rNA plan, string trace)  {
rLs result=new rLs(this);
Exception failure=null;
try {
bool distinct=command.dW()!=null && command.dW().I()!=null && command.dW().I().E()!=null && command.dW().I().E().U();
U(distinct?" ++ distinct projection ++ "+trace:trace);
result.l(command, maxRows, plan);
 }
catch (Exception ex) {
failure=ex;
throw;
 }
finally {
C(failure, (AO)result);
 }
return result;
 }
/// <summary>
/// Sends a prepared UPDATE command to the top data access from NB(), logging and tracing it first.
/// </summary>
private AO ExecuteUpdateAtTop(Kc command, rOs parameters, int maxRows)  {
AO result=null;
Exception failure=null;
try {
TW(command);
U("UPDATE pushed to the top data access ->\t"+command.dW().I().TK()+"\n");
result=NB().pF(command, parameters, maxRows);
 }
catch (Exception ex) {
failure=ex;
throw;
 }
finally {
C(failure, result);
 }
return result;
 }
/// <summary>
/// Runs an UPDATE whose SET values are columns, McI values or single-column subqueries. Subquery
/// values are resolved first. Without joins, the statement is rewritten and run once. With joins,
/// the matching rows are selected and one parameterized UPDATE is issued per row.
/// </summary>
private AO ExecuteJoinedUpdate(Kc command, MLq update, rOs parameters, int maxRows)  {
MLb target=update.eH();
Mbq<MLb> joins=update.U();
Mbq<MHM> columns=update.eW();
Mbq<MHM> values=new Mbq<MHM>();
MLJ[] subqueries=new MLJ[columns.t()];
for(int index=0; index<columns.t(); index++) {
MHM column=columns.S(index);
MHO value=column.FB();
// Column references are kept as they are, McI values are wrapped in MHt, and subquery slots get a
// null placeholder that ResolveSubqueryValues fills in.
if (value is MHM) {
subqueries[index]=null;
values.Add((MHM)column.FB());
 }
else if (value is McI) {
values.Add(new MHt((McI)value));
 }
else if (value is MLK) {
MLs subquery=((MLK)value).y();
// Only MLJ subqueries that are not MLA are accepted; any other assigned expression throws.
if (subquery is MLJ && !(subquery is MLA)) {
subqueries[index]=(MLJ)subquery;
values.Add(null);
 }
else {
throw new System.Exception("Expression cannot be assigned in UPDATE statement");
 }
 }
else {
throw new System.Exception("Expression cannot be assigned in UPDATE statement");
 }
 }
ep topAccess=NB();
values=this.ResolveSubqueryValues(values, subqueries, parameters);
if (joins==null || joins.t()==0) {
// Works on the copy from es(), replacing each assignment whose resolved value is not the original
// column object with an MNO built from the original column's parts and the value's Fd().
update=(MLq)update.es();
Mbq<MHM> assignments=update.eW();
for(int index=0; index<columns.t(); index++) {
MHM original=columns.S(index);
if (columns.S(index)!=values.S(index)) {
assignments.a(index, new MNO(original.Fp(), original.I(), original.l(), values.S(index).Fd()));
 }
 }
update.cr(assignments);
return this.ExecuteUpdateAtTop(BW(new rOd(new MLy(update), 1)), parameters, maxRows);
 }
else {
// The select list is the SET values plus an item built from the target table. Select columns at
// positions below the SET count feed the SET clause; the rest feed the WHERE clause.
values.Add(new McW(target));
var selectQuery=new MLJ(update.l());
selectQuery.cr(values);
selectQuery.cd(update.ek());
selectQuery.E(joins);
selectQuery.g(update.O());
var statement= new MLy(selectQuery);
MLy.m(statement, this.connection, this.connection.dr());
rbO selectCommand=Bi(command, statement, parameters, null);
var rows= NB().pF(selectCommand, parameters, 0);
yyA updateText=new yyA("UPDATE ");
Mbb formatter=Mbb.Q();
updateText.sY(formatter.WF(target)).sY(" SET ");
rOs rowParameters=new rOs();
var schema=rows.re();
// Every select column gets a parameter named by its 1-based position. Only the first columns.t()
// appear in SET, giving for example "UPDATE t SET [a]=@1, [b]=@2".
for(var col=0; col<schema.Length; col++) {
string name=(col+1).ToString();
rOf parameter=new rOf(name, schema[col].O(), null);
rowParameters.Add(parameter);
if (col<columns.t()) {
if (col>0) {
updateText.sY(", ");
 }
updateText.sY("[").sY(columns.S(col).I()).sY("]");
updateText.sY("=@").sY(name);
 }
 }
int affected=0;
// The same rowParameters are refilled for every row. With two SET columns and four select columns,
// each row adds "WHERE [c]=@3 AND [d]=@4", using "IS NULL" instead for null cells.
while (rows.rA()) {
var rowText= new yyA().sY(updateText).sY(" WHERE ");
for(var col=0; col<schema.Length; col++) {
rOf parameter=((Mbq<rOf>)rowParameters).S(col);
var cell=rows.rL(col);
parameter.U(cell);
if (col<columns.t()) {
continue;
 }
// The first WHERE column sits at position columns.t() and gets no AND before it.
if (col>columns.t()) {
rowText.sY(" AND ");
 }
rowText.sY("[").sY(schema[col].U()).sY("]");
if (cell==null) {
rowText.sY(" IS NULL");
 }
else {
rowText.sY("=@").sY(parameter.y());
 }
 }
var rowCommand=Bi(command, MLy.m(rowText.ToString()), parameters, null);
var result=this.ExecuteUpdateAtTop((Kc)rowCommand, rowParameters, maxRows);
// The returned count is the sum of rT() over all per-row updates.
affected+=result.rT();
 }
return new rKz(affected);
 }
 }
/// <summary>
/// Replaces each non-null subquery slot in values with the scalar the subquery returns. Each
/// subquery must have one select column and return exactly one row; the list is changed in place
/// and returned.
/// </summary>
private Mbq<MHM> ResolveSubqueryValues(Mbq<MHM> values, MLJ[] subqueries, rOs parameters)  {
for(int index=0; index<subqueries.Length; index++) {
MLJ subquery=subqueries[index];
if (subquery==null) {
continue;
 }
if (subquery.eW().t()!=1) {
throw new Exception("Multiple values cannot be assigned in the SET clause");
 }
ep source=NB();
AO result=source.pF(BW(new rOd(new MLy(subquery), 1)), parameters, 0);
result.rB(-1);
if (!result.rA()) {
throw new Exception("Result of the SELECT query in the SET clause is empty.");
 }
MHt scalar=new MHt(new McI(new Mcy(result.re()[0].O(), result.rL(0), null)));
// A second row means the value is not scalar.
if (result.rA()) {
throw new Exception("Result of the SELECT query is not scalar value in the SET clause.");
 }
values.a(index, scalar);
 }
Mbq<MHM> resolved=values;
return resolved;
 }
/// <summary>
/// In recursive mode the command is always decomposed locally, re-evaluating first unless an rLu
/// projection's g() says not to. Otherwise the query must be direct and is sent whole to the top
/// data access with its own parameters.
/// </summary>
public AO rr(rbO command, int maxRows, bool recursive)  {
if (recursive) {
rOd query=command.dW();
rNA plan=new rNA(query.I().K(), this.Np(), options);
bool reevaluate=true;
if (query.I().E() is rLu) {
reevaluate = ((rLu)query.I().E()).g();
 }
if (reevaluate) {
MIM evaluation=TH(query);
plan.m(evaluation, true);
v(evaluation, plan.C());
 }
return ExecuteDecomposed(command, maxRows, plan, cki? TracePrefix()+"Direct recursion" + (reevaluate?"":" (re-evaluation bypassed)"):null);
 }
if (!rKv.QueryKind.IsDirect(command.dW())) {
throw new Exception("Provider doesn't support query: "+Mbb.Q().Wm(command.dW().I().K()));
 }
if (cki) {
j("*** Executing via IDataAccess chain top entry *** -> \n\t"+command.dW().I().K().ToString());
 }
TW(command);
ep source=NB();
U(command.dk(),"Pushed parameters: ");
AO result=source.pF(command, command.dk(), maxRows);
return result;
 }
public virtual void Br()  {
dataSource.Br();
 }
public virtual void Bd()  {
dataSource.Bd();
 }
public virtual ep pz()  {
ep result=dataSource;
return result;
 }
/// <summary>
/// Routing order: passthrough first; then direct queries not handled by an inner exec model, which
/// run on the wrapped source or through the joined-UPDATE path; then evaluation. Evaluation can
/// bypass to the wrapped source, try a pushed plan, or decompose.
/// </summary>
public AO pF(Kc command, rOs parameters, int maxRows)  {
rOd query=command.dW();
bool passthrough;
// Passthrough comes from wk() when the connection is an Le, otherwise from the QueryPassthrough
// property, which defaults to false.
if (this.connection is Le) {
passthrough = ((Le)this.connection).wk();
 }
else {
passthrough = pd.Ak(this.connection.rG("QueryPassthrough"), false);
 }
if (passthrough) {
return dataSource.pF(command, parameters, maxRows);
 }
if (rKv.QueryKind.IsDirect(query) && !UsesInnerExecModel(query.I().K())) {
if (dataSource==null) {
throw new Exception("Provider doesn't support query: "+query.I().U());
 }
Mbt statement=query.I().K();
if (statement is MLq) {
MLq update=(MLq)statement;
Mbq<MLb> joins=update.U();
// UPDATEs with joins or with a subquery in SET take the row-by-row path; plain UPDATEs go to the
// wrapped source unchanged.
bool complex=joins != null && joins.t()>0 || HasSubqueryInSet(update);
if (complex) {
AO result=null;
Exception failure=null;
try {
U("Joined UPDATE or UPDATE with SELECT queries in the SET is being executed ->\n\t"+update+"\n");
result=this.ExecuteJoinedUpdate(command, update, parameters, maxRows);
 }
catch (Exception ex) {
failure=ex;
throw;
 }
finally {
C(failure, result);
 }
return result;
 }
 }
return dataSource.pF(command, parameters, maxRows);
 }
string trace=null;
if (cki) {
trace = this.TracePrefix()+query.I().K().ToString();
Console.Out.WriteLine(trace);
 }
MLs projection=query.I().E();
if (projection==null) {
// A query without a projection carries its parse error in caz; that error is thrown, or a generic
// one when it is null.
Exception error=query.I().caz;
if (error==null) {
error=new Exception("Wrong query object");
 }
throw error;
 }
R().Q();
rNA plan=new rNA(projection, this.Np(), options);
// An rbO whose Nd() is true skips evaluation and goes straight to decomposition.
bool forceDecompose=command is rbO && ((rbO)command).Nd();
rbO executable=null;
if (!forceDecompose && dataSource!=null) {
MIM evaluation=TH(query);
rOp level=evaluation.Aq();
switch (level) {
// Level rOr lets the wrapped source run the whole query; only the projection's row limit is
// applied afterward.
case rOp.rOr: {
AO result=null;
Exception failure=null;
try {
U("Execmodel bypassed ->\n\t"+projection);
result=dataSource.pF(command, parameters, maxRows);
result=this.ApplyRowLimit(command, result);
 }
catch (Exception ex) {
failure=ex;
throw;
 }
finally {
C(failure, result);
 }
return result;
 }
case rOp.rOu: {
// rOu builds the plan with false as second argument; every other level uses true.
plan.m(evaluation, false);
break;
 }
default: {
plan.m(evaluation, true);
break;
 }
 }
v(evaluation, plan.C());
executable=command is rbO ? (rbO)command : Bi(command, command.dW().I(), parameters, null);
AO pushed=plan.O(executable, maxRows, (rKx)this, this.connection);
// A null result from the plan means it could not push the query, so it falls through to
// decomposition.
if (pushed!=null) {
return pushed;
 }
 }
else {
executable=command is rbO ? (rbO)command : Bi(command, command.dW().I(), parameters, null);
 }
return ExecuteDecomposed(executable, maxRows, plan, cki ? "Decompose and execute evaluated query ->\n\t"+projection:null);
 }
/// <summary>
/// Wraps the rows so that at most the projection's t() rows are returned, using rHe for MOy results
/// and rHp otherwise. A negative limit returns the rows as they are.
/// </summary>
private AO ApplyRowLimit(Kc command, AO rows)  {
MLs projection=command.dW().I().E();
if (projection==null) {
return rows;
 }
int limit=projection.t();
if (limit<0) {
return rows;
 }
return rows is MOy ? new rHe((MOy)rows,limit) : new rHp(rows,limit);
 }
/// <summary>
/// Uses the same test as ExecuteJoinedUpdate for a SET value that is an MLJ subquery and not MLA.
/// </summary>
private bool HasSubqueryInSet(MLq update)  {
Mbv<MHM> columns=update.eW().U();
try {
bool found;
while (columns.MoveNext()) {
MHM column=columns.Current;
if (column.FB() is MLK && ((MLK)column.FB()).y() is MLJ && !(((MLK)column.FB()).y() is MLA)) {
found=true;
return found;
 }
 }
 }
finally {
if (columns!=null) {
((IDisposable)columns).Dispose();
 }
 }
return false;
 }
/// <summary>
/// Prints the push level and what could not be pushed, either per level from Ae() or as one flat
/// element list from Ac() when Ae() is null.
/// </summary>
public static void v(MIM evaluation, rOr level)  {
if (!cki) {
return;
 }
Console.Out.WriteLine("Pushing level -> "+level);
rtH<rOr, Mtq<object>> unsupported=evaluation.Ae();
if (unsupported==null) {
Console.Out.Write("Unsupported");
TraceElements(evaluation.Ac());
 }
else {
TraceUnsupported(unsupported);
 }
 }
private static void TraceElements(Mtq<object> elements)  {
if (elements==null || elements.eT()==0) {
return;
 }
Mbb formatter=Mbb.Q();
yyA text=new yyA("\telements:\n");
// Duplicate elements, judged by the HashSet's equality, are printed once.
System.Collections.Generic.HashSet<object> seen=new System.Collections.Generic.HashSet<object>();
yyM<object> items=elements.l();
try {
while (items.MoveNext()) {
object item=items.Current;
if (seen.Contains(item)) {
continue;
 }
seen.Add(item);
if (item is MHe) {
text.sY("\t\tSqlCriteria: ").sY(formatter.Wq((MHe)item));
 }
else if (item is MHs) {
text.sY("\t\tSqlCondition: ").sY(formatter.Wq((MHs)item));
 }
else if (item is MHM) {
text.sY("\t\tSqlColumn: ").sY(formatter.Wq((MHM)item));
 }
else if (item is MLb) {
text.sY("\t\tSqlTable: ").sY(formatter.WF((MLb)item));
 }
else if (item==MIO.bqk) {
text.sY("\t\tWHERE (partial only)");
 }
else if (item==MIO.K) {
text.sY("\t\tGROUP BY (partial)");
 }
else if (item is MNf) {
text.sY("\t\tSqlJoin: ").sY(formatter.Wq(((MNf)item).Q()));
 }
else {
text.sY("\t\t ").sY(item);
 }
text.sY("\n");
 }
 }
finally {
if (items!=null) {
((IDisposable)items).Dispose();
 }
 }
Console.Out.Write(text.ToString());
 }
private static void TraceUnsupported(rtH<rOr, Mtq<object>> unsupported)  {
if (unsupported==null || unsupported.E()==0) {
return;
 }
foreach (object key in unsupported.g()) {
rOr level = (rOr)key;
Console.Out.WriteLine("Unsupported '"+level+"'");
TraceElements(unsupported.j(level));
 }
 }
/// <summary>
/// Table statements are always executed here, even when the wrapped source is an exec model.
/// </summary>
private bool UsesInnerExecModel(Mbt statement)  {
bool result = innerIsExecModel && !(statement is MLt);
return result;
 }
/// <summary>
/// Does nothing without a connection; otherwise registers seventeen handler instances on it through
/// rA.
/// </summary>
private void RegisterHandlers()  {
if (this.connection == null) {
return;
 }
this.connection.rA(new rKr());
this.connection.rA(new rKy());
this.connection.rA(new rKg());
this.connection.rA(new rKW());
this.connection.rA(new rKf());
this.connection.rA(new rKs());
this.connection.rA(new rKp());
this.connection.rA(new rKe());
this.connection.rA(new rKI());
this.connection.rA(new rKJ());
this.connection.rA(new rKA());
this.connection.rA(new rKt());
this.connection.rA(new rKd());
this.connection.rA(new rKK());
this.connection.rA(new rKb());
this.connection.rA(new rKH());
this.connection.rA(new rKN());
 }
/// <summary>
/// Uses the command the wrapped source builds when it returns one, otherwise a new Ku for this
/// connection.
/// </summary>
public Kc BW(rOd query)  {
Kc inner= (dataSource == null ? null : dataSource.BW(query));
Kc result;
if (inner != null) {
result = inner;
 }
else {
result = new Ku(this.Np(), query);
 }
return result;
 }
public rOg Bk(Kc command)  {
rOg result=null;
return result;
 }
public Mzp[] BB()  {
Mzp[] result=h();
return result;
 }
public rOe[] BH(string name)  {
rOe[] result=this.O(name);
return result;
 }
public void BL()  {
b();
 }
public bool Bp()  {
bool result=this.f();
return result;
 }
public void BY(bool autoCommit)  {
a(autoCommit);
 }
public void Bi()  {
P();
 }
public void Bq()  {
a();
 }
public void BA()  {
this.j();
 }
public int BM()  {
int result=this.U();
return result;
 }
public void BX(int level)  {
b(level);
 }
public void BG()  {
 }
public rOb[] e(string catalog, string schema, string table, string[] types)  {
rOb[] result=P(catalog, schema, table, types);
return result;
 }
public Mze[] F(string catalog, string schema, string table, string column)  {
Mze[] result;
// When rKO.U accepts the table name, the columns come from rKO.y()'s schema instead of the wrapped
// source.
if (rKO.U(table)) {
result = rKO.y().re();
 }
else {
result = this.j(catalog, schema, table, column);
 }
return result;
 }
public rOW[] pq(string catalog, string schema, string table)  {
rOW[] result=g(catalog, schema, table);
return result;
 }
public MzN[] T(string catalog, string schema, string table, int kind)  {
MzN[] result=w(catalog, schema, table, kind);
return result;
 }
public Mzq[] pA(string catalog, string schema, string table)  {
Mzq[] result=x(catalog, schema, table);
return result;
 }
public rOA[] pc(string catalog, string schema, string procedure)  {
rOA[] result=n(catalog, schema, procedure);
return result;
 }
public rOt[] pe(string catalog, string schema, string procedure)  {
rOt[] result=h(catalog, schema, procedure);
return result;
 }
public void BJ(Kc command)  {
// The wrapped source gets the call only when it exists and options.Z() is true; otherwise this
// instance's own state handles it through U().
if (dataSource==null || !options.Z()) {
R().U();
 }
else {
dataSource.BJ(command);
 }
 }
protected rAq R()  {
rAq result=state;
return result;
 }
/// <summary>
/// Default hooks forward to the wrapped source after asserting it is non-null; subclasses without a
/// wrapped source must override them.
/// </summary>
protected virtual bool f()  {
rdt.Q(dataSource!=null, "You should override the method: onGetAutoCommit");
bool result=dataSource.Bp();
return result;
 }
protected virtual void a(bool autoCommit)  {
rdt.Q(dataSource!=null, "You should override the method: onSetAutoCommit");
dataSource.BY(autoCommit);
 }
protected virtual void P()  {
rdt.Q(dataSource!=null, "You should override the method: onBeginTransaction");
dataSource.Bi();
 }
protected virtual void a()  {
rdt.Q(dataSource!=null, "You should override the method: onCommitTransaction");
dataSource.Bq();
 }
protected virtual void j()  {
rdt.Q(dataSource!=null, "You should override the method: onRollbackTransaction");
dataSource.BA();
 }
protected virtual int U()  {
rdt.Q(dataSource!=null, "You should override the method: onGetIsolationLevel");
int result=dataSource.BM();
return result;
 }
protected virtual void b(int level)  {
rdt.Q(dataSource!=null, "You should override the method: onSetIsolationLevel");
dataSource.BX(level);
 }
protected virtual rOb[] P(string catalog, string schema, string table, string[] types)  {
rdt.Q(dataSource!=null, "You should override the method: onGetTables");
rOb[] result=dataSource.e(catalog, schema, table, types);
return result;
 }
protected virtual Mze[] j(string catalog, string schema, string table, string column)  {
rdt.Q(dataSource!=null, "You should override the method: onGetColumns");
Mze[] result=dataSource.F(catalog, schema, table, column);
return result;
 }
protected virtual rOW[] g(string catalog, string schema, string table)  {
rdt.Q(dataSource!=null, "You should override the method: getPrimaryKeys");
rOW[] result=dataSource.pq(catalog, schema, table);
return result;
 }
protected MzN[] w(string catalog, string schema, string table, int kind)  {
rdt.Q(dataSource!=null, "You should override the method: getForeignKeys");
MzN[] result=dataSource.T(catalog, schema, table, kind);
return result;
 }
protected Mzq[] x(string catalog, string schema, string table)  {
rdt.Q(dataSource!=null, "You should override the method: onGetIndexes");
Mzq[] result=dataSource.pA(catalog, schema, table);
return result;
 }
protected virtual rOA[] n(string catalog, string schema, string procedure)  {
rdt.Q(dataSource!=null, "You should override the method: onGetProcedures");
rOA[] result=dataSource.pc(catalog, schema, procedure);
return result;
 }
protected virtual rOt[] h(string catalog, string schema, string procedure)  {
rdt.Q(dataSource!=null, "You should override the method: onGetProcedureParameters");
rOt[] result=dataSource.pe(catalog, schema, procedure);
return result;
 }
/// <summary>
/// These three forward without the non-null assertion the hooks above use.
/// </summary>
public virtual Mzp[] h()  {
Mzp[] result=dataSource.BB();
return result;
 }
public virtual rOe[] O(string name)  {
rOe[] result=dataSource.BH(name);
return result;
 }
public virtual void b()  {
dataSource.BL();
 }
 }
}
