/*
 * Sends row-by-row write requests in batches. K picks the query part for the operation and loads
 * the batch size and table info. w reads settings and gets a connection, and ProcessRows reads
 * rows and passes each through V into an lxv batch that SendBatch posts. Subclasses set the HTTP
 * method in qz, the URL and body through V and bE, and result handling in gz. NC runs just before
 * each batch is posted. A delete clears emf, so its rows carry no body and no Content-Type or
 * accept header.
 */
using System;
using System.Net;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Security;

namespace ceo230G
{
	class lGO : lGG, Sw
	{
protected internal bool eme = false;
protected internal bool emf = true;
protected internal int emg = 0;
protected internal dbw<string, lcv> emh = new dbw<string, lcv>();
protected internal dbw<string, string> emi = new dbw<string, string>();
protected internal lxZ emj = new lxZ();

public void EY(dSv context)
{
this.j(context);
this.YW(context);
}

public virtual void YW(dSv context)
{
}

protected internal  JGJ a;
protected internal dJY X;
protected internal virtual void K(dSv context, JcI operation)
{
this.C = context;

JvG query = (JvG)(context.ox("query"));
if(operation == JcI.Update)
{
this.a = query.rl();
}
else if(operation == JcI.Insert)
{
this.a = query.Z();
}
else if(operation == JcI.Delete)
{
this.a = query.B();
this.emf = false;
}
// A batch size of 0 means no limit: every row goes into a single batch (see canAdd in
// ProcessRows).
this.emg = this.eln.kx("batchsize", 0);

this.X = lGG.f(this.eln, context, base.a, this.a.dJ().B(), this.a.VL(), true);
}

bool useTestFile = false;
string batchTableHref;
protected internal virtual void w(dSv context)
{
this.useTestFile = !qd.Ft(this.eln.rE("HTTPTestFile"));
this.batchTableHref = qd.yq(base.a.Fb("batch_tablehref"), this.X.it("other:TableHref"));
string format = this.X.O();
this.n(format, context, this.emh, this.emi, this.emj);
OO connection = (this.eln.bd());
this.ProcessRows(connection);
}

private void ProcessRows(OO connection)
{

Ox reader = null;
OG table = null;
try
{
// Any failure opening the reader or building the table is rewrapped as rq.
reader = (connection.B(new JcY(OY.jg(this.a))));
if(this.a is Jxa)
{
table = new OG(reader, ((Jxa)(this.a)).I().dY(), ((Jxa)(this.a)).I().dY(), this.a.dJ(), eln );
}
else if(this.a is Jxm)
{
table = new OG(reader, ((Jxm)(this.a)).p().dY(), this.a.dY(), this.a.dJ(), eln );
}
else
{
table = new OG(reader, ((Jcq)(this.a)).u().dY(), this.a.dY(), this.a.dJ(), eln );
}	
}
catch(Exception e)
{ 
throw new rq(lYI.n(e));
}	

bool canAdd = true;
dJY tableInfo = lGG.f(this.eln, this.C, base.a, this.a.dJ().B(), this.a.VL(), true);
string contentType = base.y((JZI)tableInfo);

lxv batch = this.CreateBatch();
int index = 0;
for(;reader.EN();){
for(;canAdd;){	
this.V(index, contentType, batch, reader, table, "");
// index counts rows in the current batch, and canAdd turns false once it reaches emg. Example with
// emg 2 and three rows: rows 1 and 2 fill a batch, and fetching row 3 sends that batch and resets
// index to 0. Row 3 then starts a new batch, and since no row follows, that batch is sent and the
// loop ends.
canAdd = (index = index + 1) < this.emg || this.emg == 0;
if(reader.EN())
{
if(!canAdd)
{
this.SendBatch(this.C, connection, batch);
batch = this.CreateBatch();
canAdd = true;
index = 0;
} 
}
else 
{						
this.SendBatch(this.C, connection, batch);
batch = null;
break;
}
}
}
// After sending, any column value with "#temp" after its first character is passed to JPv.y on a
// new connection from eln.bd().
int column = 0;
for(;(column < table.s.Length);)
{
string tableName = reader.ES(table.bpj[column]);
if (tableName != null && tableName.ToLower().IndexOf("#temp") > 0)
{
try
{
JPv.y(eln.bd(), tableName);
}
catch(Exception ex)
{
throw new rq(ex);
}
}							
column++;
}

}

protected internal virtual string qz()
{
string method =  "";
return method;
}

protected internal virtual void gz(OO connection, lJY[] results)
{
base.M(this.C, connection, emi, results, this.ell, null);
}

protected internal virtual void V(int index, string contentType, lxv batch, Ox reader, OG table, string url)
{
string key =  this.dc(reader);
string body = "";
Jbq<lxq> headers;
string etag;

if(this.emf){
body =  this.bE(contentType, reader, table);
}

headers =  (this.y(index, contentType, batch.R() + key));
if(this.b){
// The etag column is looked up only on a batch's first row and kept in etagColumn for later rows.
// An empty etag becomes the "*" If-Match value.
if(index == 0 && reader.Eb("etag") > -1)
{
this.etagColumn =  reader.Eb("etag");
}
etag = "";
if(this.etagColumn > -1)
{
etag = reader.ES(this.etagColumn);
}
etag =  du(etag);
headers.Add(new lxq("If-Match", !qd.Ft(etag)? etag:"*"));
}
batch.Q(index, body, url, headers);
}

protected internal virtual Jbq<lxq> y(int index, string contentType, string host)
{
Jbq<lxq> headers =  new Jbq<lxq>();
headers.Add(new lxq("Host", host));
headers.Add(new lxq("Accept-Encoding", "gzip, deflate"));
if(this.emf){
headers.Add(new lxq("Content-Type", contentType));
}

// Content-ID is one-based, so index 0 gives 1.
headers.Add(new lxq("Content-ID", qd.Fy((index + 1))));
if(this.H){
headers.Add(new lxq("Cookie", this.eln.rE("_sapcookie")));
headers.Add(new lxq("X-CSRF-Token", this.eln.rE("")));
}

if(this.emf){
if(contentType.Equals("application/atom+xml"))
{
headers.Add(new lxq("accept", "application/atom+xml,application/atomsvc+xml,application/xml"));
}
else
{
headers.Add(new lxq("accept", "application/json"));
}
}

Jbq<lxq> result =  headers;
return result;
}

private int etagColumn = -1;
protected internal virtual string bE(string contentType, Ox reader, OG table)
{
string body =  this.w(contentType, reader, table, false, true);
return body;
}

protected internal virtual string y(string contentType, Ox reader, OG table, bool firstOption)
{
string body =  this.w(contentType, reader, table, firstOption, true);
return body;
}

protected internal virtual string w(string contentType, Ox reader, OG table, bool firstOption, bool secondOption)
{
string operation =  "";
string body;
string result;
if(this.a is Jcq)
{
operation = "update";
}
else if(this.a is Jxm)
{
operation = "insert";
}

body = this.N(reader, contentType, this.K(), this.emj, this.emh, this.emi, table, "", "", operation, firstOption, secondOption);
// The XML declaration is added only to a non-empty body whose content type mentions xml.
if(!(qd.Ft(body) || !contentType.Contains("xml"))){
body = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n"+body;
}
result = body;
return result;
}

private void SendBatch(dSv context, OO connection, lxv batch)
{
base.a.gg("batchid", batch.v());
base.a.gg("postdata", batch.ToString());
// continueonerror is "true" unless q is set, in which case it comes from the ContinueOnError
// setting.
base.a.gg("continueonerror", this.q ? this.eln.rE("ContinueOnError") : "true");
this.e(base.a);
base.a.gg("parentType", "Singleton");
this.NC();
// Posts the batch through lvH using the parameters set above, then hands the results to gz.
lJY[] results =  (context.Po((Sw)new lvH(), base.a));
this.gz(connection, results);
}

private lxv CreateBatch()
{
lxv batch =  new lxv(this.useTestFile);
batch.R(this.batchTableHref);
batch.w(this.qz());
batch.I(this.q);
lxv result = batch;
return result;
}

protected internal virtual void NC()
{
}

public string SU()
{
string result =  null;
return result;
}

}

}
