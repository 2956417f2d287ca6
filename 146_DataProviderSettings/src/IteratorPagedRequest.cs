/*
 * Replaces the base send with a cursor that is kept in the StateStore registry under ITERATOR and
 * reused across calls. Each call makes up to PageSize (1000 by default) calls to te. When no
 * cursor is stored, a new one is created, configured and drained. When a cursor is stored and
 * ch.Qk does not hold for rows@next, the stored cursor is drained. When a cursor is stored and
 * ch.Qk holds, nothing happens.
 */
using System.Web;
using evdefen.fs;
using cloudmodel;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal abstract class IteratorPagedRequest : PagedRequestBase
   {
      protected internal IPathProvider Handler;
      protected internal PagingCursor Iterator;
      private int iteratorPageSize;
      
      public override void SendRequest()
      {
         iteratorPageSize = ch.nm(H.tH("PageSize"), 1000);
         IResourceRegistry e = (IResourceRegistry) j.tI("StateStore");
         Iterator = (PagingCursor) e.gY("ITERATOR");
         int g;
         bool l = Iterator == null || !ch.Qk(j.Bm("rows@next"));
         if (l)
         {
            l = Iterator != null;
            if (l)
            {
               DrainIterator();
            }
            else
            {
               this.ApplyRequestOptions();
               l = this.Handler == null;
               if (l)
               {
                  // cve is used only when no Handler has been set.
                  this.Handler = cve;
               }
               Iterator = new PagingCursor();
               j.gj("OpSettings", w);
               Iterator.O = j.gV(this.Handler, H);
               g = ch.nm(H.tH("Timeout"), 300);
               Iterator.O.to(g);
               // tF gets five times iteratorPageSize, for example 5000 with the default 1000.
               Iterator.O.tF(iteratorPageSize * 5);
               Iterator.O.tm(1);
               e.Ir("ITERATOR", Iterator);
               DrainIterator();
            }
         }
      }
      
      public virtual void DrainIterator()
      {
         int e = 0;
         // Stops after iteratorPageSize calls to te, or sooner when Pw returns false.
         while (Iterator.O.Pw() && e < iteratorPageSize)
         {
            Iterator.O.te(j);
            e++;
         }
      }
      
      protected IteratorPagedRequest()
      {
      }
   }
}
