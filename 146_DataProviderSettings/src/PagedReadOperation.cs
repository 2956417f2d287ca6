/*
 * Performs a paged read. InitializeRequest sets the path to / and the method to get, and reads
 * rows@next and the PageProvider strategy. SendRequest calls the subclass's BuildRequest and then
 * configures w and calls h. Each item increments RecordCount and passes through OnRecordStart,
 * OnRecordAdded and OnRecordEnd, in that order.
 */
using evdefen.core;
using evdefen.fs;
using evdefen.odbc;
using cloudmodel;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal abstract class PagedReadOperation
   : ProviderOperation, IPathProvider, IPagingAware, IHandler
   {
      protected internal string NextRowsKey;
      protected internal IStrategy PageSource;
      
      public virtual void Execute(IEntryTree b)
      {
         InitializeRequest(b);
         SendRequest();
      }
      
      public virtual void InitializeRequest(IEntryTree b)
      {
         Pz(b);
         cvb = "/";
         this.W = "get";
         NextRowsKey = H.tH("rows@next");
         // PageProvider is read from j here, while PagedRequestBase reads it from the tree passed
         // in.
         PageSource = (IStrategy) j.tI("PageProvider");
      }
      
      public virtual void SendRequest()
      {
         BuildRequest();
         w.MT(cva);
         w.J(cvb);
         w.d(this.W);
         this.h(cve, H, this, w);
      }
      
      public abstract void BuildRequest();
      
      public string GetDescription()
      {
         string b = null;
         return b;
      }
      
      public virtual void AddItem(IValueTree b)
      {
         this.RecordCount++;
         OnRecordStart(b);
         this.OnRecordAdded(b);
         OnRecordEnd(b);
      }
      
      public virtual void OnRecordAdded(IValueTree b)
      {
      }
      
      public virtual void OnRecordStart(IValueTree b)
      {
      }
      
      /// <summary>
      /// Unless overridden, each record ends with j.Pg().
      /// </summary>
      public virtual void OnRecordEnd(IValueTree b)
      {
         j.Pg();
      }
      protected internal int RecordCount = 0;
      
      protected PagedReadOperation()
      {
      }
   }
}
