/*
 * Inserts records. YW treats the query as a batch when base.a is null or its p() part is set, and
 * then runs the lGO batch pipeline with POST as the default method. Otherwise it issues one insert
 * through K. The fields a and X hide lGO fields of the same names, so the base versions are
 * reached through base or ((lGG)this).
 */
using System;
using System.Runtime.Serialization.Json;
using System.Security;

namespace ceo230G
{
	class lGe : lGO
	{

internal dbw<string, JZS> a = new dbw<string, JZS>();
protected internal string H = "";
protected internal string T;
protected internal string S;
protected internal string B = "";
protected internal bool X = true;
protected internal JvG emn;

public string p()
{
string result =  "";
return result;
}

protected internal override string qz()
{
string method =  qd.yq(((lGG)this).a.Fb(""), "POST");
return method;
}

public override void YW(dSv context)
{
this.K(context, JcI.Insert);
this.emn = (JvG)(context.ox("query"));
((lGG)this).a.gg("useidurl", String.Concat( this.ell));
eme = base.a == null || ((Jxm)(base.a)).p() != null; // is batch query
if(!eme){
this.K(context, this.a, new lvP(), this.B, this.H, "", "insert", null);
}
else
{
this.S = qd.yq(((lGG)this).a.Fb("batch_tablehref"), base.X.it("other:TableHref"));
this.b = false; // use markers at header -> not possible with changeset
this.w(context);
}
}

protected internal override void V(int index, string contentType, lxv batch, Ox reader, OG table, string url)
{
string key =  this.dc(reader);
// The per-row URL uses T when it is non-empty, otherwise the batch table href S, then adds the row
// key and, when X is set, a trailing slash.
string itemUrl = (!qd.Ft(this.T) ? this.T:this.S) + key + (this.X? "/":"");
base.V(index, contentType, batch, reader, table, qd.yq(url, itemUrl));
}

/// <summary>
/// Builds the body with the first option set, unlike the base bE.
/// </summary>
protected internal override string bE(string contentType, Ox reader, OG table)
{
string body =  this.y(contentType, reader, table, true);
return body;
}

protected internal override void NC()
{
dJY tableInfo =  lGG.f(this.eln, this.C, ((lGG)this).a, base.a.dJ().B(), base.a.VL(), true);
string contentType =  y((JZI)tableInfo);
bool isJson = !contentType.Contains("xml");
// RepeatPath is set only for XML content, just before each batch is posted.
if(!isJson){
((lGG)this).a.gg("RepeatPath", "/entry/content/properties");
}
}



}

}
