/*
 * Resolves the column expressions of a parsed query and reports each one to an Ha handler through
 * fv. U dispatches on the column's kind. Table lookups go through GetTables, which builds the
 * query's source tables with aliases applied and keeps them. Column lookups go through GetColumns,
 * which reads a column cache before asking the Dv provider. Subqueries are resolved by copies from
 * o() that share the provider, options and column cache, and whose parent link lets FindTable
 * search outer scopes. Q installs a new statement and drops every cached value.
 */
namespace ljo230d
{
 internal sealed class CaG  {
  /// <summary>
  /// Bit flags kept in options. P limits vs lookups to the first matching pass, and e makes
  /// GetTableColumns pass schema and name through vE.nV.
  /// </summary>
  public static class vi  {
   public static readonly int P=1;
   public static readonly int K=2;
   public static readonly int e=4;
  }
  private Dv provider;
  private zI metadataCache;
  private CQS statement;
  private int options;
  private CaJ resolver;
  private zH context;
  /// <summary>
  /// Enclosing analyzer for a subquery; null at the top level, which is where FindTable stops
  /// climbing.
  /// </summary>
  private CaG parent;
  /// <summary>
  /// The same instance is handed to every copy made by o(), so columns fetched in a nested scope
  /// are reused by the outer one.
  /// </summary>
  private CaG.vr columnCache;
  private CaG.vl tables;
  public CaG(Dv connection, CQS query) {
   provider=connection;
   statement=query;
   columnCache=new CaG.vr();
   options=0;
  }
  private CaG() {
   columnCache=new CaG.vr();
   options=0;
  }
  /// <summary>
  /// With P set, the column cache is switched to single-pass lookup. This only takes effect if
  /// nothing has been cached yet, because the cache's entry list is created on the first store.
  /// </summary>
  public void V(int flags) {
   options=flags;
   if ((options & CaG.vi.P)>0) {
    columnCache.g(true);
   }
  }
  public CQS e() {
   CQS query=statement;
   return query;
  }
  /// <summary>
  /// The cached tables, context, resolver and columns were all built from the previous statement,
  /// so each is dropped here.
  /// </summary>
  public void Q(CQS query) {
   statement=query;
   columnCache=new CaG.vr();
   tables=null;
   context=null;
   resolver=null;
  }
  /// <summary>
  /// Calls handler.fv with the resolver, the owning table and the matched column. The table is null
  /// for computed and subquery columns. Unsupported kinds throw.
  /// </summary>
  public void U(CQx column,Ha handler) {
   if (column is CoW) {
    Col qualifier=column.Xf();
    // An unqualified CoW expands to every column of every source table, in table order.
    if (qualifier==null) {
     CaG.vl allTables=GetTables();
     for (int index=0; index<allTables.B(); index++) {
      Col table=allTables.e(index);
      CaG.vP columns=GetColumns(table,true);
      foreach (uNu match in columns) {
       handler.fv(GetResolver(),table,column,match);
      }
     }
    } else {
     CaG.vl allTables=GetTables();
     // A qualified CoW looks only among this analyzer's own tables, not outer scopes, and throws
     // when the table is missing.
     Col table=allTables.P(qualifier.J());
     if (table==null) {
      throw CNC.P("StatementAnalyze","Unable to find the table {0}.",qualifier.J());
     }
     CaG.vP columns=GetColumns(table,true);
     foreach (uNu match in columns) {
      handler.fv(GetResolver(),table,column,match);
     }
    }
   } else if (column is Ctt) {
    // Ctt uses FindTable, which does climb to outer scopes. With no table, an empty list makes the
    // column lookup below return null.
    Col table=FindTable(column.Xf()==null?null:column.Xf().J());
    CaG.vP columns=table==null?new CaG.vP(options):GetColumns(table,false);
    uNu match=columns.P(column.L());
    if (match==null) {
     // The one-element array lets handler.M mark the error as handled. If it does, fv is still
     // called below with a null match instead of throwing.
     bool[] handled=new bool[1];
     handled[0]=false;
     Fa error=CNC.P("COLUMN_NOT_FOUND","Unable to find the column \u0027{0}\u0027 in the table \u0027{1}\u0027.",column.L(),table!=null?(object)table.d():(column.Xf()==null?null:column.Xf().J()));
     handler.M(GetResolver(),table,column,error,handled);
     if (!handled[0]) {
      throw error;
     }
    }
    handler.fv(GetResolver(),table,column,match);
   } else if (column is CtE||column is CtS||column is CxD) {
    // These kinds have no source table, so a type is computed from the expression and wrapped in a
    // new uNu that carries the expression's L and N.
    tH typer=((oC)provider).tt().tn(column);
    zH scope=GetContext();
    CQu type=typer.tj(scope);
    uNu match=new uNu(-1,null,null,null,null,column.L(),column.N(),type.v,-1,type.G,type.clj,type.C,false,false,false,true,true,false,false,null,null,null);
    handler.fv(GetResolver(),null,column,match);
   } else if (column is CoY) {
    // A nested analyzer whose parent is this one resolves the subquery. It must yield exactly one
    // result column, otherwise an error is thrown.
    CoF subquery=(CoF)((CoY)column).Xt();
    CaG nested=this.o();
    nested.parent=this;
    nested.statement=subquery.L();
    Car<uNx> results=nested.GetResolver().i();
    uNu match;
    if (results!=null&&results.WM()==1) {
     match=results.lO(0);
    } else {
     throw CNC.P("StatementAnalyze","Unable to find the sub query column \u0027{0}\u0027 in the table.",column.L());
    }
    handler.fv(GetResolver(),null,column,match);
   } else {
    throw CNC.P("StatementAnalyze","Not Support the column type.");
   }
  }
  /// <summary>
  /// Hands the query to a new CaD, which passes the tables it reaches to listener.CO.
  /// </summary>
  public void N(CQS query,Bl listener) {
   new CaD(listener).P(query);
  }
  /// <summary>
  /// Returns a new Col built from the first alias whose U matches the table's U under vE.pb,
  /// keeping the table's J. With no aliases, or when the table's ey or eg is true, the table comes
  /// back unchanged. A null table gives null.
  /// </summary>
  private static Col ApplyAlias(CQa<CQW> aliases,Col table) {
   if (table==null) {
    return null;
   }
   if (aliases!=null&&!table.ey()&&!table.eg()) {
    for (int index=0; index<aliases.B(); index++) {
     CQW alias=aliases.Q(index);
     if (vE.pb(table.U(),alias.U())) {
      return new Col(alias.F(),alias.U(),table.J());
     }
    }
   }
   return table;
  }
  /// <summary>
  /// Built on first call and reused until Q clears it.
  /// </summary>
  private CaG.vl GetTables() {
   if (tables==null) {
    tables=new CaG.vl(options);
    CQS current=statement;
    // CoS wrappers are unwrapped through K until the inner query is reached, and that query must
    // be a CoI.
    while (current is CoS) {
     current=((CoS)current).K();
    }
    if (current is CoI) {
     tables.e(GetAliasedTables((CoI)current));
    } else {
     throw CNC.P("StatementAnalyze","Not Support.");
    }
    // When WG is true the query is cast to CoN. Each join's non-null table is appended after the
    // from-list tables, with the same aliases applied.
    if (current.WG()) {
     CQa<Ctz> joins=((CoN)current).XW();
     for (int index=0; index<joins.B(); index++) {
      Col joined=joins.Q(index).e();
      if (joined!=null) {
       tables.Add(ApplyAlias(current.P(),joined));
      }
     }
    }
   }
   return tables;
  }
  /// <summary>
  /// With no aliases the query's own o() list is returned as is. Otherwise a new list holds each
  /// source with ApplyAlias applied.
  /// </summary>
  private CQa<Col> GetAliasedTables(CoI query) {
   CQa<Col> sources=query.o();
   CQa<CQW> aliases=((CQS)query).P();
   if (aliases==null||!(aliases.B()>0)) {
    return sources;
   }
   CQa<Col> result=new CQa<Col>(sources.B());
   for (int index=0; index<sources.B(); index++) {
    result.Add(ApplyAlias(aliases,sources.Q(index)));
   }
   return result;
  }
  /// <summary>
  /// Checks columnCache first, so a table is fetched once per shared cache. On a miss, the columns
  /// come from Clo when includeDual is true, the provider's IncludeDualTable setting is true and
  /// Clo.r accepts the table. Otherwise they come from metadataCache when set, else from the
  /// provider's pW.
  /// </summary>
  private uNu[] GetTableColumns(Col table,bool includeDual) {
   uNu[] columns=columnCache.w(table);
   if (columns==null) {
    if (includeDual&&vE.pl(provider.ER("IncludeDualTable"),false)&&Clo.r(table.e(),table.g(),table.U())) {
     columns=Clo.K(table.e(),table.g(),table.U());
    } else {
     string catalog=table.e();
     string schema=table.g();
     string name=table.U();
     // With option e set and Clo.c false for the name, schema and name go through vE.nV before the
     // lookup; the catalog is left unchanged.
     if ((options&CaG.vi.e)>0&&!Clo.c(name)) {
      schema=vE.nV(schema);
      name=vE.nV(name);
     }
     if (metadataCache!=null) {
      columns=metadataCache.pj(catalog,schema,name);
     } else {
      columns=provider.pW(catalog,schema,name);
     }
    }
    // The result is stored under the original table even when it is null. A null entry reads back
    // as null, so that table is fetched again on the next call.
    columnCache.L(table,columns);
   }
   return columns;
  }
  /// <summary>
  /// Takes columns from one of four places. A derived table's subquery is resolved by a nested
  /// analyzer, and its result columns are rebuilt with the table's J and then extended with pivot
  /// columns. Otherwise the columns come from the table returned by N, from uHD.s(i) when eU is
  /// true, or from the table itself.
  /// </summary>
  private CaG.vP GetColumns(Col table,bool includeDual) {
   CaG.vP columns=new CaG.vP(options);
   CQS source=table.B();
   if (source!=null) {
    CoN subquery=table.B();
    CaG nested=this.o();
    nested.parent=this;
    nested.statement=subquery;
    Car<uNx> results=nested.GetResolver().i();
    for (int index=0; index<results.Count; index++) {
     uNx result=results[index];
     columns.Add(new uNu(-1,null,null,table.J(),result.XA(),result.r(),result.F(),result.V(),result.T(),result.z(),false,false,false,true,true,false,false,result.hG(),result.hY(),uND.s(result)));
    }
    if (table.ee()!=null) {
     AddPivotColumns(table.ee(),columns);
    }
   } else if (table.N()!=null) {
    columns.K(GetTableColumns(table.N(),includeDual));
   } else if (table.eU()) {
    columns.K(uHD.s(table.i()).EW());
   } else {
    columns.K(GetTableColumns(table,includeDual));
   }
   return columns;
  }
  /// <summary>
  /// For a pivot, the value expression supplies a template column. It is looked up by name when it
  /// is a Ctt, and otherwise typed against the columns gathered so far. Each Ctt target then
  /// becomes a column with the template's type data and the target's L and N. Non-Ctt targets are
  /// skipped, and with no template nothing is added.
  /// </summary>
  private void AddPivotColumns(CxK pivot,CaG.vP columns) {
   if (pivot.o()==CEB.Pivot) {
    CQx value=pivot.Y();
    uNu template=null;
    if (value is Ctt) {
     Ctt reference=(Ctt)value;
     reference.L();
     template=columns.P(reference.L());
    } else {
     tH typer=((oC)provider).tt().tn(value);
     zB scope=new zB((oC)provider,null,columns.o());
     CQu type=typer.tj(scope);
     template=new uNu(-1,null,null,null,null,value.L(),value.N(),type.v,-1,type.G,type.clj,type.C,false,false,false,true,true,false,false,null,null,null);
    }
    if (template!=null) {
     CQt[] targets=pivot.c();
     for (int index=0; index<targets.Length; index++) {
      CQt target=targets[index];
      if (target is Ctt) {
       Ctt reference=(Ctt)target;
       columns.Add(new uNu(-1,template.o(),template.Y(),template.L(),template.XS(),reference.L(),reference.N(),template.r(),-1,template.V(),template.T(),template.z(),false,false,false,true,true,false,false,null,null,null));
      }
     }
    }
   } else if (pivot.o()==CEB.Unpivot) {
    uNu template=null;
    CQt[] sources=pivot.c();
    if (sources!=null&&sources.Length>0) {
     if (sources[0] is Ctt) {
      template=columns.P(((Ctt)sources[0]).L());
     }
    }
    if (template==null) {
     throw CNC.P("StatementAnalyze","Unable to find the unpivot column.");
    }
    CQx value=pivot.Y();
    columns.Add(new uNu(-1,template.o(),template.Y(),template.L(),template.XS(),value.L(),value.N(),template.r(),-1,template.V(),template.T(),template.z(),false,false,false,true,true,false,false,null,null,null));
    CQx name=pivot.L();
    columns.Add(new uNu(-1,template.o(),template.Y(),template.L(),template.XS(),name.L(),name.N(),16,-1,2000,0,0,false,false,false,true,true,false,false,null,null,null));
   }
  }
  /// <summary>
  /// A null name yields the statement's Wn table, aliased when the statement has aliases. A named
  /// lookup tries this scope's tables and then each parent's. It returns the first match, or null
  /// once the outermost scope misses.
  /// </summary>
  private Col FindTable(string name) {
   if (name==null) {
    Col table=statement.Wn();
    CQa<CQW> aliases=statement.P();
    if (aliases==null||table==null) {
     return table;
    }
    return ApplyAlias(aliases,table);
   }
   CaG scope=this;
   while (scope!=null) {
    Col match=scope.GetTables().P(name);
    if (match!=null||scope.parent==null) {
     return match;
    }
    scope=scope.parent;
   }
   return null;
  }
  /// <summary>
  /// Created on first use; the cast requires the provider to be a DJ.
  /// </summary>
  private zH GetContext() {
   if (context==null) {
    context=new CaG.vb(this,(DJ)provider,statement);
   }
   return context;
  }
  private CaJ GetResolver() {
   if (resolver==null) {
    resolver=new CaJ(this);
   }
   return resolver;
  }
  /// <summary>
  /// Copies provider, statement, options and the columnCache reference. Tables, context, resolver
  /// and parent start empty, and callers set parent and statement on the copy.
  /// </summary>
  protected internal CaG o() {
   CaG copy;
   copy=new CaG();
   copy.provider=provider;
   copy.statement=statement;
   copy.columnCache=columnCache;
   copy.options=options;
   return copy;
  }
  /// <summary>
  /// Maps tables to their column arrays. Entries sit in a vg list, so lookups follow the same
  /// two-pass matching as other vs lists.
  /// </summary>
  internal sealed class vr  {
   private CaG.vg entries;
   private bool exactMatch;
   public vr() {
    exactMatch=false;
   }
   public void g(bool exact) {
    exactMatch=exact;
   }
   public void L(Col table,uNu[] columns) {
    if (entries==null) {
     // The matching mode is fixed at the first store: P after g(true), K otherwise.
     entries=new CaG.vg(exactMatch ? CaG.vi.P : CaG.vi.K);
    }
    CaG.vk entry=new CaG.vk();
    entry.N=table;
    entry.p=columns;
    entries.Add(entry);
   }
   public uNu[] w(Col table) {
    if (entries==null) {
     return null;
    }
    CaG.vk entry=entries.P(table);
    if (entry!=null) {
     return entry.p;
    }
    return null;
   }
  }
  internal sealed class vk  {
   public Col N;
   public uNu[] p;
  }
  /// <summary>
  /// Forwards each call to a zB built for the same connection and statement, except Rb. Rb returns
  /// null for a CtE and otherwise resolves the expression through the owner's resolver.
  /// </summary>
  internal sealed class vb:zH {
   private CaG owner;
   private zB inner;
   public vb(CaG analyzer,DJ connection,CQS query) {
    this.owner=analyzer;
    inner=new zB(connection,query,null);
   }
   public override Dv vG() {
    Dv result;
    result=inner.vG();
    return result;
   }
   public override uNQ vj() {
    uNQ result;
    result=inner.vj();
    return result;
   }
   public override uNQ vu() {
    uNQ result;
    result=inner.vu();
    return result;
   }
   public override CIQ vI() {
    CIQ result;
    result=inner.vI();
    return result;
   }
   public override uNu Rb(CQx expression) {
    uNu result;
    if (expression is CtE) {
     result=null;
    } else {
     result=this.owner.GetResolver().s(expression);
    }
    return result;
   }
   public override oG RG(CtE expression) {
    oG result;
    result=inner.RG(expression);
    return result;
   }
   public override bool vZ() {
    bool result;
    result=bsp;
    return result;
   }
   public override uav<string,object> qy() {
    uav<string,object> result;
    result=V;
    return result;
   }
  }
  internal abstract class vs<vX,vO>:Car<vX>  where vX :class {
   protected Car<vX> G;
   protected int T;
   protected vs(int flags) : base() {
    T=flags;
    G=new Car<vX>();
   }
   /// <summary>
   /// With flag P set, only the first pass (third argument false) runs. Otherwise a second pass
   /// with true runs only when the first finds nothing, so a first-pass match later in the list
   /// beats a second-pass match earlier. No match gives null.
   /// </summary>
   public vX P(vO key) {
    if ((T & CaG.vi.P)>0) {
     for (int index=0; index<this.B(); index++) {
      vX item=e(index);
      if (CM(item,key,false)) {
       return item;
      }
     }
    } else {
     for (int index=0; index<this.B(); index++) {
      vX item=e(index);
      if (CM(item,key,false)) {
       return item;
      }
     }
     for (int index=0; index<this.B(); index++) {
      vX item=e(index);
      if (CM(item,key,true)) {
       return item;
      }
     }
    }
    return default(vX);
   }
   /// <summary>
   /// A null array adds nothing.
   /// </summary>
   public void K(vX[] items) {
    if (items!=null) {
     for (int index=0; index<items.Length; index++) {
      Add(items[index]);
     }
    }
   }
   protected abstract bool CM(vX p0,vO p1,bool p2);
   public int B() {
    int count;
    count=Count;
    return count;
   }
   public vX e(int index) {
    vX item;
    item=this[index];
    return item;
   }
  }
  internal sealed class vl:CaG.vs<Col, string> {
   public vl(int flags) : base(flags) {
   }
   /// <summary>
   /// A table that has an N() is matched by that table's J, and any other by its own J. The first
   /// pass uses ps and the second pb.
   /// </summary>
   protected override bool CM(Col table,string name,bool ignoreCase) {
    string tableName;
    bool result;
    if (table.N()!=null) {
     tableName=table.N().J();
    } else {
     tableName=table.J();
    }
    if (ignoreCase) {
     result=vE.pb(tableName,name);
    } else {
     result=vE.ps(tableName,name);
    }
    return result;
   }
  }
  internal sealed class vP:CaG.vs<uNu, string> {
   public vP(int flags) : base(flags) {
   }
   /// <summary>
   /// Columns are matched by c(), with ps on the first pass and pb on the second.
   /// </summary>
   protected override bool CM(uNu column,string name,bool ignoreCase) {
    bool result;
    if (ignoreCase) {
     result=vE.pb(column.c(),name);
    } else {
     result=vE.ps(column.c(),name);
    }
    return result;
   }
  }
  internal sealed class vg:CaG.vs<vk, Col> {
   public vg(int flags) : base(flags) {
   }
   /// <summary>
   /// A stored entry whose e or g is null matches any value in that part. Otherwise e, g and U must
   /// all match. For example, an entry with null e and g matches any table whose U matches,
   /// whatever that table's e and g are.
   /// </summary>
   protected override bool CM(CaG.vk entry,Col table,bool ignoreCase) {
    if (ignoreCase) {
     if (!(entry.N.e()==null||vE.pb(entry.N.e(), table.e()))) {
      return false;
     }
     if (!(entry.N.g()==null||vE.pb(entry.N.g(), table.g()))) {
      return false;
     }
     if (vE.pb(entry.N.U(), table.U())) {
      return true;
     }
    } else {
     if (!(entry.N.e()==null||vE.ps(entry.N.e(), table.e()))) {
      return false;
     }
     if (!(entry.N.g()==null||vE.ps(entry.N.g(), table.g()))) {
      return false;
     }
     if (vE.ps(entry.N.U(), table.U())) {
      return true;
     }
    }
    return false;
   }
  }
 }
}
