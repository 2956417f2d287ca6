/*
 * Base for cache-aware query commands. CreateResult tries its paths in order: an empty schema-only
 * reader, an empty reader when IsCached, the result store, a one-row dummy for tableless queries,
 * the deferred cache path, and finally the subclass's ExecuteDirect. The deferred path
 * (GetContext) replicates each referenced table into the cache. It then rewrites the query against
 * the cache schema and runs it through a CacheReadStatement. WrapWithCacheCallbacks registers a
 * cache table shaped like the result and returns a reader that reports back to the connection
 * host. AutoCacheCommand reads and sets the shared CacheEnabled and CacheDeferred flags.
 */
using System;

namespace TwitterConnector
{
  abstract internal class CachingCommandBase : QueryStatement
  {
    protected internal abstract DataReaderResult ExecuteDirect();

    public void SetCacheEnabled(bool e)
    {
      CacheEnabled = e;
    }

    protected internal override void OnValidate()
    {
      // The null check comes first, so Context.N() is never called on a missing context. A missing
      // context gives error 240, and N() false gives error 201.
      if (!(Context != null))
      {
        throw ErrorWrapper.h(240);
      }
      if (!Context.N())
      {
        throw ErrorWrapper.h(201);
      }
    }

    protected internal override DataReaderResult CreateResult()
    {
      // Schema-only path: when Level has bit two and ExecuteSchemaOnly is off, no data is fetched.
      // An empty reader over the source from ResolveSource is returned.
      if (CacheFlags.HasBitTwo(Level) && !TwitterOperationRegistry.ConfigProperties.j(ConfigKey.ExecuteSchemaOnly, false))
      {
        CommandTextInfo s = ResolveSource();
        return new ResultDataReader(new List2<IInfoRow>(), s.R(), Context, this);
      }
      else if (IsCached)
      {
        CommandTextInfo s = ResolveSource();
        return new ResultDataReader(new List2<IInfoRow>(), s.R(), Context, this);
      }

      // A failed store read is traced at level 1 and falls through to the remaining paths instead
      // of failing the command.
      if (CacheEnabled && GetResultStore())
      {
        try
        {
          return ExecuteFromStore();
        }
        catch (System.Exception e)
        {
          Context.WriteTrace(MessageFormatter.E("Cache failed: {0}", StringUtil.bS(e)), 1);
        }
      }

      // When tableless queries are unsupported and Query.i().a() is "", a single row with column X
      // set to "X" is returned, and "Disable" is passed to AttachCacheHandler.
      if (!TwitterOperationRegistry.ConfigProperties.j(ConfigKey.SupportsTablelessQuery, false) && Query.i() != null && Query.i().a().Equals(""))
      {
        List2<IInfoRow> r = new List2<IInfoRow>();
        IInfoRow t = MetadataRowFactory.h();
        t.Az("X", "X");
        r.Add(t);
        CommandTextInfo s = AttachCacheHandler("Disable");
        return new iUN(new ResultDataReader(r, s.R(), Context, this), s.R(), Context);
      }
      else if (CacheDeferred)
      {
        return GetContext();
      }
      else
      {
        return ExecuteDirect();
      }
    }

    protected internal DataReaderResult WrapWithCacheCallbacks(ConnectionHost e, DataReaderResult r)
    {
      // Returns r unchanged when the host is null, when Query.i() is null, or when its a() is
      // empty.
      if (e != null && Query.i() != null && !StringUtil.Pl(Query.i().a()))
      {
        String t = ColumnDefinitionFactory.Q(Query.i().a());
        IQueryNodeWithSource v = new IQueryNodeWithSource(null);
        CommandTextInfo y = iEN.S(Query, this);
        // The new select copies its column list from the rewritten query and reads from the cache
        // table named t.
        v.xz((INodeList<INodeItem>)y.i().Hn().xz());
        v.HD(new ITableNameRef(t));
        CommandTextInfo z = new CommandTextInfo(null, v, QueryMode.Select);
        ColumnDefinition[] aa = r.eD();
        // Binds each result column to the select entry at the same index, so the select list needs
        // at least as many entries as the result has columns.
        for (int ab = 0; ab < aa.Length; ab++)
        {
          z.i().Hn().p(ab).g(new ipD(aa[ab]));
        }
        bool ac = e.d().f();
        bool ad = e.d().m();
        bool ae = e.d().a();
        if (ac)
        {
          e.c(new ITableNameRef(t));
        }
        e.K(new ITableNameRef(t), z.R(), aa, ae, ad);
        try
        {
          // iDk forwards the wrapped reader to e.T and a boolean to e.R. If constructing it
          // throws, e.R(false) is called and the unwrapped r is returned.
          return new iDk(r, delegate (DataReaderResult af)
          {
            e.T(af);
          }, delegate (bool af)
          {
            e.R(af);
          }
                  );
        }
        catch (System.Exception )
        {
          e.R(false);
        }
      }

      return r;
    }

