/*
 * Executes non-select statements on the context connection and returns the outcome as a
 * ReplicationResult of info rows. CreateResult refuses read-only, non-passthrough sources and runs
 * either Pending or a new command built from Query. It then invalidates the result-store entry for
 * the owner table and returns the rows with the affected count. Finish adds BATCH, OPERATION and
 * MESSAGE values to result rows and stores a copy in a new sink handler that replaces the
 * context's current one. The operation name depends on which subclass runs.
 */
using System;

namespace TwitterConnector
{
  internal class ReadOnlyCommand : QueryStatement
  {
    protected internal override DataReaderResult CreateResult()
    {
      IProviderConnection e;
      DataReaderResult r;
      if (Context.GetBooleanProperty("readonly", false) && !Context.IsPassthroughQuery())
      {
        throw ExceptionFactory.i("ExecuteException", "The read-only data source supports only SELECT queries.");
      }

      e = Context.GetConnection();
      // A Pending command runs as-is; Owner is resolved only when a new command is built from
      // Query.
      if (Pending != null)
      {
        r = e.nH(Pending, Parameters, Level);
      }
      else
      {
        Owner = this.ResolveOwnerTable();
        MetadataCommand t = new MetadataCommand(Query, Mode);
        r = e.nH(t, Parameters, Level);
      }

      // A null result counts as zero affected rows.
      rowsAffected = r == null ? 0 : r.eA();
      // The store entry is invalidated before rows are read, and it is keyed by Owner.m().
      this.InvalidateCache();
      try
      {
        return new ReplicationResult(r == null ? new List2<IInfoRow>() : ReadRows(r), rowsAffected);
      }
      finally
      {
        // eI() is called after the rows are copied. Any exception from it is caught, so it cannot
        // replace the returned result.
        try
        {
          r.eI();
        }
        catch (System.Exception )
        {
        }
      }
    }

    protected internal override void Prepare()
    {
      ApplyParameterRules();
      // Owner is re-resolved only when RequiresRewrite reports a change.
      if(RequiresRewrite())
      {
        Owner = this.ResolveOwnerTable();
      }
    }

    protected internal override void OnBegin()
    {
      base.OnBegin();
    }

    protected internal override DataReaderResult Finish(DataReaderResult e)
    {
      e = base.Finish(e);
      ISinkHandler r = new ISinkHandler(Context, Owner, Query);
      // When a result schema exists and the metadata reader holds "LastResultInfo", those rows
      // replace the result's rows and keep its affected count.
      if (HasResultSchema() && e is ReplicationResult)
      {
        IMetadataReader t = Context.GetMetadataReader();
        if (t.O("LastResultInfo"))
        {
          List2<IInfoRow> v = new List2<IInfoRow>();
          IInfoRow[] y = Context.GetMetadataReader().E("LastResultInfo");
          if (y != null)
          {
            foreach (IInfoRow z in y)
            {
              // BATCH is set only when a "batchid" parameter exists.
              object ab = GetParameter("batchid");
              if (ab != null)
              {
                z.Az("BATCH", ab.ToString());
              }

              z.Az("OPERATION", GetOperationName());
              z.Az("MESSAGE", this.GetMessage(z));
              v.Add(z);
            }
          }

          e = new ReplicationResult(v, e.eA());
        }
      }
      else if (e is ReplicationResult)
      {
        List2<IInfoRow> v = ((ReplicationResult)e).K();
        if (v != null && v.g() > 0)
        {
          IInfoRow ad = v.yA(0);
          ad.Az("BATCH", "1");
          ad.Az("OPERATION", GetOperationName());
          ad.Az("MESSAGE", this.GetMessage(ad));
        }
        else
        {
          v = new List2<IInfoRow>();
          IInfoRow ae = MetadataRowFactory.h();
          ae.Az("BATCH", "1");
          ae.Az("OPERATION", GetOperationName());
          v.Add(ae);
        }
      }

      if (e is ReplicationResult)
      {
        r.m(new ReplicationResult((ReplicationResult)e));
      }

      // Always registers the new handler, unlike AutoCacheCommand, which reuses an existing one.
      Context.SetSinkHandler(r);
      return e;
    }

    public override bool RequiresRewrite()
    {
      bool e;
      // When Za.f reports a change, ReplaceQuery is called with the same Query.
      if (!Context.IsPassthroughQuery() && new Za(Context).f(Query))
      {
        ReplaceQuery(Query);
      }

      e = base.RequiresRewrite();
      return e;
    }

    protected internal virtual bool HasResultSchema()
    {
      return Query != null && Query.Z() != null && Query.Z().a() != null;
    }

    private List2<IInfoRow> ReadRows(DataReaderResult e)
    {
      // A ResultDataReader hands back its rows directly. Other readers are read row by row, with
      // each value stored through ToString, nulls kept as null and column names passed through
      // StringUtil.Pt.
      if (e is ResultDataReader)
      {
        return ((ResultDataReader)e).U();
      }
      else
      {
        List2<IInfoRow> r = new List2<IInfoRow>();
        while (e.en())
        {
          IInfoRow t = MetadataRowFactory.h();
          foreach (ColumnDefinition v in e.eD())
          {
            object y = e.er(v.N());
            string z = v.W();
            string ab = null;
            if (y != null)
            {
              ab = y.ToString();
            }

            t.Az(StringUtil.Pt(z), ab);
          }

          r.Add(t);
        }
        return r;
      }
    }

    private void InvalidateCache()
    {
      ISchemaCache e = Context.GetSchemaCache();
      if (e.bqz != null)
      {
        e.bqz.O(Owner.m());
      }
    }

    private string GetOperationName()
    {
      // INSERTED is the default for any class other than iDy, iDO or iDs.
      string e = "INSERTED";
      if (this is iDy)
      {
        e = "UPDATED";
      }
      else if (this is iDO)
      {
        e = "DELETED";
      }
      else if (this is iDs)
      {
        e = "UPSERTED";
      }

      return e;
    }

    private string GetMessage(IInfoRow e)
    {
      string r = "";
      string t = e.BH("Success");
      string v = e.BH("ErrorMessage");
      string y = e.BH("ErrorStatusCode");
      // The message stays empty only when StringUtil.TP("false", Success) is false and
      // ErrorMessage is empty. Otherwise it is "FAILED" without a status code, or for example
      // "404:Not found" with code 404.
      if (!(!StringUtil.TP("false", t) && StringUtil.Pl(v)))
      {
        r = StringUtil.Pl(y) ? "FAILED" : y + ":" + v;
      }

      return r;
    }

    private int rowsAffected = 0;

  }
}
