/*
 * Base for paged GET requests. InitializeRequest reads rows@next, the PageProvider strategy and
 * PageSize, which defaults to 500 and also sets BatchSize. Paging is on only for a
 * PagedDataProvider when ShouldUsePaging returns true. SendRequest calls ApplyRequestOptions,
 * which works out the cursor, runs cvc with the page size and cursor, lets the subclass build its
 * query, and maps column settings onto w. It also copies mirrored filter values into H.
 * SendRequest then calls h unless the paged-finish branch has cleared shouldSend.
 */
using System;
using evdefen.fs;
using cloudmodel;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal abstract class PagedRequestBase
   : ProviderOperation, IPathProvider, IHandler, IPagingAware
   {
      protected internal string NextRowsKey;
      protected internal IStrategy PageSource;
      protected internal int PageSize;
      protected internal int BatchSize;
      protected internal string NextCursor;
      protected internal ConfigSection Parameters = null;
      protected internal ConfigSection Headers = new ConfigSection();
      protected internal int RecordCount = 0;
      protected internal bool IsPaged = false;
      /// <summary>
      /// Only the paged-finish branch sets this to false and nothing sets it back, so every later
      /// SendRequest on the instance also skips h.
      /// </summary>
      private bool shouldSend = true;
      
      public abstract void BuildQuery();
      
      public virtual void Execute(IEntryTree e)
      {
         InitializeRequest(e);
         SendRequest();
      }
      
      public virtual void InitializeRequest(IEntryTree e)
      {
         Pz(e);
         cvb = "/";
         base.W = "get";
         this.NextRowsKey = H.tH("rows@next");
         PageSource = (IStrategy) e.tI("PageProvider");
         PageSize = BatchSize = ch.nm(H.tH("PageSize"), 500);
         IsPaged = PageSource is PagedDataProvider && ShouldUsePaging();
      }
      
      public virtual void SendRequest()
      {
         this.ApplyRequestOptions();
         bool e = shouldSend;
         if (e)
         {
            this.h(cve, H, this, w);
         }
      }
      
      protected internal virtual void ApplyRequestOptions()
      {
         int[] e;
         string g;
         int l;
         ColumnInfo m;
         string o, p;
         IMetaObject t;
         FilterValue v;
         if (IsPaged)
         {
            // In paged mode with ch.Qk true for the next-rows key, the provider gets BatchSize and
            // NextCursor through ch.nm with 0 as the second argument, and the rest of the setup is
            // skipped.
            if (ch.Qk(this.NextRowsKey))
            {
               ((PagedDataProvider) PageSource).q(BatchSize);
               ((PagedDataProvider) PageSource).c(ch.nm(NextCursor, 0));
               PageSource.Uz("foo");
               shouldSend = false;
               return;
            }
            e = new int[1];
            NextCursor = ch.QB(PagedDataProvider.L(this.NextRowsKey, e));
         }
         else
         {
            NextCursor = ch.nL(this.NextRowsKey, ch.nL(NextCursor, "0"));
         }
         if (cvc != null)
         {
            cvc.SetPageSize(PageSize);
            cvc.SetAlias(NextCursor);
            cvc.Execute();
         }
         // BuildQuery runs after cvc has executed, so the subclass can read the translator
         // results.
         BuildQuery();
         // The aggregate prefix is cvb unless ch.Qk(cvb) holds, in which case it is empty.
         g = ch.Qk(cvb) ? "" : cvb;
         for (l = 0; l < a.G(); l++)
         {
            m = a.d(l);
            if (!ch.Qk(m.sg("other:aggregate")))
            {
               o = g + m.sg("other:aggregate");
               w.v(m.X(), o);
            }
            p = m.sg("other:delimitedxpath");
            if (!ch.Qk(p))
            {
               w.k(m.X(), p);
            }
            this.OnColumnAdded(m);
         }
         if (cvc != null)
         {
            t = cvc.GetColumns().k();
            while (t.wV())
            {
               v = cvc.GetColumns().L((string) t.wj());
               // Only definitions whose other:mirror setting passes ch.nT with default false are
               // copied into H, keyed by the definition's X() lower-cased.
               if (v.GetDefinition() != null && ch.nT(v.GetDefinition().sg("other:mirror"), false))
               {
                  H.ga(v.GetDefinition().X().ToLower(), v.GetValue());
               }
            }
         }
         // These two H entries are set on every send that gets this far, after the column loop.
         H.ga("usetransformsink", "true");
         H.ga("transform:tableName", base.L);
         w.MT(cva);
         w.J(cvb);
         w.d(base.W);
      }
      
      public virtual void OnColumnAdded(ColumnInfo e)
      {
      }
      
      public virtual bool ShouldUsePaging()
      {
         bool e = true;
         return e;
      }
      
      public virtual void OnBeforeSend()
      {
      }
      
      public virtual void OnRecordStart(IValueTree e)
      {
      }
      
      public virtual void OnRecordAdded(IValueTree e)
      {
      }
      
      public virtual void OnRecordEnd(IValueTree e)
      {
         j.Pg();
      }
      
      /// <summary>
      /// Parameters is taken from the first item only. Here the hooks run added, start, end,
      /// whereas PagedReadOperation runs start, added, end.
      /// </summary>
      public virtual void AddItem(IValueTree e)
      {
         this.RecordCount++;
         bool g = this.Parameters == null;
         if (g)
         {
            this.Parameters = (ConfigSection) e.Pt();
         }
         OnRecordAdded(e);
         OnRecordStart(e);
         OnRecordEnd(e);
      }
      
      public string GetDescription()
      {
         string e = null;
         return e;
      }
      
      protected PagedRequestBase()
      {
      }
   }
}
