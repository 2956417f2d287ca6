/*
 * Plans the SELECT statements for one query from its column expressions and table sources.
 * GetColumns builds the sorted list of root column expressions once, from the sources given to
 * SetTableSources. It sets aside a key root and, when requested, an auto-increment root, each with
 * its flattened dependencies, and CollectAttributes then gathers and resolves the attribute nodes
 * beneath them. BindSelectList ties those attributes to column definitions and expands wildcards
 * in place. BuildSelectCommands turns the bound attributes into one SELECT text for each clause
 * string produced by the ColumnResolver. Initialize must run before InitializeResolver, which must
 * run before any method that uses the resolver.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Web;
using System.Collections.Generic;

namespace QueryEngine {
  internal class SelectPlanner2 : ISchemaTable {
    private SourceMap<string,IIndexSlot> tableSources;
    /// <summary>
    /// Built lazily by GetColumns: null means not yet built, and every later call returns the same
    /// list.
    /// </summary>
    private Off<IElementNode> columns;
    private ExpressionContext context;
    private ColumnResolver resolver;
    private IRecordLoader resultCache;
    private Off<IAttributeNode> attributes;
    private bool resolved=false;
    /// <summary>
    /// Number of columns a wildcard stands for. GetColumns sets it, and BindSelectList adjusts it
    /// as wildcards expand.
    /// </summary>
    private int columnCount=0;
    /// <summary>
    /// Key root followed by its flattened dependencies, with the root at index 0. It stays empty
    /// until GetColumns finds a key root.
    /// </summary>
    private Off<IElementNode> leftColumns=new Off<IElementNode>();
    private Off<IElementNode> rightColumns=new Off<IElementNode>();
    /// <summary>
    /// When true, GetColumns moves an auto-increment root that lacks the nullable flag into
    /// rightColumns instead of the main list.
    /// </summary>
    private bool separateAutoIncrement=false;
    /// <summary>
    /// Source clause lists stored by integer key. InitializeResolver reads key 0.
    /// </summary>
    private AliasMap<int,Off<IQueryClause>> relationSources=new AliasMap<int,Off<IQueryClause>>();
    private int maxRows=0;
    private int skipRows=0;
    public SelectPlanner2() : base() {
    }
    /// <summary>
    /// Rebuilds attributes from every main column plus only the first entry of leftColumns and of
    /// rightColumns. That entry is the set-aside root, and CollectAttributeNodes already descends
    /// into its dependencies. Each attribute that has an expression is then resolved against this
    /// planner, except lazy subqueries.
    /// </summary>
    private void CollectAttributes() {
      Off<IAttributeNode> a=new Off<IAttributeNode>();
      foreach (IElementNode c in columns.d()) {
        a.t(this.CollectAttributeNodes(c));
      }
      Off<IAttributeNode> d=new Off<IAttributeNode>();
      foreach (IElementNode c in leftColumns.d()) {
        d.t(this.CollectAttributeNodes(c));
        break;
      }
      foreach (IElementNode c in this.rightColumns.d()) {
        d.t(this.CollectAttributeNodes(c));
        break;
      }
      foreach (IAttributeNode e in d.d()) {
        a.Add(e);
      }
      foreach (IAttributeNode g in a.d()) {
        if (g.HasExpression() && !(g is LazySubquery)) {
          g.Resolve(this);
        }
      }
      this.attributes=a;
    }
    /// <summary>
    /// Replaces each link by its leaf dependencies, recursively. If A depends on B and C, B has no
    /// dependencies and C is an AliasedNode, the list [A] becomes [B, C], because aliased nodes are
    /// kept without descending into them.
    /// </summary>
    private Off<IElementNode> FlattenDependencies(Off<ChainLink> a) {
      Off<IElementNode> c=new Off<IElementNode>();
      foreach (ChainLink d in a.d()) {
        if (d is AliasedNode) {
          c.Add((IElementNode)d);
          continue;
        }
        Off<ChainLink> e=d.GetDependencies();
        if (e == null || e.S() == 0) {
          c.Add((IElementNode)d);
          continue;
        }
        c.t(this.FlattenDependencies(e));
      }
      Off<IElementNode> g=c;
      return g;
    }
    /// <summary>
    /// Climbs to the topmost parent and tests that root, so a node with no parent is tested itself.
    /// </summary>
    private bool IsUnderScalarSubquery(IElementNode a) {
      while (a.GetParent() != null) {
        a=a.GetParent();
      }
      bool c=a is ScalarSubquery;
      return c;
    }
    /// <summary>
    /// Binds one expression node, depth first, to a column definition of clause i, adding offset j
    /// to each definition's position. Dependencies are bound first, and any wildcard expansion they
    /// return is linked under g. The method returns a non-null list only when g is a wildcard
    /// attribute of clause i, holding one rebound clone per matching definition. It returns null
    /// otherwise, including after an ordinary successful bind.
    /// </summary>
    private Off<IAttributeNode> BindColumn(bool a, bool c, AliasMap<string,Off<ColumnDefinition>> d, ColumnDefinition[] e, IElementNode g, IQueryClause i, int j) {
      Off<ChainLink> m=g.GetDependencies();
      Off<IAttributeNode> n=null;
      if (m != null) {
        foreach (ChainLink p in m.d()) {
          n=this.BindColumn(a,c,d,e,(IElementNode)p,i,j);
          if (n != null) {
            foreach (IAttributeNode v in n.d()) {
              g.Link((ChainLink)p,(IAttributeNode)v);
            }
            n=null;
          }
        }
      }
      if (g is IAttributeNode) {
        IAttributeNode v=(IAttributeNode)((IAttributeNode)g);
        bool w=this.IsUnderScalarSubquery(g);
        // Nodes under a scalar subquery match the clause through a() on both sides, and others
        // through p(). On a mismatch the attribute belongs to another clause and is left unbound.
        string x=w ? v.GetOrdering().a() : v.GetOrdering().p();
        string aa=w ? i.a() : i.p();
        if (!StringUtil.d(x,aa)) {
          return null;
        }
        bool ab=false;
        if (StringUtil.d(v.GetAlias(),"*")) {
          n=new Off<IAttributeNode>();
          ab=true;
          foreach (ColumnDefinition ad in e) {
            // With c set, only definitions whose Pb() matches the clause's p() are expanded.
            if (c && !StringUtil.d(ad.Pb(),i.p())) continue;
            IAttributeNode ae=v.Clone();
            n.Add((IAttributeNode)ae);
            // Example: offset j=10 and definition position 2 rebind the clone to 12.
            int af=j + ad.e();
            ae.Rebind(af,this.QualifyColumn(a,ad,i.p()));
          }
        }
        else {
          ColumnDefinition ah=null;
          if (v.IsPseudoCore()) {
            foreach (ColumnDefinition ad in e) {
              if (StringUtil.d(ad.Pc(),v.GetColumnName())) {
                ah=ad;
                break;
              }
            }
          }
          if (ah == null) {
            // With c set, the lookup key carries the ordering's p(), so alias Total with p() o
            // gives total::o and equal aliases from different clauses stay apart.
            string ai=c ? string.Concat(v.GetAlias(),"::",v.GetOrdering().p()) : v.GetAlias();
            ai=ai.ToLower();
            if (d.ContainsKey(ai)) {
              Off<ColumnDefinition> aj=d.Get(ai);
              // More than one definition under one key cannot be bound unambiguously, so it is
              // reported through SelectPlanner.ThrowAmbiguousColumn.
              if (aj.S() > 1) {
                SelectPlanner.ThrowAmbiguousColumn(aj.PQ(0).Pc(),null);
              }
              ah=aj.PQ(0);
            }
          }
          if (ah != null) {
            ab=true;
            int af=j + ah.e();
            v.Rebind(af,this.QualifyColumn(a,ah,i.p()));
          }
        }
        // A wildcard that matched no definitions still counts as bound and returns an empty list.
        // An unmatched pseudo column is left unbound without error.
        if (!ab && !v.IsPseudoColumn()) {
          throw new Exception( "Column or function '" + g.GetKey() + "' is not recognized"  );
        }
      }
      Off<IAttributeNode> ak=n;
      return ak;
    }
    /// <summary>
    /// When a is false, the definition is returned as is. Otherwise a new ColumnInfo2 copies c's
    /// values with d placed among them. If c.vh("InternalTableName") is non-empty, the extra list g
    /// pairs each name from c.Ps() with c.vh of that name and ends with "InternalTableName" paired
    /// with an empty string; if not, g stays null.
    /// </summary>
    private ColumnDefinition QualifyColumn(bool a,ColumnDefinition c,string d) {
      if (!a) {
        return c;
      }
      string e=c.vh("InternalTableName");
      Off<string> g=null;
      if (e != null && e.Length > 0) {
        g=new Off<string>();
        foreach (string i in c.Ps()) {
          g.Add(i);
          g.Add(c.vh(i));
        }
        g.Add("InternalTableName");
        g.Add("");
      }
      ColumnDefinition j=new ColumnInfo2(c.e(),c.o(),c.a(),c.d(),d,c.H(),c.Pc(),c.G(),c.n(),c.y(),c.S(),c.W(),c.F(),c.k(),c.L(),c.M(),c.q(),c.ce(),c.co(),c.ca(),c.cd(),g);
      return j;
    }
    /// <summary>
    /// Fills c with the clauses the statement reads from and returns the attributes to select.
    /// Without d, the single clause a is used and columns are filtered by its p(). With d, the leaf
    /// sources of a are used, and all distinct columns are grouped leaf by leaf: each column goes
    /// to the first leaf whose p() TextUtil.e matches with its qualified name, and columns matching
    /// no leaf are dropped.
    /// </summary>
    private Off<IAttributeNode> GetTableColumns(IQueryClause a,Off<IQueryClause> c,bool d) {
      Off<IAttributeNode> e;
      if (!d) {
        c.Add(a);
        e=this.GetDistinctColumns(((IQueryClause)a).p());
      }
      else {
        e=this.GetDistinctColumns(null);
        Off<IQueryClause> g=SelectPlanner.GetLeafSources((IQueryClause)a);
        Off<IAttributeNode> i=new Off<IAttributeNode>();
        foreach (IQueryClause j in g.d()) {
          c.Add(j);
          string m=j.p();
          // The index advances only when nothing was removed, because RemoveAt shifts the next
          // item into slot n.
          for (int n=0; n < e.S(); ) {
            IAttributeNode p=e.PQ(n);
            if (TextUtil.e(m,((IAttributeNode)p).GetQualifiedName())) {
              e.RemoveAt(n);
              i.Add((IAttributeNode)p);
            }
            else {
              n++;
            }
          }
        }
        e=i;
      }
      return e;
    }
    public void SetResolved(bool a) {
      this.resolved=a;
    }
    public bool IsResolved() {
      bool a=this.resolved;
      return a;
    }
    public void SetTableSources(SourceMap<string,IIndexSlot> a,bool c) {
      this.tableSources=a;
      this.separateAutoIncrement=c;
    }
    public void BindSelectList(bool a,bool c,Off<IQueryClause> d,AliasMap<string,Off<ColumnDefinition>> e,ColumnDefinition[] g,int i) {
      Off<IElementNode> j=this.GetColumns();
      for (int m=0; m < j.S(); m++) {
        IElementNode n=j.PQ(m);
        foreach (IQueryClause p in d.d()) {
          Off<IAttributeNode> v=this.BindColumn(a,c,e,g,(IElementNode)n,p,i);
          if (v != null && v.S() > 0) {
            // A wildcard result replaces its column in place. If * at index 2 expands to 4
            // columns, they fill 2 to 5, m moves to 5 so the loop resumes at 6, and columnCount
            // grows by 3. An empty expansion gives -1, so the loop revisits index m, which now
            // holds the next column.
            j.RemoveAt(m);
            int w=m;
            foreach (IAttributeNode x in v.d()) {
              j.B(w++,(ChainLink)x);
            }
            int aa=-1 + v.S();
            m+=aa;
            this.columnCount+=aa;
          }
        }
      }
      // The set-aside key and auto-increment roots are bound too, using only their first entry,
      // and the results are not put into the list.
      foreach (IQueryClause p in d.d()) {
        foreach (IElementNode n in this.leftColumns.d()) {
          this.BindColumn(a,c,e,g,(IElementNode)n,p,i);
          break;
        }
        foreach (IElementNode n in this.rightColumns.d()) {
          this.BindColumn(a,c,e,g,(IElementNode)n,p,i);
          break;
        }
      }
      // Attributes are collected again because binding replaced wildcard nodes with clones.
      this.CollectAttributes();
    }
    public void Initialize(ExpressionContext a,IRecordLoader c) {
      this.context=a;
      this.resultCache=c;
    }
    public ExpressionContext GetContext() {
      // Called for its side effect of building the columns and resolving the attributes before the
      // context is handed out.
      this.GetColumns();
      ExpressionContext a=this.context;
      return a;
    }
    private Off<IAttributeNode> CollectAttributeNodes(IElementNode a) {
      Off<IAttributeNode> c=new Off<IAttributeNode>();
      Off<ChainLink> d=((IElementNode)a).GetDependencies();
      if (d != null) {
        foreach (ChainLink e in d.d()) {
          c.t(this.CollectAttributeNodes((IElementNode)e));
        }
      }
      if (a is IAttributeNode) {
        c.Add((IAttributeNode)((IAttributeNode)a));
      }
      Off<IAttributeNode> g=c;
      return g;
    }
    /// <summary>
    /// Writes the parts from t(), L() and a() through AppendBracketed, placing "." only between
    /// parts that are present. For example, t()=db, L() null and a()=Orders give db then Orders. It
    /// then appends " AS " and p() unless StringUtil.y(p()) holds, and finally the dialect's QA
    /// text for M() when M() is set.
    /// </summary>
    private TextBuilder AppendTableName(TextBuilder a,IQueryClause c) {
      bool d=false;
      if (c.t() != null) {
        a=TableReference.AppendBracketed(a,((IQueryClause)c).t());
        d=true;
      }
      if (c.L() != null) {
        if (d) {
          a.Ys(".");
        }
        a=TableReference.AppendBracketed(a,((IQueryClause)c).L());
        d=true;
      }
      if (c.a() != null) {
        if (d) {
          a.Ys(".");
        }
        a=TableReference.AppendBracketed(a,((IQueryClause)c).a());
      }
      string e=c.p();
      if (!StringUtil.y(e)) {
        a.Ys(" AS ");
        a=TableReference.AppendBracketed(a,e);
      }
      AliasInfo g=c.M();
      if (g != null) {
        SqlDialect2 i=SqlDialect2.B();
        a.Ys(i.QA(g));
      }
      TextBuilder j=a;
      return j;
    }
    private string[] BuildClauses(Off<IQueryClause> a) {
      // Uses resolver, so InitializeResolver must have run.
      string[] c=this.resolver.k((Off<IElementNode>)this.GetColumns(),(Off<IQueryClause>)a,this.context);
      return c;
    }
    public Off<IElementNode> GetColumns() {
      // Cached after the first call, so later changes to tableSources are not seen.
      if (columns != null) {
        Off<IElementNode> p=columns;
        return p;
      }
      IElementNode a=null;
      IElementNode c=null;
      System.Collections.Generic.HashSet<IElementNode> d=new System.Collections.Generic.HashSet<IElementNode>();
      foreach (IIndexSlot e in tableSources.Values) {
        foreach (ChainLink g in e.AsColumnList().d()) {
          IElementNode i=(IElementNode)g;
          // Every column is reduced to its topmost parent, so several columns under one root yield
          // that root only once.
          while (i.GetParent() != null) {
            i=i.GetParent();
          }
          // If several roots are keys, the last one seen is kept; the same holds for the
          // auto-increment root.
          if (i.IsKey()) {
            a=i;
          }
          else if (separateAutoIncrement && i.IsAutoIncrement() && !i.IsNullableFlag()) {
            c=i;
          }
          else if (!d.Contains(i)) {
            d.Add(i);
          }
        }
      }
      if (a != null) {
        this.leftColumns=this.FlattenDependencies(a.GetDependencies());
        this.leftColumns.Insert(0,a);
      }
      if (c != null) {
        this.rightColumns=this.FlattenDependencies(c.GetDependencies());
        this.rightColumns.Insert(0,c);
      }
      Off<IElementNode> j=new Off<IElementNode>();
      foreach (IElementNode m in d) {
        j.Add(m);
      }
      IElementNode[] n=j.a(typeof(IElementNode));
      // Sorted by ascending GetLength. Array.Sort is not stable, so roots of equal length may come
      // in any order.
      System.Array.Sort(n,new ColumnComparer());
      this.columnCount=0;
      foreach (IElementNode m in n) {
        // Roots with the nullable flag, auto-increment or required are not counted toward the
        // wildcard count.
        if (m.IsNullableFlag() || m.IsAutoIncrement() || m.IsRequired()) continue;
        this.columnCount++;
      }
      j.Clear();
      j.t(n);
      this.columns=j;
      this.CollectAttributes();
      Off<IElementNode> p=j;
      return p;
    }
    public int GetWildcardCount() {
      int a=this.columnCount;
      return a;
    }
    public int GetMaxRows() {
      int a=this.maxRows;
      return a;
    }
    public void SetMaxRows(int a) {
      this.maxRows=a;
    }
    public int GetSkipRows() {
      int a=this.skipRows;
      return a;
    }
    public void SetSkipRows(int a) {
      this.skipRows=a;
    }
    public Off<IElementNode> GetLeftColumns() {
      Off<IElementNode> a=this.leftColumns;
      return a;
    }
    public Off<IElementNode> GetRightColumns() {
      Off<IElementNode> a=this.rightColumns;
      return a;
    }
    public Off<IQueryClause> GetRelationSources(int a) {
      Off<IQueryClause> c=this.relationSources.Get(a);
      return c;
    }
    public void SetRelationSources(int a,Off<IQueryClause> c) {
      if (this.relationSources == null) {
        this.relationSources=new AliasMap<int,Off<IQueryClause>>();
      }
      this.relationSources.Replace(a,c);
    }
    public void InitializeResolver(int a,int c) {
      if (this.resolver == null) {
        // Built only once, from the context set by Initialize, and primed with the columns and the
        // clause list stored under key 0, which is null if never set.
        this.resolver=new ColumnResolver(a,c,this.context.GetContext());
        this.resolver.o((Off<IElementNode>)this.GetColumns(),(Off<IQueryClause>)this.relationSources.Get(0),(Emitter)null);
      }
    }
    public bool IsBound(IQueryClause a) {
      bool c=this.resolver.j(a);
      return c;
    }
    public IRecordLoader GetResultCache() {
      IRecordLoader a=this.resultCache;
      return a;
    }
    public ParameterList GetBindingInfo(IQueryClause a) {
      ParameterList c=this.resolver.k(a);
      return c;
    }
    public ResolvedBinding GetResolution(IQueryClause a,int c) {
      ResolvedBinding d=this.resolver.e(a,c,(Emitter)null);
      return d;
    }
    /// <summary>
    /// Returns one ColumnCheck per clause string from BuildClauses. Each holds the shared SELECT
    /// ... FROM prefix plus a space and that clause, and each is passed with e to ColumnCheck.i
    /// when a connection context is given.
    /// </summary>
    public ColumnCheck[] BuildSelectCommands(bool a,IQueryClause c,bool d,IConnectionContext e) {
      Off<IQueryClause> g=new Off<IQueryClause>();
      Off<IAttributeNode> i=this.GetTableColumns((IQueryClause)c,(Off<IQueryClause>)g,d);
      TextBuilder j=new TextBuilder();
      j.Ys("SELECT ");
      if (a) {
        j.Ys("DISTINCT ");
      }
      // A bare [*] is written when there are no columns or when any column is named *. In that
      // case only pseudo columns and pseudo cores are listed after it.
      bool m=((Off<IAttributeNode>)i).S() == 0;
      bool n=false;
      foreach (IAttributeNode p in ((Off<IAttributeNode>)i).d()) {
        m=m || StringUtil.d(p.GetColumnName(),"*");
        n=n || p.IsPseudoColumn() || p.IsPseudoCore();
      }
      bool v=false;
      if (m) {
        j.Ys("[*]");
        v=true;
      }
      if (!m || n) {
        foreach (IAttributeNode p in ((Off<IAttributeNode>)i).d()) {
          if (m && !(p.IsPseudoColumn() || p.IsPseudoCore())) continue;
          // Columns whose ordering's Ou() holds are left out unless the clause has an M() value.
          if (p.GetOrdering().Ou() && c.M() == null) continue;
          if (v) {
            j.Ys(", ");
          }
          j=p.AppendSql(j);
          v=true;
        }
      }
      j.Ys(" FROM ");
      if (d) {
        // With d set, the FROM target comes from the dialect's Qo for c.i() instead of the table
        // name.
        j.Ys(SqlDialect2.B().Qo(c.i()));
      }
      else {
        j=this.AppendTableName(j,(IQueryClause)c);
      }
      string[] w=this.BuildClauses((Off<IQueryClause>)g);
      ColumnCheck[] x=new ColumnCheck[w.Length];
      int aa=0;
      foreach (string ab in w) {
        // Each statement starts from a fresh copy of the prefix, so clauses don't accumulate.
        TextBuilder ad=new TextBuilder(((TextBuilder)j).ToString());
        ad.Ys(" ").Ys(ab);
        ColumnCheck ae=ColumnCheck.n(((TextBuilder)ad).ToString());
        if (e != null) {
          ColumnCheck.i(ae,e);
        }
        x[aa]=ae;
        aa++;
      }
      ColumnCheck[] af=x;
      return af;
    }
    /// <summary>
    /// Keeps the resolved attributes that belong to clause alias a, or all of them when a is null.
    /// It rejects pseudo columns that cannot be answered and keeps only the first attribute for
    /// each name key.
    /// </summary>
    public Off<IAttributeNode> GetDistinctColumns(string a) {
      this.GetColumns();
      object c=new object();
      AliasMap<string,object> d=new AliasMap<string,object>();
      Off<IAttributeNode> e=new Off<IAttributeNode>();
      foreach (IAttributeNode g in ((Off<IAttributeNode>)this.attributes).d()) {
        Assert.y(g.GetOrdering()!=null);
        // Attributes whose ordering's Ou() holds always pass. Others are skipped when their
        // ordering's p() fails StringUtil.d against a; this test applies to every attribute when a
        // is given, and only to AliasedTable attributes when a is null.
        if (!g.GetOrdering().Ou() && (a != null || g is AliasedTable) && !StringUtil.d(g.GetOrdering().p(),a)) continue;
        if (g.IsPseudoColumn()) {
          // Required pseudo columns that are not keys are skipped. Any other pseudo column with
          // one of the following flags cannot be selected and throws.
          if (g.IsRequired() && !g.IsKey()) continue;
          if (g.IsWritable() || g.IsUnique() || g.IsAutoIncrement() || g.IsNullableFlag() || g.IsKey()) {
            throw new Exception( "Query cannot be executed since there are no results for server function or pseudo-column value: " + g.GetKey()  );
          }
        }
        string i=g.GetAlias();
        if (i != null) {
          string j=g.GetOrdering().p();
          if (a==null && j!=null) {
            // Example: alias total with ordering p() o and no filter gives TOTAL->O, and a pseudo
            // core with column rowid then gives TOTAL->O->ROWID.
            i=string.Concat(i,"->",j);
          }
          i=i.ToUpper();
        }
        if (g.IsPseudoCore()) {
          string m=g.GetColumnName();
          if (m != null) {
            m=m.ToUpper();
            if (i != null) {
              i=string.Concat(i,"->",m);
            }
            else {
              i=m;
            }
          }
        }
        // Only the keys matter here; c is a shared placeholder value.
        if (!d.ContainsKey(i)) {
          d.Replace(i,c);
          e.Add(g);
        }
      }
      Off<IAttributeNode> n=e;
      return n;
    }

    public sealed class ColumnComparer : IComparer<IElementNode> {
      public int Compare(IElementNode a,IElementNode c) {
        // Orders by ascending GetLength: lengths 3 and 7 give -4, so the shorter one comes first.
        int d=a.GetLength() - c.GetLength();
        return d;
      }
      public ColumnComparer() : base() {
      }
    }
  }
}
