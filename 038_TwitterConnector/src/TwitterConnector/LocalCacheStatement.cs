///////////
// LocalCacheStatement //
/////////
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    sealed internal class LocalCacheStatement : QueryStatement
    {
        //////////////
        // Fields //
        ///////////
private string cacheNamePrefix = "LocalCache:";
/// <summary>
/// Created lazily and keyed by "LocalCache:" plus the connection string without its password.
/// </summary>
private	iEt cache = null;
private	CommandTextInfo rewrittenQuery;
/// <summary>
/// Passed to BuildSelectQuery and cache.d: 0 for targets and sourced queries, 2 for itF and 3 for
/// ips.
/// </summary>
private	int queryKind;

        /////////////
        // Methods //
        ///////////
protected internal override void Prepare()
{IQueryNode e;string r;IQueryNode v;bool y = this.cache != null == false;
if (y){
// T(-1) runs on every Prepare. The query root must be an itj, whose K() text is reparsed and
// dispatched by node type; any other root throws "Not Implemented".
this.cache = iEt.W(this.cacheNamePrefix + this.Context.GetConnectionStringNoPassword(true));}this.cache.T(-1);e = base.Query.R();r = null;y = (e is itj);
if (y){
r = ((itj)e).K();v = CommandTextInfo.h(r).R();y = (v is ReplicationTarget);
if (y){
// A ReplicationTarget is unwrapped to its Z() node, its table name goes to cache.O, and the select
// is built without a WHERE.
v = ((ReplicationTarget)v).Z();this.cache.O(v.Hk().m());this.queryKind = 0;r = this.BuildSelectQuery(v, false, this.queryKind);} else {y = (v is IQueryNodeWithSource);
if (y){
this.queryKind = 0;r = this.BuildSelectQuery(v, true, this.queryKind);} else {y = (v is itF);
if (y){
this.queryKind = 2;r = this.BuildSelectQuery(v, true, this.queryKind);} else {y = (v is ips);
if (y){
this.queryKind = 3;r = this.BuildSelectQuery(v, true, this.queryKind);} else {throw new ConnectionException("QueryCacheStatement", "Not Implemented.", new object[0]);}}}}
}else {throw new ConnectionException("QueryCacheStatement", "Not Implemented.", new object[0]);}this.rewrittenQuery = CommandTextInfo.h(r);}
/// <summary>
/// The rewritten select runs through an AutoCacheCommand at mode 1 and level 0, and SetParameters
/// converts date parameters on the way. A null from cache.d becomes ReplicationResult(0).
/// </summary>
protected internal override DataReaderResult CreateResult()
{QueryStatement e = new AutoCacheCommand();e.Query = this.rewrittenQuery;e.Context = this.Context;e.Mode = 1;e.SetLevel(0);e.SetParameters(this.Parameters);DataReaderResult r = this.cache.d(this.queryKind, e);DataReaderResult v = ((r == null) ? new ReplicationResult(0) : r);return v;}
/// <summary>
/// FROM uses only the table's m() name. WHERE is appended only when r is true and the rendered
/// filter is non-empty.
/// </summary>
private string BuildSelectQuery(IQueryNode e, bool r, int v)
{iNV y = iNV.j("Sqlite");ITableNameRef z = e.Hk();StringBuilderList ab = new StringBuilderList();INodeList<INodeItem> ad = new INodeList<INodeItem>();ab.Cn("SELECT ");ColumnDefinition[] ae;
ColumnDefinition af;INodeItem ag, aj;string an, ao;
// Columns come from the schema when the kind is not 0 or the list is a single IPseudoNode;
// otherwise the query's own items are used.
bool aq = (e.Hn().R() != 1 || !(e.Hn().p(0) is IPseudoNode)) && v == 0;
if (!aq){
ae = this.Context.GetColumnSchema(z.c(), z.h(), z.m());ColumnDefinition[] au = ae;
int av = 0;for (; av < au.Length; av++){
// Schema columns with fL() true, or with IsPseudoColumn reading as true, are skipped.
af = au[av];aq = !af.fL() && StringUtil.TF(af.U("IsPseudoColumn"),false) == false;
if (!aq){
continue;}ag = new SqlTableSource(af.W());ad.Add(ag);}
}else {IEnumeratorOfNodes<INodeItem> ax = e.Hn().d();try {for (; ax.MoveNext();){

// ISNULL functions become IFNULL keeping S() and W(), other filter functions stay as they are, and
// every other item is reduced to a bare column of its Y() name.
aj = ax.Current;aq = (aj is IFilterFunction);if (aq){aq = StringUtil.TP("ISNULL",aj.Y());if (aq){ag = new IFilterFunction("IFNULL",aj.S(),((IFilterFunction)aj).W());} else {ag = aj;}} else {ag = new SqlTableSource(aj.Y());}ad.Add(ag);}
}finally{aq = ax != null;if (aq){ax.Dispose();}}
}ab.Cn(y.yw(ad));ab.Cn(" FROM ");ab.Cn(y.yo(new ITableNameRef(z.m())));aq = !r;if (!aq){an = y.yb(e.HI());aq = !(an.Length > 0);if (!aq){ab.Cn(" WHERE ");ab.Cn(an);}}ao = ab.ToString();return ao;}
    }
}
