/*
 * Runs SQL and related server work through several cooperating pieces. TSH learns a result's shape
 * by inlining parameters with TSS, declaring the SQL as a cursor inside BEGIN/COMMIT and fetching
 * zero or one row. TSq stages files through TfR transfers: it either waits for each upload or
 * queues it under a lock until Lx drains the uploads for an owner. TSp is the countdown latch
 * those transfers signal; o blocks on it and turns a recorded error into an exception. TSJ drives
 * a request/response loop over a Teg stream, sending chained requests as one write and letting
 * each subclass pick the next request from every response.
 */
using System;using System.Data;using System.Data.Common;using System.Diagnostics;using System.Collections.Generic;using System.Data.SqlTypes;using System.Threading;using System.Runtime.InteropServices;using System.Runtime.CompilerServices;using System.Text;using System.Security.Cryptography;using System.Collections;using System.Linq;using System.Globalization;using System.Transactions;using System.Reflection;using System.Threading.Tasks;using System.IO;using System.IO.Compression;using System.Text.RegularExpressions;using System.ComponentModel;using frp230P;namespace frp230P{internal class TSH: TSM
{
/// <summary>
/// Parameters are inlined into the text before wrapping, because the cursor statements are later
/// run with an empty IyT. A fetchMode of 2 fetches zero rows; any other value fetches one row.
/// </summary>
public Wf Dt(TSN connection, Tpy command, IyT parameters, int fetchMode)
{
string sql=command.sA().a();
if(parameters.V()>0)
{
// The SQL is parsed, rewritten and re-serialised only when there are parameters; otherwise the
// command text is used unchanged.
TSS rewriter=new TSS(connection,parameters);
SI context=new ElbeVel();
xgf statement=xgf.p(sql,context);
rewriter.HP(statement);
xSW writer=xSW.S(context);
writer.h(statement.T());
sql=writer.p();
}
// The cursor is declared inside this explicit transaction. COMMIT ends it on success, and ROLLBACK
// ends it on any exception before the exception is rethrown unchanged.
connection.oT("BEGIN");
try
{
TTK builder=new TTK("DECLARE __cdataschemaonly CURSOR FOR (").tA(sql).tA(")");
connection.oT(builder.ToString());
// After I(0), the same builder assembles the FETCH text; with mode 2 it reads FETCH FORWARD 0 FROM
// __cdataschemaonly;
builder.I(0);
builder.tA("FETCH ").tA((fetchMode==2?"FORWARD 0":"FORWARD 1")).tA(" FROM __cdataschemaonly;");
sql=builder.ToString();
Wf result=connection.m((TSK)(connection),command,sql,new IyT(),fetchMode,true);
connection.oT("COMMIT");
return result;
}
catch
{
connection.oT("ROLLBACK");
throw;
}
}}
/// <summary>
/// Tree visitor that replaces parameter references in the parsed statement with the values held in
/// the collection.
/// </summary>
internal sealed class TSS: WB
{
public TSS(TSN connection,IyT parameters)
{
this.connection=connection;
this.parameters=parameters;
}
/// <summary>
/// Nodes that xvx.o rejects go to the base visitor. Otherwise the name is compared with each
/// parameter through NW.ub, and the first match wins; with no match the node is returned unchanged.
/// </summary>
protected override xSJ HH(xSJ node)
{
if(!xvx.o(node))
return base.HH(node);
string name=((xpZ)(node)).h();
// Names starting with @ pass through TTa.F(name,1) before comparison, so the stored parameter name
// is matched without that prefix.
if(!NW.CL(name)&&name.StartsWith("@"))
name=TTa.F(name,1);
xSp<IyI> items=parameters.Y();
try
{
while(items.MoveNext()){
IyI parameter=items.get_Current();
if(NW.ub(parameter.d(),name))
{
object value=parameter.r();
// Values accepted by TSN.T become a text node of kind 2, with single quotes doubled after
// rendering; for example, it's becomes it''s. Other values become a value node carrying the
// parameter's k() type.
if(TSN.T(value))
{
string literal=this.connection.N(value,((TTK)(null)));
literal=literal.Replace("'","''");
return new xpZ((xey)2,literal);
}
return new xpZ(new xpf(parameter.k(),value,((IyR)(null))));
}
}
}
finally
{
// The enumerator is disposed even when a match returns early from inside the loop.
if (items != null)
{
((IDisposable)items).Dispose();
}
}
return node;
}
private TSN connection;
private IyT parameters;
}internal class TSq: TSu
{
/// <summary>
/// Set by AE; CreateTransfer reads settings from it, so AE must run before Dq or LO.
/// </summary>
private TSB connection;
/// <summary>
/// Blocks on the latch until the transfer signals completion or an error. The console lines appear
/// only while the static flag s is true.
/// </summary>
public static void w(TSp progress,string description)
{
if((s))
Console.Out.WriteLine("Wait for "+description);
progress.o();
if((s))
Console.Out.WriteLine("Completed: "+description);
}
/// <summary>
/// Builds a transfer for one path from the AWSRegion, AWSAccessKey and AWSSecretKey settings plus
/// two values taken from the connection.
/// </summary>
private TfR CreateTransfer(string path)
{
Ha settings=connection.ID();
Tfg options=new Tfg();
options.H=connection.T();
options.c=settings.HR("AWSRegion");
options.r=settings.HR("AWSAccessKey");
options.M=settings.HR("AWSSecretKey");
options.f=path;
options.L=connection.S();
TfR transfer=TfR.k(options,settings);
return transfer;
}
public TSu Cs()
{
// The new stager has its own empty queue and no connection, so AE is needed before use.
TSu stager=new TSq();
return stager;
}
public THv AZ(Tpy command)
{
THv writer=new TSy(command);
return writer;
}
public void AE(TSB connection)
{
this.connection=connection;
}
/// <summary>
/// When deferred, the transfer and its latch are queued under syncRoot, tagged with owner. Setting
/// release to false keeps the finally block from releasing a transfer that Lx will wait on later.
/// Otherwise the call waits here, and the transfer is released on every exit.
/// </summary>
public void Dq(TSo owner,string path,ILa source,bool deferred)
{
if((s))
Console.Out.WriteLine("Staging: "+path);
bool release=true;
TfR transfer=CreateTransfer(path);
// A count of 1 means a single Ci or CZ call ends the wait.
TSp progress=new TSp(1,connection);
try
{
transfer.w(progress);
transfer.I(source);
transfer.vv();
string description="uploading "+path;
if(deferred)
{
bool locked=false;
try
{
System.Threading.Monitor.Enter(this.syncRoot, ref locked);
pending.G(new TSq.Upload(owner,transfer,progress,description));
}
finally
{
if (locked) 
{
System.Threading.Monitor.Exit(this.syncRoot);
}
}
release=false;
return;
}
w(progress,description);
}
finally
{
if(release)
transfer.I();
}
}
/// <summary>
/// Deletes at path and waits synchronously; the transfer is released even when the wait throws.
/// </summary>
public void LO(string path)
{
if((s))
Console.Out.WriteLine("Cleaning: "+path);
TfR transfer=CreateTransfer(path);
try
{
TSp progress=new TSp(1,connection);
transfer.w(progress);
transfer.vi();
progress.o();
}
finally
{
transfer.I();
}
}
/// <summary>
/// Waits for all queued uploads when owner.CC() is true, otherwise only for those tagged with this
/// owner; the rest are requeued in their original order. Holding syncRoot throughout blocks
/// concurrent deferred Dq calls.
/// </summary>
public void Lx(TSo owner)
{
bool all=owner.CC();
TTy<TSq.Upload> remaining=new TTy<TSq.Upload>();
object lockObject=null;
bool locked=false;
try
{
System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref locked);
try
{
while(pending.J()>0)
{
TSq.Upload upload=pending.o();
// Owners are compared by reference, so an equal but distinct owner object does not match.
if(all||(object)(upload.l())==(object)(owner))
{
// k throws if the upload failed, which ends the loop; that upload has already been released by k
// and is not requeued.
upload.k();
continue;
}
remaining.G(upload);
}
}
finally
{
// Uploads not yet reached are kept with the remaining ones.
while(pending.J()>0)
remaining.G(pending.o());
pending=remaining;
} }
finally
{
if (locked) 
{
System.Threading.Monitor.Exit(lockObject);
}
}
}
private TTy<TSq.Upload> pending=new TTy<TSq.Upload>();
private object syncRoot=new object();
/// <summary>
/// Static switch for console tracing, shared by every instance.
/// </summary>
public static bool s=false;
/// <summary>
/// A queued deferred upload. k acts only once, because it nulls transfer after releasing it.
/// </summary>
private sealed class Upload
{
public Upload(TSo owner,TfR transfer,TSp progress,string description)
{
this.transfer=transfer;
this.progress=progress;
this.description=description;
this.owner=owner;
}
public void k()
{
if(this.transfer==null)
return;
try
{
TSq.w(progress,description);
}
finally
{
this.transfer.I();
this.transfer=null;
progress=null;
}
}
public TSo l()
{
return owner;
}
private TfR transfer;
private TSp progress;
private string description;
private TSo owner;
}
}internal class TSp: TSg
{
/// <summary>
/// count is how many Ci or CZ calls must arrive before waiters in o are released.
/// </summary>
public TSp(int count,TSN connection)
{
this.remaining=count;
this.connection=connection;
}
public void Cv()
{
}
public void Ci()
{
bool locked=false;
object lockObject=null;
try
{
System.Threading.Monitor.Enter(lockObject = this.sync, ref locked);
// Decrements under the lock. At zero or below it sets completed and calls Tvg.I on sync for the
// waiters in o.
remaining--;
if(remaining<=0)
{
completed=true;
Tvg.I(this.sync);
}}
finally
{
if (locked) 
{
System.Threading.Monitor.Exit(lockObject);
}
}}
public void Lf(Exception exception)
{
bool locked=false;
object lockObject=null;
try
{
System.Threading.Monitor.Enter(lockObject = this.sync, ref locked);
// A null exception or a null message falls back to fixed text, so error is non-null afterwards,
// which ends any wait in o.
error=(exception==null?null:exception.Message);
if(error==null)
error="Unrecognized AWS S3 issue while uploading";
}
finally
{
if (locked) 
{
System.Threading.Monitor.Exit(lockObject);
}
}
}
public void LH(Exception exception)
{
bool locked=false;
object lockObject=null;
try
{
System.Threading.Monitor.Enter(lockObject = this.sync, ref locked);
error=(exception==null?null:exception.Message);
if(error==null)
error="Unrecognized AWS S3 issue while delete";
}
finally
{
if (locked) 
{
System.Threading.Monitor.Exit(lockObject);
}
}
}
public void CE()
{
}
public void CZ()
{
bool locked=false;
object lockObject=null;
try
{
System.Threading.Monitor.Enter(lockObject = this.sync, ref locked);
remaining--;
if(remaining<=0)
{
completed=true;
Tvg.I(this.sync);
}}
finally
{
if (locked) 
{
System.Threading.Monitor.Exit(lockObject);
}
}}
/// <summary>
/// Loops on Tvg.r(sync,1), rechecking both flags on each pass. After leaving the lock it throws if
/// an error was recorded, so an error wins even when completion was also signalled.
/// </summary>
public void o()
{
object lockObject=null;
bool locked=false;
try
{
System.Threading.Monitor.Enter(lockObject = this.sync, ref locked);
while((!(completed))&&error==null)
{
Tvg.r(this.sync,1);
}
}
finally
{
if (locked) 
{
System.Threading.Monitor.Exit(lockObject);
}
}
if(error!=null)
throw new Exception(error);
}
private int remaining;
private TSN connection;
private string error;
private bool completed;
private object sync=new object();
}internal abstract class TSJ<TSv>: TSe where TSv:TvR
{
/// <summary>
/// context and channel are set by m(context, stream), which must run before o, l or any member that
/// passes context to the hooks.
/// </summary>
private TSv context;
private Teg channel;
/// <summary>
/// PD picks the next request from the last request and its response; returning null ends the loop
/// in o.
/// </summary>
protected internal abstract Tqq PD(TSv context,Tqq request,Tev response);
protected internal abstract Tqq LP(TSv context);
public Teg N()
{
return this.channel;
}
/// <summary>
/// Batches first plus every request chained after it by RU, sends them, then reads one response,
/// shows it to RK and asks PD for the next request, until PD returns null. A Tgd or TqJ ends the
/// loop without reading, and a TgW gets an empty TJo instead of a server reply.
/// </summary>
internal void o(Tqq first,Teg stream)
{
Tqq request=first;
while((request!=null)){
this.batch.Add(request);
Tqq next=NextRequest(request);
while((next!=null)){
request=next;
this.batch.Add(request);
next=NextRequest(request);

}
Send(this.batch,stream);
this.batch.Clear();
// request now holds the last request of the batch, because the inner loop advanced it.
if (typeof(Tgd).IsAssignableFrom(request.GetType()) || typeof(TqJ).IsAssignableFrom(request.GetType()))
{
break;
}
if ((typeof(TgW).IsAssignableFrom(request.GetType()))){request=HandleResponse(request,new TJo());}
else{Tev response=Receive(stream);Notify(response);
request=HandleResponse(request,response);}

}}
private Tqq NextRequest(Tqq request)
{
return RU(context,request);
}
private Tqq HandleResponse(Tqq request,Tev response)
{
return PD(context,request,response);
}
private void Notify(Tev response)
{
this.RK(context,response);
}
/// <summary>
/// Concatenates serialised requests into the reused buffer and writes them once; requests of kind
/// TpL.A are skipped. For example, with 80 of 100 bytes used, a 50-byte request gives newLength
/// 130, so a 260-byte array replaces the buffer after the first 80 bytes are copied.
/// </summary>
private void Send(xdq<Tqq> requests,Teg stream)
{
int length=0;
TIL<Tqq> items=requests.p();
try
{
while(items.MoveNext()){
Tqq request=items.get_Current();
if(request.sO().V(TpL.A))
continue;
request.o(null,((TvR)(context)));
if(Tvg.b)
Tvg.w(6,context.h(),"Client: {0}",new object[]{"connection("+context.h().h()+") ["+ToString()+"]"+(object)(request)});
byte[] bytes=request.S();
int newLength=length+bytes.Length;
if(newLength>buffer.Length)
{
byte[] larger=new byte[newLength*2];
TIN.S(buffer,0,larger,0,length);
buffer=larger;
}
TIN.S(bytes,0,buffer,length,bytes.Length);
length=newLength;
}}
finally
{
if (items != null) 
{
items.Dispose();
}
}
// An empty batch writes nothing to the stream.
if(length>0)
stream.r(buffer,length);
}
private Tev Receive(Teg stream)
{
return Tev.I(((TvR)(context)),stream,ToString());
}
private void Prepare()
{
this.LK(context);
}
/// <summary>
/// Stores context and stream, runs the LK hook, and returns LP's first request for the caller to
/// pass to o.
/// </summary>
internal Tqq m(TSv context,Teg stream)
{
this.context=context;
channel=stream;
Prepare();
return LP(context);
}
internal bool c()
{
return LU(context);
}
/// <summary>
/// Saves RM's request for later. report is passed as false unless the context's sn() is true.
/// </summary>
internal void m(bool report)
{
pendingRequest=this.RM(context,((report)&&((TvR)(context)).sn()));
}
/// <summary>
/// Returns the saved request through the h hook and clears it even if h throws, so S() is false
/// afterwards.
/// </summary>
internal Tqq l()
{
try
{
return h(context,pendingRequest);
}
finally
{
pendingRequest=((Tqq)(null));
}
}
internal bool S()
{
return !(pendingRequest==null);
}
/// <summary>
/// The default hooks do nothing: no chained or saved request, responses are not marked handled, and
/// LU is false.
/// </summary>
protected internal virtual void LK(TSv context)
{
}
protected internal virtual bool RK(TSv context,Tev response)
{
bool handled=false;
return handled;
}
protected internal virtual Tqq RU(TSv context,Tqq request)
{
Tqq next=null;
return next;
}
protected internal virtual Tqq RM(TSv context,bool report)
{
Tqq next=null;
return next;
}
protected internal virtual Tqq h(TSv context,Tqq request)
{
Tqq next=request;
return next;
}
protected internal virtual bool LU(TSv context)
{
bool result=false;
return result;
}
private Tqq pendingRequest=null;
/// <summary>
/// Starts at 100 bytes and only grows, each time to twice the needed size.
/// </summary>
private byte[] buffer=new byte[100];
private xdq<Tqq> batch=new xdq<Tqq>();
}internal sealed class TSL: TSJ<Tvu>
{
/// <summary>
/// Starts with a cancel request built from the session's G() and m() values when the session is a
/// TvN, and with a Tqe otherwise.
/// </summary>
protected internal override Tqq LP(Tvu session)
{
serverParameters=session.Y();
cancelRequest=session is TvN;
Tqq request =((cancelRequest)?((Tqq)(new TqJ(((TvN)((object)(session))).G(),((TvN)((object)(session))).m()))):((Tqq)(new Tqe())));
return request;
}
/// <summary>
/// For an authentication response whose c() is false, the first matching method check picks the
/// reply request. In the Y() case, S() is handed to the session and reading continues; B() needs no
/// reply; an unrecognised method throws.
/// </summary>
protected internal override Tqq PD(Tvu session,Tqq request,Tev response)
{
if(response.sO().V(Tpf.s))
{
if(!((Tef)response).c())
{
Tef authentication=(Tef)(response);
if(authentication.G())
return new Tqv();
if(authentication.o())
return new TqL(authentication.S());
if(authentication.e())
return new Tqf(authentication.S());
if(authentication.a())
return new Tgy(authentication.S());
if(authentication.k())
return new TqZ(authentication.S());
if(authentication.Y())
session.J(authentication.S());
else if(authentication.p())
return new Tgx(authentication.S());
else if(authentication.B())
{}
else if(authentication.u())
return new TgI();
else
throw new Exception("Not supported authorization method");
}
} else
if(response.sO().V(Tpf.y))
{
// The process id and key from this response are kept and passed on to the session.
this.backendProcessId=((TJy)(response)).S();
backendSecretKey=((TJy)(response)).c();
session.p(this.backendProcessId);
session.Y(this.backendSecretKey);
}else
if(response.sO().V(Tpf.t))
{
string name=((TJx)(response)).l();
string value=((TJx)(response)).N();
// NW.ub matches timezone, which is stored under the name servertimezone.
if(NW.ub(name,"timezone"))
name="servertimezone";
this.serverParameters.Add(new string[]{name,value});
}else
if(response.sO().V(Tpf.C))
return null;
return (cancelRequest)?(null):(Tqq.O);
}
public override string ToString()
{
return "Handshake";
}
private int backendProcessId;
private int backendSecretKey;
private xdq<string[]> serverParameters;
private bool cancelRequest;
}internal sealed class TSf: TSJ<Tvu>
{
/// <summary>
/// On a TeZ reply, a false m() aborts with an exception; otherwise X() is called on the session's
/// Sh() object. Any reply ends this exchange.
/// </summary>
protected internal override Tqq PD(Tvu session,Tqq request,Tev response)
{
if((typeof(TeZ).IsAssignableFrom(response.GetType())))
{
if(!((TeZ)((object)(response))).m())throw new Exception("Server declined secure connection");
session.h().Sh().X();
string protocol=session.h().Sh().a();
}
return null;
}
protected internal override Tqq LP(Tvu session)
{
// I() is called on the channel before the single Tqp request is returned for sending.
this.N().I();
return new Tqp();
}
public override string ToString()
{
return "Handshake with SSL";
}
}internal sealed class TSZ: TSJ<TvK>
{
protected internal override Tqq PD(TvK session,Tqq request,Tev response)
{
return null;
}
protected internal override Tqq RU(TvK session,Tqq request)
{
return null;
}
/// <summary>
/// Sends one Tgd, after which o stops without reading any reply.
/// </summary>
protected internal override Tqq LP(TvK session)
{
return new Tgd();
}
public override string ToString()
{
return "Terminate session";
}
}internal class Tqx<TqI>: TSJ<TqI> where TqI:TvW
{
/// <summary>
/// rowCount counts data rows since the last column description. awaitingColumns, set by Tpf.D,
/// makes the next description start a new result.
/// </summary>
private int rowCount;
private bool awaitingColumns;
private bool logged;
protected internal virtual Tqq LM(TqI query)
{
Tqq request =new Tga(((TvW)((object)(query))).o());
return request;
}
/// <summary>
/// Logs the query once per instance. When THH.N is set and the SQL starts with copy, text after the
/// first from that follows a space, quote or newline is masked, so copy t from '/x' is logged as
/// copy t from ****.
/// </summary>
protected internal override void LK(TqI query)
{
string sql=((TvW)((object)(query))).o();
if(!(logged))
{
int timeout=((query.Y()==null)?(0):(query.Y().Cb()));
if(THH.N)
{
if(!NW.CL(sql))
{
string lower=sql.ToLower();
if(lower.StartsWith("copy "))
{
int fromIndex=lower.IndexOf("from");
if(fromIndex>0&&(lower[fromIndex-1]=='\n'||lower[fromIndex-1]=='"'||lower[fromIndex-1]==' '))
sql=TTa.N(sql,0,fromIndex+4)+" ****";
}
}
}
if(timeout>0)((TvR)(query)).h().c(3,Ka.i,"Query to send (with query timeout {0} secs): {1}",new object[]{timeout,sql});
else ((TvR)(query)).h().c(3,Ka.i,"Query to send: {0}",new object[]{sql});
}
logged=true;
}
/// <summary>
/// A request saved by m(bool) is sent first, in place of LM's request.
/// </summary>
protected internal override Tqq LP(TqI query)
{
return this.S()?this.l():this.LM(query);
}
/// <summary>
/// While a request is saved, null ends the loop so it can be sent. Otherwise the listed response
/// kinds keep reading, and any other kind ends the exchange.
/// </summary>
protected internal override Tqq PD(TqI query,Tqq request,Tev response)
{
if(this.S())
return null;
bool expected=((response.sO().V(Tpf.l))||(response.sO().V(Tpf.J))||(response.sO().V(Tpf.t))||(response.sO().V(Tpf.G))||(response.sO().V(Tpf.Q))||(response.sO().V(Tpf.o))||(response.sO().V(Tpf.f))||(response.sO().V(Tpf.D))||(response.sO().V(Tpf.r)));
return (expected)?(Tqq.O):(null);
}
protected internal override bool RK(TqI query,Tev response)
{
if(response.sO().V(Tpf.D))
{
query.Y().Y(((TJT)(response)).S(),((string)(null)),false);
this.awaitingColumns=true;
return true;
}
if(response.sO().V(Tpf.I))
{
query.Y().Y("Suspended",((string)(null)),false);
return true;
}
if(response.sO().V(Tpf.f))
{
string message=((TeL)(response)).h();
query.Y().Y(((string)(null)),message,((TeL)(response)).Y());
if(((TeL)(response)).Y())
{
Tvg.Y(3,((TvR)(query)).h(),message);
}
// Recorded so that the later Tpf.C response makes RK return false.
this.failed=true;
return false;
}
if(response.sO().V(Tpf.C))
{
this.awaitingColumns=false;
TgH status=((TJI)(response)).w();
((TvR)(query)).h().oq(status);
return !this.failed;
}
if(response.sO().V(Tpf.G))
{
if(((TvW)(query)).h())
return false;
this.rowCount++;
// When query.d() is set, only the first row is stored; later rows are counted but not stored.
if(query.d()&&this.rowCount>1)
return false;
if(query.w())
return false;
try
{
if(query.Y().Q()==null)
{
throw new Tve("Lost server packets");
}
object[] values=((TJN)(response)).o(query.F(),query.Y().Hy(),query.Y().Q());
query.Y().Q(values);
}catch(Exception ex)
{
if(Tvg.b)
Tvg.Y(6,((TvR)(query)).h(),"Broken server packet"+this.Describe(response));
string message=ex.Message+"(broken server packet)";
if(Tvg.b)
{
string threadId=Thread.CurrentThread.ManagedThreadId.ToString();
message="["+threadId+"]:"+message;
}
throw new Tve(message);
}
// Every 1000th row saves a report request (rowCount 2000 passes true, 1999 false). That makes S()
// true, so the next PD call returns null.
this.m(this.rowCount%1000==0);
return true;
}
if(response.sO().V(Tpf.o))
{
string[] notice=((TJR)(response)).N();
TTK text=new TTK("(").tA(notice[0]).tA(") ").tA(notice[1]);
Tvg.w(4,((TvR)(query)).h(),"Server notice {0}:",new object[]{text.ToString()});
}else
if(response.sO().V(Tpf.l))
{
xZv[] fields=((TJa)(response)).I();
TSx.aM columns=TSx.T(fields,(false));
short[] formats=((TJa)(response)).Y();
// A description that follows Tpf.D saves a report request. If the result rejects the columns or
// w() is set, l() clears that request again.
if(this.awaitingColumns)
{
this.awaitingColumns=false;
this.m(true);
if(!query.Y().o(columns,formats)||query.w())
this.l();
}
else
{
query.Y().V(columns,formats);
}
this.rowCount=0;
}else
if(response.sO().V(Tpf.J))
{
long[] counts=((TJK)(response)).T();
query.Y().c(counts);
}
return false;
}
private string Describe(Tev response)
{
string text="";
return text;
}
protected internal override bool LU(TqI query)
{
return (this.S());
}
protected internal override Tqq RM(TqI query,bool report)
{
if(!(report))
return null;
// The batch size logged is the smaller of 1000 and rowCount; 2500 rows logs 1000 and 2500.
Tvg.w(4,((TvR)(query)).h(),"Fetched {0} rows (total {1})",new object[]{(1000>this.rowCount?this.rowCount:1000),this.rowCount});
query.Y().r();
return Tqq.O;
}
public override string ToString()
{
return "Run query";
}
private bool failed=false;
}internal class TqT: Tqx<Tvd>
{
/// <summary>
/// Returns suspended and clears it in the same call, so a second call returns false.
/// </summary>
protected internal bool r()
{
try
{
return this.suspended;
}
finally
{
this.suspended=false;
}}
/// <summary>
/// portalOpen is true when k() names a portal; the name is kept for ToString only while tracing is
/// on.
/// </summary>
protected internal override Tqq LP(Tvd query)
{
this.portalOpen=!NW.CL(query.k());
if(Tvg.b)
{
this.portalName=query.k();
}
Tqq request =base.LP(query);
return request;
}
protected internal override Tqq LM(Tvd query)
{
// After a suspension, a TgK for the portal resumes it; otherwise a Tgo starts the exchange.
Tqq request =((r())?((Tqq)(new TgK(query.k()))):((Tqq)(new Tgo(query.o(),query.l(),((TvW)((object)(query))).l()))));
return request;
}
protected internal override Tqq PD(Tvd query,Tqq request,Tev response)
{
// When IS() holds, Tpf.w marks a pending bind, and the next Tpf.C sends a TgR built from k(), l()
// and l().
if(((TvR)(query)).h().IS())
{
if(response.sO().V(Tpf.w))
{
this.bindPending=true;
}else
if(response.sO().V(Tpf.C))
{
if(this.bindPending)
{
this.bindPending=false;
return new TgR(query.k(),((TvW)((object)(query))).l(),query.l());
}
}
}
// A completed exchange on an open portal that is not suspended sends one TgN to close it.
if(response.sO().V(Tpf.C)&&this.portalOpen&&!(this.suspended))
{
this.portalOpen=false;
return new TgN(true,query.k());
}
bool expected=((response.sO().V(Tpf.w))||(response.sO().V(Tpf.b))||(response.sO().V(Tpf.I))||(response.sO().V(Tpf.P)));
return (expected)?(Tqq.O):(base.PD(query,request,response));
}
/// <summary>
/// Chains the next request after the one just batched, chosen by its kind. The chain differs with
/// IS(), and a TpL.w request is always followed by TgT.
/// </summary>
protected internal override Tqq RU(Tvd query,Tqq request)
{
if(((TvR)(query)).h().IS())
{
if(request.sO().V(TpL.L))
{
return new Tgu((false),((TvW)((object)(query))).l());
}
if(request.sO().V(TpL.D))
return new TgT();
if(request.sO().V(TpL.m))
return new TgK(query.k());
if(request.sO().V(TpL.g))
return new TgT();
}
else
{
if(request.sO().V(TpL.L))
{
return new TgR(query.k(),((TvW)((object)(query))).l(),query.l());
}
if(request.sO().V(TpL.m))
return new Tgu((true),query.k());
if(request.sO().V(TpL.D))
return new TgK(query.k());
if(request.sO().V(TpL.g))
return new TgT();
}
if(request.sO().V(TpL.w))
return new TgT();
return base.RU(query,request);
}
protected internal override bool RK(Tvd query,Tev response)
{
if(response.sO().V(Tpf.I))
{
// A suspension counts only with a named portal and when ST() equals the default TgH; in that case
// the base handler is skipped.
this.suspended=!NW.CL(query.k())&&((TvR)(query)).h().ST()==default(TgH);
if(this.suspended)
{
return true;
}
}
return base.RK(query,response);
}
public bool J()
{
return this.suspended;
}
public override string ToString()
{
return ((NW.CL(this.portalName))?("Run query (extended)"):("Run query (extended, portal '"+this.portalName+"')"));
}
private bool bindPending;
private bool suspended;
private bool portalOpen;
private string portalName;
}internal sealed class Tqa: TSJ<Tvc>
{
/// <summary>
/// Sends TgN with false for the statement name l(), followed by TgT through RU. A Tpf.P reply keeps
/// reading, and anything else ends the exchange.
/// </summary>
protected internal override Tqq LP(Tvc statement)
{
if(Tvg.b)
Tvg.Y(6,((TvR)(statement)).h(),"Closing statement: "+statement.l());
return new TgN((false),statement.l());
}
protected internal override Tqq PD(Tvc statement,Tqq request,Tev response)
{
return (response.sO().V(Tpf.P))?(Tqq.O):(null);
}
protected internal override Tqq RU(Tvc statement,Tqq request)
{
if(request.sO().V(TpL.w))
return new TgT();
return base.RU(statement,request);
}
public override string ToString()
{
return "Close statement";
}
}internal sealed class Tqo: Tqx<Tvd>
{
protected internal override Tqq LP(Tvd query)
{
return new Tgo(query.o(),query.l(),((TvW)((object)(query))).l());
}
protected internal override Tqq PD(Tvd query,Tqq request,Tev response)
{
if(response.sO().V(Tpf.w))
return Tqq.O;
return base.PD(query,request,response);
}
/// <summary>
/// After a TpL.L request, a Tgu follows only when query.h() or IS() is true; otherwise TgT follows
/// directly.
/// </summary>
protected internal override Tqq RU(Tvd query,Tqq request)
{
if(request.sO().V(TpL.L))
{
if(query.h()||((TvR)(query)).h().IS())
return new Tgu((false),((TvW)((object)(query))).l());
return new TgT();
}
if(request.sO().V(TpL.D))
return new TgT();
return base.RU(query,request);
}
public override string ToString()
{
return "Prepare query";
}
}internal sealed class TqR: TqT
{
/// <summary>
/// Same as TqT except that the non-resume path sends TgR directly instead of Tgo.
/// </summary>
protected internal override Tqq LM(Tvd query)
{
Tqq request =((r())?((Tqq)(new TgK(query.k()))):((Tqq)(new TgR(query.k(),((TvW)((object)(query))).l(),query.l()))));
return request;
}
public override string ToString()
{
return "Bind and exec with parameters";
}
}internal sealed class TqK: Tqx<Tvq>
{
/// <summary>
/// A TpL.q request chains nothing. Otherwise a Tgc is chained once per instance, and only when
/// copy.Y() is true.
/// </summary>
protected internal override Tqq RU(Tvq copy,Tqq request)
{
if(request.sO().V(TpL.q))
{
return null;
}
if(!(this.r)&&copy.Y())
{
this.r=true;
return new Tgc();
}
return null;
}
/// <summary>
/// On Tpf.V or Tpf.Q, the next data chunk from copy.p() is sent as TgW, which o answers with an
/// empty TJo instead of a read. Null data falls through to the base handling.
/// </summary>
protected internal override Tqq PD(Tvq copy,Tqq request,Tev response)
{
if(response.sO().V(Tpf.V)||response.sO().V(Tpf.Q))
{
byte[] data=copy.p();
if(data!=null)
return new TgW(data);
}
return base.PD(copy,request,response);
}
public override string ToString()
{
return "Run Copy From";
}
internal bool r;
}internal sealed class TqN: THZ
{
protected internal TqN(Tpy command): base(command)
{
}protected internal override TSa Db(int count,xdq<xdq<object>> rows,TSN connection,Tpy command)
{
TSa reader=new TeW(count,rows,connection,command);
return reader;
}
internal static char[]g;
}internal class TqB
{
public void o(string item)
{
this.V.Enqueue(item);
}
public void I()
{
this.V.Dequeue();
}
public string T()
{
return this.V.Peek();
}
public int a()
{
return this.V.Count;
}
private Queue<string> V=new Queue<string>();
}
}
