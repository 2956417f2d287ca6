////////
// ExpressionRewriter //
//////
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    ////////////
    // ExpressionRewriter //
    //////
    internal class ExpressionRewriter : Fm
    {
        //////////////////
        // Constructors //
        ////////////////
private	DbProvider provider;
/// <summary>
/// Keyed by lower-case table name, matching the ToLower lookup in Rewrite.
/// </summary>
private	Dictionary2<string, ColumnCollection> tableColumns;

public ExpressionRewriter(DbProvider b, Dictionary2<string, ColumnCollection> d)
{this.tableColumns = d;
this.provider = b;
}

        /////////////
        // Methods //
        ///////////
protected override INodeItem Rewrite(INodeItem b)
{INodeItem res;ColumnDefinition d;ITableNameRef e;string g, n;ColumnCollection o;bool q = b is SqlTableSource;
// Only a SqlTableSource is rebuilt, and only when its table's lower-case name is mapped and U
// finds its Y() name; the rebuilt item takes the stored column's W() name. b.S() is passed along
// only when it differs from that name ignoring case, so a stored "Name" with S() "name" drops it.
if (!q){
res= b;} else {d = null;e = b.Hu();
q = e != null;
if (!q){
res= b;} else {g = e.m().ToLower();
q = this.tableColumns.ContainsKey(g);
if (!q){
res= b;} else {n = b.Y();o = this.tableColumns.Y(g);q = o.U(null, n);
if (!q){
res= b;} else {d = o.Y(null, n);q = d.W().ToLower().Equals(b.S().ToLower());
if (!q){
res= new SqlTableSource(e, d.W(), b.S(), b.He());} else {res = new SqlTableSource(e, d.W(),b.He());}}
}
}
}
return res;}

protected override ParameterValueInfo Rewrite(ParameterValueInfo b)
{ParameterValueInfo res;IParameterValue d;object e;ParameterResult g;DbType n;object o;bool q = b is IParameterValue;
if (!q){
res= b;} else {d = (IParameterValue)b;q = d.Hw();
if (!q){
res= b;} else {e = null;g = d.HA();
n = this.provider.Hy(ConnectionHelper2.m(g.m()));
// The value is converted by provider.Dk and rewrapped with type n only when the mapped type equals
// ConnectionHelper2.m(11) and the source code is 3. Every other value passes through unchanged.
q = !(n == ConnectionHelper2.m(11) && g.m() == 3);
if (!q){
e= g.U(false);
o = this.provider.Dk(e, ConnectionHelper2.m(g.m()));
res = new IParameterValue(new ParameterResult((int)n, o, (string[])null));} else {res= b;}}
}
return res;}

    }
}