    /// <summary>
    /// Recurses along the chain linked by N().Hk() and adds every entry whose cc() is false. The
    /// walk ends where N() is null.
    /// </summary>
    private void CollectTables(ITableNameRef e, List2<ITableNameRef> r)
    {
      if (!e.cc())
      {
        r.Add(e);
      }

      if (e.N() != null)
      {
        this.CollectTables(e.N().Hk(), r);
      }
    }

    /// <summary>
    /// Collects tables from the main source chain and from the U() chain of each Hs() child,
    /// keeping duplicates. The enumerator is disposed even if collection throws.
    /// </summary>
    private ITableNameRef[] GetReferencedTables()
    {
      List2<ITableNameRef> e = new List2<ITableNameRef>();
      CommandParameters r = Query.i();
      this.CollectTables(r.Hk(), e);
      IEnumeratorOfNodes<INodeChild> y = r.Hs().d();
      try
      {
        while (y.MoveNext())
        {
          INodeChild t = y.Current;
          this.CollectTables(t.U(), e);
        }
      }
      finally
      {
        if (y != null)
        {
          ((IDisposable)y).Dispose();
        }
      }

      return e.O();
    }

    protected internal DataReaderResult GetContext()
    {
      ITableNameRef[] e = GetReferencedTables();
      Dictionary2<string, ColumnCollection> r = new Dictionary2<string, ColumnCollection>();
      TableReplicator t = null;
      for (int v = 0; v < e.Length; v++)
      {
        ITableNameRef y = e[v];
        // Each table is replicated under its own name. For example, m() "Tweets" gives REPLICATE
        // [Tweets] SELECT * FROM [Tweets].
        CommandTextInfo z = CommandTextInfo.h(StringUtil.TZ("REPLICATE [{0}] SELECT * FROM [{1}]", new string[] { y.m(), y.m() }));
        t = new TableReplicator(Context, this, z);
        t.SetActive(false);
        ExcelDate ab = t.GetLastModifiedTime();
        // Replication runs when there is no last-modified time or when ExcelDate.R().Y(ab, 3)
        // exceeds d().j() plus CacheTolerance (default 600). For example, with j() at 0, a Y value
        // of 700 replicates and 500 reuses the cache.
        if (!(ab != null && !(ExcelDate.R().Y(ab, 3) > t.Host.d().j() + Context.GetIntProperty("CacheTolerance", 600))))
        {
          t.Replicate(EntryRegistry.GetOrCreateKey(this, ExcelDate.R()));
        }

        // Source columns are keyed by both lowercased names of the table, so the expression
        // rewriter can resolve either one.
        r.j(y.m().ToLower(), new ColumnCollection(t.GetSourceColumns()));
        r.j(y.i().ToLower(), new ColumnCollection(t.GetSourceColumns()));
      }

      iQQ ac = new iQQ(iNV.R());
      ac.fJ(NameQuoting.F);
      IQueryNode ad = (IQueryNode)Query.R().xz();
      string ae = Context.GetStringProperty("cacheschema");
      CommandParameters af = Query.i();
      INodeChild aj = af.Hk().Q();
      INodeChild ak = null;
      // Joined tables are remapped into the cache schema only when the main source has a join
      // chain.
      if (aj != null)
      {
        ak = RemapJoin(aj, ae, t);
      }

      string al = af.Hk().m();
      string am = af.Hk().i();
      // The table name goes through ResolveTableName only when the host's d().c() is not -1;
      // otherwise the original name stays.
      if (t.Host.d().c() != -1)
      {
        al = TableReplicator.ResolveTableName(t.Host, al, "");
      }

      ITableNameRef an = new ITableNameRef(null, ae, al, am, ak);
      ad.HD(an);
      ac.fb(an);
      ac.f(ad);
      CommandTextInfo ao = CommandTextInfo.h(ac.X());
      // The text is generated twice: first so ExpressionRewriter works on a parsed query, then
      // again so the final text carries the rewritten references.
      ExpressionRewriter ap = new ExpressionRewriter(t.Host.Q().gS(), r);
      ap.f(ao);
      ac.fb(an);
      ac.f(ao.R());
      CommandTextInfo aq = CommandTextInfo.h(ac.X());
      CacheReadStatement ar = new CacheReadStatement(t.Host);
      // The rewritten query runs at level 1 with this command's parameters.
      ar.Initialize(Context, aq, 1);
      ar.SetParameters(Parameters);
      DataReaderResult au = ar.CreateResult();
      return au;
    }

