/*
 * Adds auto-cache handling to the caching command base. Prepare runs extra query processing when
 * any of six query parts is present, taking column definitions from the first SysConnectQuery
 * found in the connection chain. StartTimer then runs the timer normally, defers caching, or
 * rejects the query. Finish wraps the result with cache callbacks and passes it to the context's
 * sink handler. RequiresRewrite reports whether the query was replaced or its node changed.
 */
using System;

namespace TwitterConnector
{
  internal class AutoCacheCommand : CachingCommandBase
  {

    protected internal override void Prepare()
    {
      base.Prepare();
      if (Query.i() != null || Query.Z() != null || Query.RR() != null || Query.h() != null || Query.RS() != null || Query.Rx() != null)
      {
        Za r = new Za(Context);
        r.f(Query);
        IProviderConnection t = Context.GetConnection();
        // Stays null when no SysConnectQuery is in the chain, when the source table ref is null,
        // or when the lookup throws; Zm is then built with null.
        ColumnDefinition[] v = null;
        // Walks the chain through LA() until it returns null.
        for (; t != null;t = t.LA())
        {
          if (t is SysConnectQuery)
          {
            try
            {
              // A new SysConnectQuery is bound to the context for the lookup instead of reusing t.
              SysConnectQuery y = new SysConnectQuery(null);
              y.LH(Context);
              ITableNameRef z = Query.R().Hk();
              if (z != null)
              {
                v = y.nL(z.c(), z.h(), z.m());
              }
            }
            catch (System.Exception )
            {
            }

            // The break sits outside the try, so the walk stops at the first SysConnectQuery even
            // when the lookup fails.
            break;
          }
        }

        Zm ab = new Zm(v);
        ab.f(Query);
      }
    }

    protected internal override void OnBegin()
    {
      base.OnBegin();
      // Error 402 is raised only when Query.i() has at least one Hs() entry and the configuration
      // does not set SupportsJoins.
      if (Query.i() != null && Query.i().Hs().R() > 0 && !TwitterOperationRegistry.ConfigProperties.p(ConfigKey.SupportsJoins))
      {
        throw ErrorWrapper.h(402);
      }
    }

    protected internal override void StartTimer()
    {
      // Auto-cache rules apply only when the "autocache" property is on, CacheEnabled is true and
      // Query.Rx() is null. Otherwise the base timer runs unchanged.
      if (Context.GetBooleanProperty("autocache", false) && CacheEnabled && Query.Rx() == null)
      {
        // With an incremental check column configured and Query.i() present, a missing
        // CacheQueryResult sets CacheDeferred instead of starting the timer. CreateResult then
        // takes the GetContext path.
        if (!StringUtil.Pl(TwitterOperationRegistry.ConfigProperties.U(ConfigKey.IncrementalCheckColumn)) && Query.i() != null)
        {
          if (Context.GetBooleanProperty("CacheQueryResult", false))
          {
            base.StartTimer();
          }
          else
          {
            CacheDeferred = true;
          }
        }
        else
        {
          // Without an incremental check column, auto cache needs CacheQueryResult. The message is
          // traced at level 1 before the throw.
          if (!Context.GetBooleanProperty("CacheQueryResult", false))
          {
            Context.WriteTrace(ExceptionFactory.f("Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible."), 1);
            throw new ConnectionException("SelectStatement", "Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.");
          }

          base.StartTimer();
        }
      }
      else
      {
        base.StartTimer();
      }
    }

    protected internal override DataReaderResult Finish(DataReaderResult e)
    {
      e = base.Finish(e);
      ISchemaCache r = Context.GetSchemaCache();
      if (Context.GetBooleanProperty("autocache", false) && CacheEnabled && Query.Rx() == null)
      {
        if (!(Query.R() is IQueryNodeWithSource && ForeignKeyParser.l((IQueryNodeWithSource)Query.i())))
        {
          // Deferred runs already read from cache tables, so only non-deferred results are
          // wrapped.
          if (!CacheDeferred)
          {
            e = WrapWithCacheCallbacks(r.bqy, e);
          }
        }
      }

      // Reuses the context's sink handler when there is one; otherwise it creates one and
      // registers it on the context.
      ISinkHandler t = Context.GetSinkHandler();
      if (t == null)
      {
        t = new ISinkHandler(Context, Owner, Query);
        Context.SetSinkHandler(t);
      }

      t.v(e);
      return e;
    }

    protected internal override DataReaderResult ExecuteDirect()
    {
      IProviderConnection e = Context.GetConnection();
      MetadataCommand r = new MetadataCommand(Query, GetMode());
      int t = GetLevel();
      // Passes GetMode() and GetLevel() through to the connection, so a Level set during rewriting
      // reaches execution.
      return e.nH(r, Parameters, t);
    }

    public override bool RequiresRewrite()
    {
      base.RequiresRewrite();
      bool e = false;
      if (Query.i() != null)
      {
        iQy.c(Query.i());
      }

      if (Query.i() != null)
      {
        iQy.i(Query.i().Hn());
      }

      // Constant-criteria simplification is skipped for passthrough queries. It can be switched
      // off through SimplifyConstantCriteria, which defaults to on.
      if (!Context.IsPassthroughQuery() && TwitterOperationRegistry.ConfigProperties.j(ConfigKey.SimplifyConstantCriteria, true) && Query.i() != null && Query.i().HI() != null && Query.i().HI().Hw())
      {
        ParameterResult r = Query.i().HI().HA();
        // A boolean constant that is not true sets Level to 2, which CreateResult and
        // GetResultStore test with CacheFlags.HasBitTwo. A constant equal to true is cleared with
        // X(null) and the query text is regenerated.
        if (r.f() == ParameterKind.Boolean && !r.U(true))
        {
          Level = 2;
        }
        else if (r.Equals(true))
        {
          iNV t = iNV.R();
          t.g(Query.i());
          t.X(null);
          ReplaceQuery(CommandTextInfo.h(t.N()));
          e = true;
        }
      }

      // A reference comparison before and after ApplyExclusions detects whether the query node was
      // replaced.
      IQueryNode v = Query.R();
      ApplyExclusions(Query);
      if (v != Query.R())
      {
        e = true;
      }

      // Owner rewriting is opt-in: RewriteOwnerQueries defaults to false, and it also needs an
      // Owner with a non-empty m().
      if (!Context.IsPassthroughQuery() && TwitterOperationRegistry.ConfigProperties.j(ConfigKey.RewriteOwnerQueries, false) && Owner != null && !StringUtil.Pl(Owner.m()))
      {
        CommandTextInfo y = iEN.S(Query, this);
        if (!y.Equals(Query))
        {
          e = true;
          ReplaceQuery(y);
        }
      }

      return e;
    }
  }
}
