/*
 * Deletes records in one of two ways. When query.B() is set and its I() is null, one id is
 * computed and the delete runs at once through s, which reports one affected row. Otherwise rows
 * are read and sent in batches through the lGO pipeline, with DELETE as the default method. For
 * each batched row, V also stores the row's key values in emm, and gz passes these to base.M along
 * with the batch results.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Security;

namespace ceo230G
{
	class lGI : lGO
	{

/// <summary>
/// Hides lGO.a, so the query part and the parameter set are reached through base or ((lGG)this).
/// When it is non-empty, it replaces the computed id.
/// </summary>
protected internal string a = "";

protected internal llP emm = new llP();

public string Q()
{
string result =  "";
return result;
}

public void R(dSv context)
{
this.j(context);
this.YW(context);
}

public override void YW(dSv context)
{
base.K(context, JcI.Delete);
JvG query = (JvG)(context.ox("query"));
((lGG)this).a.gg("useidurl", String.Concat( this.ell));

dJY tableInfo = lGG.f(this.eln, context, ((lGG)this).a, query.l().dJ().B(), query.l().VL(), true);
if(!(query.B() == null || query.B().I() != null))
{
query.B().dY();
string id =  this.T(query.B().dq(), tableInfo, this.K());
((lGG)this).a.gg("id", !qd.Ft(a)? a:id);
this.e(((lGG)this).a);
this.n(((lGG)this).a, tableInfo);
try
{
this.s(new lvk(), null);

}
catch(kU e)
{
// Only these not-found or malformed-id messages become JPJ; any other kU is rethrown unchanged.
if(qd.bC(e).Contains("Resource not found for the segment") || qd.bC(e).Contains("The specified entity does not exist.") || qd.bC(e).Contains("Resource could not be discovered.") || qd.bC(e).Contains("Id is malformed."))
{ 
throw new JPJ(qd.bC(e));
}
throw;
}
context.PV("@affectedrows", "1");
context.Ji();
}
else
{
this.w(context);
}
}

protected internal override string qz()
{
string method =  qd.yq(((lGG)this).a.Fb(""), "DELETE");
return method;
}

protected internal override void gz(OO connection, lJY[] results)
{
base.M(this.C, connection, emi, results, this.ell, emm);
}

protected internal override void V(int index, string contentType, lxv batch, Ox reader, OG table, string url)
{
lJY row =  lGG.c(this.C, reader, table);
string id =  this.w(this.emh, this.X, this.K(), false, row, "");
base.V(index, contentType, batch, reader, table, qd.yq(url, id + this.c()));
llb keys = new llb();
// With ell set, the key is just the computed id, and a null id adds nothing. Otherwise the key
// holds every emi column whose lower-cased name exists in the reader and whose value is non-null.
if(this.ell)
{
if(id != null)
{
keys.K("Id", id);
}
}
else
{
var columns = this.emi.I();
while(columns.Yr())
{
string name = (string)(columns.YL());
string column =  this.emi.y(name);
if(reader.Eb(column.ToLower()) > -1)
{
string value =  reader.ES(reader.Eb(column.ToLower()));
if(value != null)
{
keys.K(column, value);
}
}
}
}
this.emm.Add(keys);

}



}

}