    /// <summary>
    /// Rebuilds a join chain recursively so every joined table points at schema r under its
    /// resolved name; a null link ends the recursion.
    /// </summary>
    private INodeChild RemapJoin(INodeChild e, string r, TableReplicator t)
    {
      if (e == null)
      {
        return null;
      }
      else
      {
        string v = TableReplicator.ResolveTableName(t.Host, e.U().m(), "");
        INodeChild y = new INodeChild(e.E(), new ITableNameRef(null, r, v, e.U().i(), RemapJoin(e.U().Q(), r, t)), e.h(), false, false);
        return y;
      }
    }

    protected internal DataReaderResult ExecuteFromStore()
    {
      ISchemaCache e = Context.GetSchemaCache();
      iEt r = e.bqz;
      return r.Y(this);
    }

    protected internal CommandTextInfo ResolveSource()
    {
      CommandTextInfo e = AttachCacheHandler(null);
      return e;
    }

    protected internal CommandTextInfo AttachCacheHandler(string e)
    {
      // Column metadata is loaded before Columns is read below.
      GetColumnMetadata();
      CommandTextInfo r = Query;
      INodeList<INodeItem> t = Query.R().Hn();
      // r is Query itself unless Query.i().f() holds, so in that case xo below attaches the
      // binding to the live query.
      if (Query.i() != null && Query.i().f())
      {
        r = iEN.S(Query, this);
      }

      // A binding is attached only when the select list is non-empty and its first entry has a
      // null T(). A null Owner is replaced by ITableNameRef("").
      if (t.R() > 0 && t.p(0).T() == null)
      {
        ITableNameRef v = Owner;
        if (v == null)
        {
          v = new ITableNameRef("");
        }

        if (v != null && v.m() != null)
        {
          MetadataRowFilter y = new MetadataRowFilter(Context);
          y.h(e);
          y.p(Query, Columns);
          MetadataSourceBinding z = new MetadataSourceBinding(Context, y, v.c(), v.h(), v.m(), Columns);
          r.R().xo(z);
        }
      }

      return r;
    }

    protected internal bool GetResultStore()
    {
      bool e = Context.GetBooleanProperty("offline", false);
      ISchemaCache r = Context.GetSchemaCache();
      // The store is used only when a result store exists, the source is not offline, Level lacks
      // bit two, Query.i() is present and it has no Hs() entries.
      return r.bqz != null && !e && !CacheFlags.HasBitTwo(Level) && Query.i() != null && !(Query.i().Hs().R() > 0);
    }

    /// <summary>
    /// CacheEnabled defaults to true and changes through SetCacheEnabled. CacheDeferred is set by
    /// AutoCacheCommand.StartTimer and routes CreateResult to GetContext.
    /// </summary>
    protected internal bool CacheEnabled = true;
    protected internal bool CacheDeferred = false;
  }
}
